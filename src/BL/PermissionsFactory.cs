/*
 * Converts between stored MediaPlanPermission flag values and grids of checkbox cells, in both
 * directions. The grid and row builders turn flags into cells that follow the fixed
 * SameMediaPlannerOrderStatuses order. IsChecked reads the flags, and the two IsEnabled overloads
 * decide which cells can be toggled. BuildChangeMediaPlanStatusMap and BuildMediaPlanPermissions
 * fold checked cells back into flags through the private Aggregate extension. The two directions
 * agree only when each flag's value equals 1 shifted left by the numeric value of the status with
 * the same name.
 */
using Solrovan.Helpers;
using MediaIntegration.BL.Models.Enums;
using MediaIntegration.Properties;
using MediaIntegration.ViewModels.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MediaIntegration.BL
{
    /// <summary>
    /// Every member is static and builds new view models on each call, so no state is kept between
    /// calls.
    /// </summary>
    public static class PermissionsFactory
    {
        /// <summary>
        /// Maps each column's source status to the flags of its checked cells. ToDictionary throws
        /// if two columns have the same status, and a column with nothing checked maps to zero.
        /// </summary>
        public static Dictionary<MediaPlanStatus, MediaPlanPermission> BuildChangeMediaPlanStatusMap(
            PermissionGridViewModel grid)
        {
            return grid.PermissionColumns.OrderBy(x => x.Status).ToDictionary(
                x => x.Status,
                x => x.Permissions.Aggregate());
        }

        /// <summary>
        /// Folds the checked cells of one action row into a single flag value.
        /// </summary>
        public static MediaPlanPermission BuildMediaPlanPermissions(PermissionRowViewModel row)
        {
            return row.Permissions.Aggregate();
        }

        /// <summary>
        /// The dictionary must hold a key for each of the seven listed statuses, or the indexer
        /// throws KeyNotFoundException. Any other keys are ignored.
        /// </summary>
        public static PermissionGridViewModel BuildMediaPlanChangeStatusPermissionsGrid(
            Dictionary<MediaPlanStatus, MediaPlanPermission> permissions_dictionary)
        {
            var grid = new PermissionGridViewModel();

            foreach (var column_status in SameMediaPlannerOrderStatuses)
            {
                // IsChecked returns a predicate, so the flag test runs once per cell inside
                // PermissionColumnViewModel.
                var is_checked = IsChecked(permissions_dictionary[column_status]);

                var column = PermissionColumnViewModel(column_status, is_checked);

                grid.PermissionColumns.Add(column);
            }

            return grid;
        }

        /// <summary>
        /// The checked state of each cell comes from the stored flags. Whether a cell is enabled
        /// depends only on the action.
        /// </summary>
        public static PermissionRowViewModel BuildMediaPlanPermissionsRow(
            PermissionsAction action,
            MediaPlanPermission permission)
        {
            var is_checked = IsChecked(permission);

            return PermissionRowViewModel(action, is_checked);
        }

        /// <summary>
        /// A new list is built on each read, so callers cannot change it for others. Its order sets
        /// the column order of the grid and the cell order in every column and row.
        /// </summary>
        public static IEnumerable<MediaPlanStatus> SameMediaPlannerOrderStatuses =>
                       new List<MediaPlanStatus>
                       {
                           MediaPlanStatus.New,
                           MediaPlanStatus.Agreed,
                           MediaPlanStatus.Reserved,
                           MediaPlanStatus.Approved,
                           MediaPlanStatus.OnAir,
                           MediaPlanStatus.Closed,
                           MediaPlanStatus.Blocked
                       };

        /// <summary>
        /// The inner call resolves to LINQ's seeded Aggregate, not to this method, because the
        /// argument count differs. For example, a checked cell whose status has value 3 adds 1
        /// &lt;&lt; 3 = 8, unchecked cells add nothing, and an empty sequence gives 0. With one
        /// cell per status, as the builders here create, the sum equals a bitwise OR of the bits.
        /// </summary>
        private static MediaPlanPermission Aggregate(this IEnumerable<PermissionViewModel> permissions)
        {
            return (MediaPlanPermission)permissions.Aggregate(
                  0,
                  (total, next) => next.IsChecked
                      ? total + (1 << (short)next.Status)
                      : total);
        }

        /// <summary>
        /// Builds one column for the source status, with one cell per destination status. Each
        /// cell's tooltip fills the resource template with the descriptions of the source and the
        /// destination.
        /// </summary>
        private static PermissionColumnViewModel PermissionColumnViewModel(
            MediaPlanStatus status_source,
            Predicate<MediaPlanStatus> is_checked)
        {
            var column = new PermissionColumnViewModel { Status = status_source };

            SameMediaPlannerOrderStatuses.Select(
                        status_destination => new PermissionViewModel
                        {
                            Status = status_destination,
                            IsEnabled = IsEnabled(status_source, status_destination),
                            IsChecked = is_checked(status_destination),
                            ToolTip = string.Format(
                                Resources.ChangeStatusTooltipTemplate,
                                status_source.GetDescription(),
                                status_destination.GetDescription())
                        })
                      .ToList()
                      .ForEach(x => column.Permissions.Add(x));

            return column;
        }

        /// <summary>
        /// The header and every tooltip use the action's resource name. That lookup and
        /// IsEnabled(action) both run before any cell is built, so an unknown action throws before
        /// the row is partly filled.
        /// </summary>
        private static PermissionRowViewModel PermissionRowViewModel(
            PermissionsAction action,
            Predicate<MediaPlanStatus> is_checked)
        {
            var row = new PermissionRowViewModel
            { Header = GetNameOfPermissionsAction(action) };

            var is_enabled = IsEnabled(action);

            SameMediaPlannerOrderStatuses.Select(
                        status => new PermissionViewModel
                        {
                            Status = status,
                            IsChecked = is_checked(status),
                            IsEnabled = is_enabled(status),
                            ToolTip = GetNameOfPermissionsAction(action) + ": " + status.GetDescription()
                        })
                      .ToList()
                      .ForEach(x => row.Permissions.Add(x));

            return row;
        }

        /// <summary>
        /// Decides whether a move from source to destination can be toggled. A move to the same
        /// status never can. From Blocked, any other status can. Otherwise only Approved, OnAir,
        /// Closed and Blocked can be destinations: Approved to Reserved gives false, and Blocked to
        /// New gives true.
        /// </summary>
        private static bool IsEnabled(MediaPlanStatus source, MediaPlanStatus destination)
        {
            if (source == destination)
            {
                return false;
            }

            if (source == MediaPlanStatus.Blocked)
            {
                return true;
            }

            switch (destination)
            {
                case MediaPlanStatus.New
                   or MediaPlanStatus.Agreed
                   or MediaPlanStatus.Reserved:

                    return false;

                default:

                    return true;
            }
        }

        /// <summary>
        /// The returned predicate checks the status only when it is called, so an unknown status
        /// throws during cell construction, not here.
        /// </summary>
        private static Predicate<MediaPlanStatus> IsChecked(MediaPlanPermission permission)
        {
            return status =>
            {
                switch (status)
                {
                    case MediaPlanStatus.New: return permission.HasFlag(MediaPlanPermission.New);
                    case MediaPlanStatus.Agreed: return permission.HasFlag(MediaPlanPermission.Agreed);
                    case MediaPlanStatus.Reserved: return permission.HasFlag(MediaPlanPermission.Reserved);
                    case MediaPlanStatus.Approved: return permission.HasFlag(MediaPlanPermission.Approved);
                    case MediaPlanStatus.OnAir: return permission.HasFlag(MediaPlanPermission.OnAir);
                    case MediaPlanStatus.Blocked: return permission.HasFlag(MediaPlanPermission.Blocked);
                    case MediaPlanStatus.Closed: return permission.HasFlag(MediaPlanPermission.Closed);
                    default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
                }
            };
        }

        /// <summary>
        /// An unknown action throws at once, but an unknown status throws only when the returned
        /// predicate runs. CreateMediaPlan enables only Approved and OnAir. ModifyMediaPlan adds
        /// Blocked and Closed. ModifyMediaPlanSpots enables Reserved, Approved, OnAir and Blocked.
        /// </summary>
        private static Predicate<MediaPlanStatus> IsEnabled(PermissionsAction action)
        {
            switch (action)
            {
                case PermissionsAction.CreateMediaPlan:
                    {
                        return status =>
                        {
                            switch (status)
                            {
                                case MediaPlanStatus.New
                                   or MediaPlanStatus.Agreed
                                   or MediaPlanStatus.Reserved
                                   or MediaPlanStatus.Blocked
                                   or MediaPlanStatus.Closed:
                                    return false;

                                case MediaPlanStatus.Approved
                                   or MediaPlanStatus.OnAir:
                                    return true;

                                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
                            }
                        };
                    }

                case PermissionsAction.ModifyMediaPlan:
                    {
                        return status =>
                        {
                            switch (status)
                            {
                                case MediaPlanStatus.New
                                   or MediaPlanStatus.Agreed
                                   or MediaPlanStatus.Reserved:
                                    return false;

                                case MediaPlanStatus.Approved
                                   or MediaPlanStatus.OnAir
                                   or MediaPlanStatus.Blocked
                                   or MediaPlanStatus.Closed:
                                    return true;

                                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
                            }
                        };
                    }

                case PermissionsAction.ModifyMediaPlanSpots:
                    {
                        return status =>
                        {
                            switch (status)
                            {
                                case MediaPlanStatus.New:
                                case MediaPlanStatus.Agreed:
                                case MediaPlanStatus.Closed:
                                    return false;

                                case MediaPlanStatus.Reserved:
                                case MediaPlanStatus.Approved:
                                case MediaPlanStatus.OnAir:
                                case MediaPlanStatus.Blocked:
                                    return true;

                                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
                            }
                        };
                    }

                default: throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        /// <summary>
        /// Gives the localized resource text for the action, used both as the row header and as the
        /// prefix of each tooltip.
        /// </summary>
        private static string GetNameOfPermissionsAction(PermissionsAction action)
        {
            switch (action)
            {
                case PermissionsAction.CreateMediaPlan: return Resources.CreateMediaPlan;
                case PermissionsAction.ModifyMediaPlan: return Resources.ModifyMediaPlan;
                case PermissionsAction.ModifyMediaPlanSpots: return Resources.ModifyMediaPlanSpots;
                default: throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }
    }
}
