/*
 * Bit flags for media plan statuses, one bit per MediaPlanStatus value, so a set of allowed
 * statuses fits in one int. Each bit is 1 shifted left by the status number: New is 1 << 1 = 2 and
 * Closed is 1 << 7 = 128, so bit 0 (value 1) is never used. None, 0, means no status.
 */
using System;
using System.ComponentModel;
using Solrovan.Helpers;
using MediaIntegration.Properties;

namespace MediaIntegration.BL.Models.Enums
{
    [TypeConverter(typeof(Utils.EnumToDescriptionConverter))]
    [Flags]
    public enum MediaPlanPermission
    {
        [Description("-")]
        None = 0,
        [LocalizedDescription(nameof(Resources.New), typeof(Resources))]
        New = 1 << (int)MediaPlanStatus.New,
        [LocalizedDescription(nameof(Resources.Agreed), typeof(Resources))]
        Agreed = 1 << (int)MediaPlanStatus.Agreed,
        [LocalizedDescription(nameof(Resources.Reserved), typeof(Resources))]
        Reserved = 1 << (int)MediaPlanStatus.Reserved,
        [LocalizedDescription(nameof(Resources.Approved), typeof(Resources))]
        Approved = 1 << (int)MediaPlanStatus.Approved,
        [LocalizedDescription(nameof(Resources.OnAir), typeof(Resources))]
        OnAir = 1 << (int)MediaPlanStatus.OnAir,
        [LocalizedDescription(nameof(Resources.Blocked), typeof(Resources))]
        Blocked = 1 << (int)MediaPlanStatus.Blocked,
        [LocalizedDescription(nameof(Resources.Closed), typeof(Resources))]
        Closed = 1 << (int)MediaPlanStatus.Closed
    }
}
