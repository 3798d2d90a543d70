/*
 * PermissionsAction names three media plan actions and has no display text; AllowedBlocks gives
 * four choices, each with a localized label.
 */
using System.ComponentModel;
using Solrovan.Helpers;
using MediaIntegration.BL.Models.Enums;
using MediaIntegration.Properties;

namespace MediaIntegration.BL
{
    public enum PermissionsAction
    {
        CreateMediaPlan,
        ModifyMediaPlan,
        ModifyMediaPlanSpots
    }
}

namespace MediaIntegration.BL.Models
{
    /// <summary>
    /// Numbered 0 to 3 in declared order, so Blocked is the default for an unset field, while
    /// ApiUserConfig starts from AllMedia (2).
    /// </summary>
    [TypeConverter(typeof(Utils.EnumToDescriptionConverter))]
    public enum AllowedBlocks
    {
        [LocalizedDescription(nameof(Resources.AllowedBlocks_Blocked), typeof(Resources))]
        Blocked,
        [LocalizedDescription(nameof(Resources.AllowedBlocks_OnlyLinked), typeof(Resources))]
        OnlyLinked,
        [LocalizedDescription(nameof(Resources.AllowedBlocks_AllMedia), typeof(Resources))]
        AllMedia,
        [LocalizedDescription(nameof(Resources.AllowedBlocks_All), typeof(Resources))]
        All,
    }
}
