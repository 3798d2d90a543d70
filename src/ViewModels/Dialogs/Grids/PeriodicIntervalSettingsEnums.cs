/*
 * Selectors for periodic grid intervals: weekday, day of month, month and week of month, each
 * using 0 for any.
 */
using CommonUtils;
using Solrovan;
using Solrovan.Helpers;
using MediaIntegration.Properties;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
    public enum WeekDayEnum
    {
        WdUndefined = -2,
        WdMonthDay = -1,
        WdAnyDay =  0,
        /// <summary>
        /// Names share numbers: WdMon and WdD1 are 1, WdD6 and WdSaturday are 6, WdD7 and WdSun are
        /// 7; WdMax is 10.
        /// </summary>
        WdMon = 1,WdD1 = 1,
        WdD2 = 2,
        WdD3 = 3,
        WdD4 = 4,
        WdD5 = 5,
        WdD6 = 6,
        WdD7 = 7,WdSaturday = 6,
        WdSun = 7,WdWork = 8,WdWeekend = 9,
        WdMax
    }

    public enum PeriodicDay 
    { 
        Any = 0,
        Day1 = 1,
        /// <summary>
        /// Days 2 to 30 have no names, and Max follows Day31 at 32.
        /// </summary>
        Day31 = 31, 
        Max
    }

    public enum PeriodicMonth
    {
        Any = 0,
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
        Max
    }

    public enum PeriodicWeeks
    {
        WeekAny = 0,
        Week1,
        Week2,
        Week3,
        Week4,
        Week5,
        WeekOdd,
        WeekEven,
        Max
    }
}
