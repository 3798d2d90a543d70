/*
 * Builds the tree of grid view models for one network from SQL Server: grids, then their days,
 * then the clocks of each day ordered by hour, then the play blocks of each clock. BuildGridsAsync
 * runs four queries in turn on one connection, and each query is filtered by the ids the previous
 * one returned. Child rows are grouped by parent id into dictionaries and added to their parents'
 * lists. Each play block is then flagged as allowed when its id is in the caller's list. The
 * private readers map Dapper rows to view models, and two of them use multi-mapping joins.
 */
using Dapper;
using MediaIntegration.ViewModels.Dialogs.Grids;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using MediaIntegration.BL.DataModels;

namespace MediaIntegration.BL
{
    public class GridViewModelRepository
    {
        /// <summary>
        /// Only the string is kept; every BuildGridsAsync call creates and disposes its own
        /// connection.
        /// </summary>
        private readonly string _connectionString;

        public GridViewModelRepository(string connection_string)
        {
            _connectionString = connection_string;
        }

        public async Task<List<GridVM>> BuildGridsAsync(int network_id, List<int> block_ids)
        {
            // All four reads share this connection, which is disposed when the using block ends.
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var res = await ReadGridsAsync(connection, network_id);

                // Distinct keeps duplicate ids out of the IN list that the next query expands.
                var grids_ids = res.Select(x => x.Id).Distinct().ToList();

                // Извлекаем все дни сетки
                var grid_days = await ReadGridDaysAsync(connection, grids_ids);

                // Создаем словарь: id сетки и дни этой сетки (отфильтрованные по network_id)
                var grid_days_by_grid = grid_days.GroupBy(x => x.GridId)
                    .ToDictionary(keySelector: x => x.Key,
                        elementSelector: x => x.ToList());

                // Добавляем дни сетки, если связаны с сеткой из Network
                foreach (var grid in res)
                {
                    // A grid with no day rows keeps its Days list unchanged.
                    if (grid_days_by_grid.TryGetValue(grid.Id, out var days))
                    {
                        foreach (var day in days)
                        {
                            grid.Days.Add(day);
                        }
                    }
                }

                // Извлекаем все часы из дней сеток
                var days_ids = grid_days.Select(x => x.Id).Distinct().ToList();
                // Rows come from clock positions joined to clocks, so one clock can appear under
                // several days or hours as separate view models.
                var grid_clocks = await ReadGridClocksAsync(connection, days_ids);

                var clocks_by_day = grid_clocks.GroupBy(x => x.DayId)
                    .ToDictionary(keySelector: x => x.Key,
                        elementSelector: x => x.ToList());

                foreach (var day in grid_days)
                {
                    if (clocks_by_day.TryGetValue(day.Id, out var clocks))
                    {
                        // Clocks are added in hour order whatever order the query returns, e.g.
                        // HourNum 5, 0, 3 is added as 0, 3, 5.
                        foreach (var clock in clocks.OrderBy(x => x.HourNum))
                        {
                            day.Clocks.Add(clock);
                        }
                    }
                }

                // Извлекаем все блоки воспроизведений часов сеток
                var clocks_ids = grid_clocks.Select(x => x.Id).Distinct().ToList();
                var play_blocks = await ReadPlayBlocksAsync(connection, clocks_ids);

                var blocks_by_clock = play_blocks.GroupBy(x => x.ClockId)
                    .ToDictionary(keySelector: x => x.Key,
                        elementSelector: x => x.ToList());

                // These are the same clock objects already attached to the days, so adding blocks
                // here fills in the tree returned from res.
                foreach (var clock in grid_clocks)
                {
                    if (blocks_by_clock.TryGetValue(clock.Id, out var blocks))
                    {
                        foreach (var block in blocks)
                        {
                            clock.Blocks.Add(block);
                        }
                    }
                }

                // The check uses the play block id, not GridBlockId, so with block_ids [7] every
                // grid block that refers to play block 7 is marked allowed under every clock.
                foreach (var play_block in play_blocks)
                {
                    play_block.IsAllowed = block_ids.Contains(play_block.Id);
                }

                return res;
            }
        }

        /// <summary>
        /// Only id and name are copied from the selected columns.
        /// </summary>
        private static async Task<List<GridVM>> ReadGridsAsync(IDbConnection connection, int network_id)
        {
            var res = await connection.QueryAsync<GRIDS>(
                @"SELECT * FROM GRIDS WHERE network_id = @network_id;",
                new
                {
                    network_id
                });

            return res.Select(x => new GridVM
            {
                Id = x.id,
                Name = x.name
            }).ToList();
        }

        /// <summary>
        /// Dapper expands the list into a parameterised IN clause.
        /// </summary>
        private static async Task<List<GridDayVm>> ReadGridDaysAsync(IDbConnection connection, List<int> grid_ids)
        {
            var res = await connection.QueryAsync<GRID_DAYS>(
                @"SELECT * FROM GRID_DAYS WHERE grid_id in @grid_ids",
                new
                {
                    grid_ids
                });

            return res.Select(x => new GridDayVm
            {
                Id = x.id,
                GridId = x.grid_id,
                MonthDay = x.month_day,
                MonthNum = x.month_num,
                Week = x.week,
                WeekDay = x.week_day
            }).ToList();
        }

        private static async Task<List<GridClockVM>> ReadGridClocksAsync(IDbConnection connection, List<int> day_ids)
        {
            // The multi-map splits each joined row at the column named Id: the clock-position
            // columns fill gcp, the clock columns fill gc, and the lambda attaches the clock to
            // its position.
            var res = await connection.QueryAsync<GRID_CLOCK_POS, GRID_CLOCKS, GRID_CLOCK_POS>(
                @"
                SELECT * FROM GRID_CLOCK_POS AS GCP 
                INNER JOIN GRID_CLOCKS AS GC ON GCP.clock_id = GC.id
                WHERE GCP.day_id in @day_ids;
            ",
            (gcp, gc) =>
            {
                gcp.clock_ = gc;
                return gcp;
            },
            new
            {
                day_ids
            },
            splitOn: "Id");

            // Id is the clock id and ClockPosId is the position id; if no clock is attached, Id
            // becomes 0 and Name becomes empty.
            return res.Select(x => new GridClockVM
            {
                Id = x.clock_?.id ?? 0,
                ClockPosId = x.id,
                Name = x.clock_?.name ?? string.Empty,
                HourNum = x.hour_num,
                DayId = x.day_id
            }).ToList();
        }

        private static async Task<List<PlayBlockVM>> ReadPlayBlocksAsync(IDbConnection connection, List<int> clock_ids)
        {
            // Same multi-map pattern as ReadGridClocksAsync: the grid block row gets its joined
            // play block attached.
            var res = await connection.QueryAsync<GRID_BLOCKS, PLAY_BLOCKS, GRID_BLOCKS>(
                @"
                SELECT * FROM GRID_BLOCKS AS GB
                INNER JOIN PLAY_BLOCKS PB ON GB.play_block_id = PB.id
                WHERE GB.clock_id in @clock_ids;
            ",
            (gb, pb) =>
            {
                gb.play_block_ = pb;
                return gb;
            },
            new
            {
                clock_ids
            },
            splitOn: "Id"
                );

            // Play block fields come from the joined row. GridBlockId and ClockId come from the
            // grid block that links the play block to a clock.
            return res.Select(gb => new PlayBlockVM()
            {
                Id = gb.play_block_.id,
                GridBlockId = gb.id,
                ClockId = gb.clock_id,
                Type = gb.play_block_.type,
                BeginTime = gb.play_block_.b_time,
                Duration = gb.play_block_.dur,
                Name = gb.play_block_.name,
                RuntimeMs = gb.play_block_.runtime_ms,
            }).ToList();
        }
    }
}
