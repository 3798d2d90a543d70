/*
 * Converts permission settings between the stored Permissions form and PermissionsViewModel,
 * delegating every field to PermissionsFactory: the three MediaPlanPermission values become rows,
 * the status map becomes a grid, and the reverse mapping turns them back.
 */
using MediaIntegration.BL.Models.Permissions;
using MediaIntegration.ViewModels.Permissions;

namespace MediaIntegration.BL.Models
{
  public static partial class ModelMapper
  {
    /// <summary>
    /// Private, but reachable from the other ModelMapper part, where the IntegrationApiConfig
    /// mapping calls it when building the view model.
    /// </summary>
    private static PermissionsViewModel Map(this Permissions.Permissions permissions)
    {
      return new PermissionsViewModel
      {
        CreateMediaPlanPermissionsRow = PermissionsFactory.BuildMediaPlanPermissionsRow(PermissionsAction.CreateMediaPlan, permissions.CreateMediaPlan),
        ModifyMediaPlanPermissionsRow = PermissionsFactory.BuildMediaPlanPermissionsRow(PermissionsAction.ModifyMediaPlan, permissions.ModifyMediaPlan),
        ModifyMediaPlanSpotsPermissionsRow = PermissionsFactory.BuildMediaPlanPermissionsRow(PermissionsAction.ModifyMediaPlanSpots, permissions.ModifyMediaPlanSpots),
        ChangeMediaPlanStatusPermissionsGrid = PermissionsFactory.BuildMediaPlanChangeStatusPermissionsGrid(permissions.ChangeMediaPlanStatusMap)
      };
    }

    /// <summary>
    /// Inverse direction, used when an edited ApiUserConfigViewModel is turned back into
    /// ApiUserConfig.
    /// </summary>
    private static Permissions.Permissions Map(this PermissionsViewModel permissions)
    {
      return new Permissions.Permissions
      {
        CreateMediaPlan = PermissionsFactory.BuildMediaPlanPermissions(permissions.CreateMediaPlanPermissionsRow),
        ModifyMediaPlan = PermissionsFactory.BuildMediaPlanPermissions(permissions.ModifyMediaPlanPermissionsRow),
        ModifyMediaPlanSpots = PermissionsFactory.BuildMediaPlanPermissions(permissions.ModifyMediaPlanSpotsPermissionsRow),
        ChangeMediaPlanStatusMap = PermissionsFactory.BuildChangeMediaPlanStatusMap(permissions.ChangeMediaPlanStatusPermissionsGrid)
      };
    }
  }
}
