/*
 * Media plan statuses stored as a short, numbered 1 to 7 with no zero member, so
 * default(MediaPlanStatus) matches no named status. StringEnumConverter writes the member name to
 * JSON instead of the number. MediaPlanPermission takes its bits from these numbers, so
 * renumbering here moves those bits too.
 */
using System.ComponentModel;
using Solrovan.Helpers;
using MediaIntegration.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MediaIntegration.BL.Models.Enums
{
    [TypeConverter(typeof(Utils.EnumToDescriptionConverter))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaPlanStatus : short
    {
        [LocalizedDescription(nameof(Resources.New), typeof(Resources))]
        New = 1,
        [LocalizedDescription(nameof(Resources.Agreed), typeof(Resources))]
        Agreed = 2,
        [LocalizedDescription(nameof(Resources.Reserved), typeof(Resources))]
        Reserved = 3,
        [LocalizedDescription(nameof(Resources.Approved), typeof(Resources))]
        Approved = 4,
        [LocalizedDescription(nameof(Resources.OnAir), typeof(Resources))]
        OnAir = 5,
        [LocalizedDescription(nameof(Resources.Blocked), typeof(Resources))]
        Blocked = 6,
        [LocalizedDescription(nameof(Resources.Closed), typeof(Resources))]
        Closed = 7
    }
}
