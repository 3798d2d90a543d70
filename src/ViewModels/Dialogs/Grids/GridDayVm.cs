/*
 * One day of a grid with its clocks, described by nullable weekday, month, month-day and week
 * fields. NameView builds a localized label from WeekDay and Week alone. HasAllowed is true when
 * any clock reports HasAllowed and is recomputed whenever Clocks raises CollectionChanged.
 */
using System.Collections.Specialized;
using System.Linq;
using CommonUtils;
using CommonUtils.Collections;
using MediaIntegration.Properties;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
    public class GridDayVm : BaseNotifier
    {
        private bool _hasAllowed;

        public int Id { get; set; }
        public int GridId { get; set; }
        public int? WeekDay { get; set; }
        public int? MonthNum { get; set; }
        public int? MonthDay { get; set; }
        public int? Week { get; set; }

        /// <summary>
        /// Computed on every read and never announced by PropertyChanged.
        /// </summary>
        public string NameView => GetNameView();

        public TrulyObservableCollection<GridClockVM> Clocks { get; }

        public GridDayVm()
        {
            Clocks = new TrulyObservableCollection<GridClockVM>();
            Clocks.CollectionChanged += ClocksOnCollectionChanged;
        }

        private void ClocksOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasAllowed = Clocks.Any(x => x.HasAllowed);
        }

        /// <summary>
        /// Prints the raw values, with nulls shown as empty text. For example, WeekDay 1 with all
        /// other fields null gives "1, , , ".
        /// </summary>
        public string Name => $"{WeekDay}, {MonthNum}, {MonthDay}, {Week}";

        public bool HasAllowed
        {
            get => _hasAllowed;
            set
            {
                if (value == _hasAllowed) return;
                _hasAllowed = value;
                OnPropertyChanged(nameof(HasAllowed));
            }
        }

        public string GetNameView()
        {
            var day_str = GetWeekDayString();

            // The week suffix is added only when the day text is non-empty and Week is neither
            // null nor WeekAny. For example, WdWork with Week1 gives day_Mon + "-" + day_Fri + "
            // (" + week_1st + ")".
            return string.IsNullOrEmpty(day_str) || Week == (int)PeriodicWeeks.WeekAny || Week == null
                ? day_str
                : day_str + " (" + GetWeekString(Week.Value) + ")";
        }

        private string GetWeekDayString()
        {
            // A null WeekDay fails every comparison below, so it falls through to the empty
            // result.
            if (WeekDay == (int)WeekDayEnum.WdAnyDay)
            {
                return Resources.day_any;
            }

            // The raw WeekDay value is passed to GetWeekDayName, which names only 1 through 7 and
            // returns empty text for anything else.
            if (WeekDay >= (int)WeekDayEnum.WdMon && WeekDay <= (int)WeekDayEnum.WdSun)
            {
                return GetWeekDayName(WeekDay.Value);
            }

            if (WeekDay == (int)WeekDayEnum.WdWork)
            {
                // Working days are shown as the span from the names for 1 to 5; the weekend uses 6
                // to 7.
                return GetWeekDayName(1) + "-" + GetWeekDayName(5);
            }

            if (WeekDay == (int)WeekDayEnum.WdWeekend)
            {
                return GetWeekDayName(6) + "-" + GetWeekDayName(7);
            }

            // An unmatched value yields empty text, which also suppresses the week suffix in
            // GetNameView.
            return "";
        }

        private string GetWeekString(int week)
        {
            switch (week)
            {
                case (int)PeriodicWeeks.Week1:
                    return Resources.week_1st;
                case (int)PeriodicWeeks.Week2:
                    return Resources.week_2nd;
                case (int)PeriodicWeeks.Week3:
                    return Resources.week_3rd;
                case (int)PeriodicWeeks.Week4:
                    return Resources.week_4th;
                case (int)PeriodicWeeks.Week5:
                    return Resources.week_5th;
                case (int)PeriodicWeeks.WeekEven:
                    return Resources.week_Even;
                case (int)PeriodicWeeks.WeekOdd:
                    return Resources.week_Odd;
                case (int)PeriodicWeeks.WeekAny:
                    return Resources.week_Any;
                default:
                    // An unknown week value leaves the parentheses in GetNameView empty.
                    return string.Empty;
            }
        }

        private string GetWeekDayName(int week_day)
        {
            switch (week_day)
            {
                case 1:
                    return Resources.day_Mon;
                case 2:
                    return Resources.day_Tue;
                case 3:
                    return Resources.day_Wed;
                case 4:
                    return Resources.day_Thu;
                case 5:
                    return Resources.day_Fri;
                case 6:
                    return Resources.day_Sat;
                case 7:
                    return Resources.day_Sun;
                default:
                    return string.Empty;
            }
        }
    }
}
