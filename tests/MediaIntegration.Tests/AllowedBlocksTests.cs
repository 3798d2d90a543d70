/*
 * Checks the tree of grid view models that GridViewModelRepository builds for one network from a
 * seeded test database, and the day names that GridDayVm shows. GRIDS seeds the grids of two
 * networks, with days, clocks placed at hours and play blocks linked to clocks. The first test
 * asks for network 1 with block 900 allowed and walks down through grid, days, clocks and blocks.
 * It then allows another block through the view model alone and checks that a second day reflects
 * it. The theory feeds week-day and week numbers straight into a new GridDayVm and compares the
 * shown name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaIntegration.BL;
using MediaIntegration.ViewModels.Dialogs.Grids;
using Xunit;

namespace MediaIntegration.Tests
{
    public class AllowedBlocksTests
    {
        /// <summary>
        /// Grid 200 (network 1) has day 210, with News hour at 9 and Ads hour at 8, and day 211,
        /// with News hour at 8. Grid 201 belongs to network 2, so a query for network 1 must leave
        /// it out. Ads hour holds block 900 and News hour holds block 901.
        /// </summary>
        private const string GRIDS = @"
            INSERT INTO GRIDS (id, name, network_id) VALUES (200, 'Week', 1), (201, 'Other network', 2);
            INSERT INTO GRID_DAYS (id, grid_id, week_day, month_num, month_day, week) VALUES (210, 200, 1, 0, 0, 0), (211, 200, 9, 0, 0, 6), (212, 201, 0, 0, 0, 0);
            INSERT INTO GRID_CLOCKS (id, name) VALUES (220, 'Ads hour'), (221, 'News hour');
            INSERT INTO GRID_CLOCK_POS (id, day_id, clock_id, hour_num) VALUES (230, 210, 221, 9), (231, 210, 220, 8), (232, 211, 221, 8), (233, 212, 220, 8);
            INSERT INTO PLAY_BLOCKS (id, b_time, dur, type, name, runtime_ms) VALUES (900, 0, 60000, 1, 'Ads', NULL), (901, 1800000, 90000, 2, 'News', 1000);
            INSERT INTO GRID_BLOCKS (id, clock_id, play_block_id) VALUES (240, 220, 900), (241, 221, 901);";

        [Fact]
        public async Task GridsOfTheNetworkComeWithDaysClocksInHourOrderAndAllowedBlocks()
        {
            using var db = new TestDatabase(GRIDS);

            // Network 1 with only block 900 allowed: grid 201 drops out, and only clocks that
            // contain block 900 count as having an allowed block.
            var grids = await new GridViewModelRepository(db.ConnectionString).BuildGridsAsync(1, new List<int> { 900 });

            var grid = Assert.Single(grids);
            Assert.Equal(("Week", true), (grid.Name, grid.HasAllowed));
            // Day 210 has the Ads hour clock and so has an allowed block. Day 211 has only News
            // hour, whose block 901 is not allowed. The days come in the order 210, 211.
            Assert.Equal(new[] { (210, true), (211, false) }, grid.Days.Select(x => (x.Id, x.HasAllowed)));
            var monday = grid.Days[0];
            // Clocks are listed by hour, not by insert order: row 230 puts News hour at 9 before
            // row 231 puts Ads hour at 8, yet 8 comes first. ViewName is the hour, a dash, then
            // the clock name.
            Assert.Equal(new[] { ("8 - Ads hour", true), ("9 - News hour", false) }, monday.Clocks.Select(x => (x.ViewName, x.HasAllowed)));
            var block = Assert.Single(monday.Clocks[0].Blocks);
            // The block fields come from PLAY_BLOCKS: b_time 0 and dur 60000 become BeginTime and
            // Duration.
            Assert.Equal((900, "Ads", 0, 60000, true), (block.Id, block.Name, block.BeginTime, block.Duration, block.IsAllowed));
            Assert.False(Assert.Single(monday.Clocks[1].Blocks).IsAllowed);

            // Block 901 under Monday's News hour is allowed through the view model only, without
            // going back to the repository.
            monday.Clocks[1].Blocks[0].IsAllowed = true;

            // Day 211 holds the same News hour clock, so allowing block 901 on Monday must also
            // show on that day.
            Assert.True(grid.Days[1].HasAllowed);
        }

        [Theory]
        [InlineData(0, 0, "Любой")]
        [InlineData(3, null, "Среда")]
        [InlineData(8, 1, "Понедельник-Пятница (1-я)")]
        [InlineData(9, 6, "Суббота-Воскресение (Нечетная)")]
        [InlineData(7, 7, "Воскресение (Четная)")]
        [InlineData(-1, 2, "")]
        public void DayNameShowsWeekDayOrRangeAndWeek(int week_day, int? week, string name)
        {
            // Only NameView is compared. WeekDay 0 with week 0 gives the name for any day. WeekDay
            // 3 with a null week gives Wednesday alone. WeekDays 8 and 9 name the weekday and
            // weekend ranges, with the week in brackets. WeekDay -1 gives an empty name.
            Assert.Equal(name, new GridDayVm { WeekDay = week_day, Week = week }.NameView);
        }
    }
}
