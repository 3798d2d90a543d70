/*
 * Checks that an API user's stored JSON config loads, maps and round-trips, and that its view
 * models validate. The main fact writes JSON into a seeded row and loads it through
 * ModelRepository. It checks the settings, permission rows and status grid, then rebuilds flags
 * and the status map from them. The other tests probe limit bounds and Covenantee's user rule.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaIntegration.BL;
using MediaIntegration.BL.Models;
using MediaIntegration.BL.Models.Enums;
using MediaIntegration.ViewModels.ApiUsers;
using Xunit;

namespace MediaIntegration.Tests
{
    public class ConfigTests
    {
        [Fact]
        public async Task StoredLimitsAndPermissionsComeBackAsRowsAndGridAndTurnBackIntoTheSameFlags()
        {
            // Every status has an entry, even those with None, because the map rebuilt at the end
            // is compared with this whole dictionary.
            var change_map = new Dictionary<MediaPlanStatus, MediaPlanPermission>
            {
                [MediaPlanStatus.New] = MediaPlanPermission.Agreed | MediaPlanPermission.Closed,
                [MediaPlanStatus.Agreed] = MediaPlanPermission.Reserved,
                [MediaPlanStatus.Reserved] = MediaPlanPermission.None,
                [MediaPlanStatus.Approved] = MediaPlanPermission.OnAir,
                [MediaPlanStatus.OnAir] = MediaPlanPermission.Closed,
                [MediaPlanStatus.Blocked] = MediaPlanPermission.New,
                [MediaPlanStatus.Closed] = MediaPlanPermission.None
            };
            // Enum names become the keys of changeMediaPlanStatusMap and the flags become their
            // integer values. The text must hold no single quote, since it is pasted into a quoted
            // SQL literal below.
            var json = @"{""allowedBlocks"":1,
                ""apiConfig"":{""daysLimit"":30,""historyDaysLimit"":10,""reserveIntervalLimit"":12,
                    ""permissions"":{""createMediaPlan"":48,""modifyMediaPlan"":96,""modifyMediaPlanSpots"":0,""changeMediaPlanStatusMap"":{"
                       + string.Join(",", change_map.Select(x => $@"""{x.Key}"":{(int)x.Value}")) + @"}}},
                ""basePlayerConfig"":{""publicUrl"":""http://player.local/live"",""headers"":[{""name"":""X-Key"",""value"":""1""}]}}";
            using var db = new TestDatabase(TestDatabase.API_USERS);
            db.Execute($"UPDATE ApiUsers SET configJson = '{json}' WHERE id = 100;");

            // Single() expects exactly one loaded API user even though two rows are seeded; row
            // 101 is marked deleted.
            var config = (await new ModelRepository(db.ConnectionString).LoadDataAsync()).Item3.Single().Config.Map();

            Assert.Equal(AllowedBlocks.OnlyLinked, config.AllowedBlocks);
            Assert.Equal((30, 10, 12), (config.ApiConfig.DaysLimit, config.ApiConfig.HistoryDaysLimit, config.ApiConfig.ReserveIntervalLimit));
            Assert.Equal(("http://player.local/live", "X-Key", "1"),
                (config.BasePlayerConfig.PublicUrl, config.BasePlayerConfig.Headers.Single().Name, config.BasePlayerConfig.Headers.Single().Value));

            var permissions = config.ApiConfig.Permissions;
            // The stored createMediaPlan value 48 must show as checked cells for Approved and
            // OnAir, which are also the only enabled cells in this row.
            var create = permissions.CreateMediaPlanPermissionsRow;
            Assert.Equal("Создать медиаплан", create.Header);
            Assert.Equal(new[] { MediaPlanStatus.Approved, MediaPlanStatus.OnAir }, create.Permissions.Where(x => x.IsChecked).Select(x => x.Status));
            Assert.Equal(new[] { MediaPlanStatus.Approved, MediaPlanStatus.OnAir }, create.Permissions.Where(x => x.IsEnabled).Select(x => x.Status));
            Assert.Equal("Создать медиаплан: Эфир", create.Permissions.Single(x => x.Status == MediaPlanStatus.OnAir).ToolTip);
            // Each row has its own enabled set: the spots row enables four statuses although its
            // stored value is 0.
            Assert.Equal(new[] { MediaPlanStatus.Reserved, MediaPlanStatus.Approved, MediaPlanStatus.OnAir, MediaPlanStatus.Blocked },
                permissions.ModifyMediaPlanSpotsPermissionsRow.Permissions.Where(x => x.IsEnabled).Select(x => x.Status));

            var grid = permissions.ChangeMediaPlanStatusPermissionsGrid;
            var from_new = grid.PermissionColumns.Single(x => x.Status == MediaPlanStatus.New).Permissions;
            // Agreed is checked from the map but is not in the enabled set, so a checked cell need
            // not be editable.
            Assert.Equal(new[] { MediaPlanStatus.Agreed, MediaPlanStatus.Closed }, from_new.Where(x => x.IsChecked).Select(x => x.Status));
            Assert.Equal(new[] { MediaPlanStatus.Approved, MediaPlanStatus.OnAir, MediaPlanStatus.Closed, MediaPlanStatus.Blocked },
                from_new.Where(x => x.IsEnabled).Select(x => x.Status));
            Assert.Equal("Изменить статус «Новый» на «Эфир»", from_new.Single(x => x.Status == MediaPlanStatus.OnAir).ToolTip);
            var from_blocked = grid.PermissionColumns.Single(x => x.Status == MediaPlanStatus.Blocked).Permissions;
            // Only the cell for the column's own status is disabled here.
            Assert.Equal(new[] { MediaPlanStatus.Blocked }, from_blocked.Where(x => !x.IsEnabled).Select(x => x.Status));

            // Converting back must restore the stored flags: 48 gives Approved | OnAir and 96
            // gives OnAir | Blocked.
            Assert.Equal(MediaPlanPermission.Approved | MediaPlanPermission.OnAir, PermissionsFactory.BuildMediaPlanPermissions(create));
            Assert.Equal(MediaPlanPermission.OnAir | MediaPlanPermission.Blocked, PermissionsFactory.BuildMediaPlanPermissions(permissions.ModifyMediaPlanPermissionsRow));
            Assert.Equal(change_map, PermissionsFactory.BuildChangeMediaPlanStatusMap(grid));
        }

        /// <summary>
        /// The valid rows mark the edges of DaysLimit 0..365, HistoryDaysLimit 0..180 and
        /// ReserveIntervalLimit 1..72; each invalid row breaks one bound by one.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1, true)]
        [InlineData(365, 180, 72, true)]
        [InlineData(366, 0, 1, false)]
        [InlineData(-1, 0, 1, false)]
        [InlineData(0, 181, 1, false)]
        [InlineData(0, 0, 0, false)]
        [InlineData(0, 0, 73, false)]
        public void LimitsMustStayWithinTheirBounds(int days, int history_days, int reserve_interval, bool valid)
        {
            var config = new ApiUserConfigViewModel
            {
                ApiConfig = new IntegrationApiConfigViewModel { DaysLimit = days, HistoryDaysLimit = history_days, ReserveIntervalLimit = reserve_interval }
            };

            // The parent view model must report the nested model's error too.
            Assert.Equal(valid, !config.ApiConfig.HasErrors);
            Assert.Equal(valid, !config.HasErrors);
        }

        [Fact]
        public void CovenanteeNeedsAUser()
        {
            var covenantee = new Covenantee();

            Assert.True(covenantee.HasErrors);
            // The error is keyed by UserId and must be the only message.
            Assert.Equal("Следующее значение должно быть выбрано 'Пользователь'", Assert.Single(covenantee.GetErrors(nameof(Covenantee.UserId)).Cast<string>()));

            covenantee.UserId = 5;

            Assert.False(covenantee.HasErrors);
        }
    }
}
