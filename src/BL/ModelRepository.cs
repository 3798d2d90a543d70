/*
 * Loads networks, users and API users from SQL Server with Dapper, and saves changed API users
 * back. Each multi-table read joins parent rows to child rows and uses a dictionary keyed by id,
 * so repeated rows fold onto one object. The results are then turned into the Models types through
 * ModelMapper. Saving walks each API user's ModelState and writes the user, its covenantee and its
 * child link rows. All of this runs inside one transaction per SaveDataAsync call. Newly created
 * identity values are passed down so child rows can point at a parent inserted in the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using MediaIntegration.BL.DataModels;
using MediaIntegration.BL.Models;
using USERS = MediaIntegration.BL.DataModels.USERS;
using NETWORKS = MediaIntegration.BL.DataModels.NETWORKS;
using D23API.Base;
using CommonUtils.Collections;
using Solrovan;

namespace MediaIntegration.BL;

public class ModelRepository
{
    /// <summary>
    /// Used for every connection opened here; each public method opens and disposes its own
    /// SqlConnection.
    /// </summary>
    private readonly string _connectionString;


    public ModelRepository(string connection_string)
    {
        _connectionString = connection_string;
    }

    //Get both network and api user data.
    public async Task<Tuple<List<Models.Network>, List<Models.User>, List<Models.ApiUser>>> LoadDataAsync()
    {
        List<NETWORKS> networks_data;
        List<USERS> users_data;
        List<ApiUsers> api_users_data;

        using (var connection = new SqlConnection(_connectionString))
        {
            networks_data = await GetExtendedNetworksAsync(connection);
            users_data = await GetUsers(connection);
            api_users_data = await GetExtendedApiUsersAsync(connection);
        }

        // Mapping happens after the using block, because only the loaded lists are needed once the
        // connection is disposed.
        var networks = networks_data.Select(x => ModelMapper.Map(x)).ToList();
        var users = users_data.Select(x => ModelMapper.Map(x)).ToList();
        var api_users = api_users_data.Select(x => ModelMapper.Map(x)).ToList();

        return new (networks, users, api_users);
    }

    /// <summary>
    /// Reads one ATTRIB_VALS row matching the attribute id, media type and name exactly. With TOP 1
    /// and ORDER BY id, the lowest id wins when several rows match.
    /// </summary>
    public PhCategory GetPhCategory(int attribute_id, MediaType type, string name)
    {
        using var connection = new SqlConnection(_connectionString);
        var data = connection.QueryFirstOrDefault<ATTRIB_VALS>(@"
                SELECT TOP 1 id, Name, Type, attr_id FROM ATTRIB_VALS
                WHERE attr_id = @attribute_id AND Type = @type AND Name = @name
                ORDER BY id;
            ",
            new
            {
                attribute_id,
                type,
                name
            });
        // QueryFirstOrDefault yields null when no row matches, and that null is passed straight to
        // the mapper.
        return ModelMapper.Map(data);
    }

    public async Task SaveDataAsync(IReadOnlyList<Models.ApiUser> api_users)
    {
        // The connection is opened explicitly because BeginTransaction needs an open connection.
        using var connection = new SqlConnection(_connectionString);
        await connection.OpenAsync();
        using var transaction = connection.BeginTransaction();

        // All users share one transaction. For example, if the second of three users fails, the
        // first user's writes are rolled back too, and the exception reaches the caller.
        try
        {
            foreach (var api_user in api_users)
            {
                await SaveExtendedApiUser(connection, transaction, api_user);
            }

            transaction.Commit();
        }
        catch
        {
            transaction.Rollback();
            throw;
        }
    }

    /// <summary>
    /// Builds networks with their schedules and tariff scales from one LEFT JOIN query. Dapper's
    /// default split on the id columns cuts each row into a NETWORKS, a SCHEDULES and an
    /// mp_tariff_scales object.
    /// </summary>
    private static async Task<List<NETWORKS>> GetExtendedNetworksAsync(IDbConnection connection)
    {
        var network_dict = new Dictionary<int, NETWORKS>();
        var schedule_dict = new Dictionary<int, SCHEDULES>();
        var mp_tariff_scale_dict = new Dictionary<int, mp_tariff_scales>();

        var data = await connection.QueryAsync<NETWORKS, SCHEDULES, mp_tariff_scales, NETWORKS>(@"
                SELECT n.id ,n.name, s.id, s.name, t.id, t.name
                FROM NETWORKS AS n
                LEFT JOIN SCHEDULES AS s ON n.id = s.network_id
                LEFT JOIN mp_tariff_scales AS t ON n.id = t.network_id;
            ",
            (network, schedule, tariff_scale) =>
            {
                // The join repeats a network once per schedule/tariff combination. The dictionary
                // makes every such row reuse the first instance, so children gather on one object.
                if (!network_dict.TryGetValue(network.id, out var cur_network))
                {
                    cur_network = network;
                    network_dict.Add(cur_network.id, cur_network);
                }

                // A network with no schedule or no tariff scale comes back from the LEFT JOIN with
                // null for that part, so it is skipped rather than added.
                if (schedule != null)
                {

                    if (!schedule_dict.TryGetValue(schedule.id, out var cur_schedule))
                    {
                        cur_schedule = schedule;
                        schedule_dict.Add(schedule.id, schedule);
                    }

                    // The callback adds to SCHEDULES and mp_tariff_scales without creating them,
                    // so these collections must already exist on NETWORKS.
                    cur_network.SCHEDULES.Add(cur_schedule);
                }

                if (tariff_scale != null)
                {
                    if (!mp_tariff_scale_dict.TryGetValue(tariff_scale.id, out var cur_tariff_scale))
                    {
                        cur_tariff_scale = tariff_scale;
                        mp_tariff_scale_dict.Add(tariff_scale.id, tariff_scale);
                    }

                    cur_network.mp_tariff_scales.Add(cur_tariff_scale);
                }

                return cur_network;
            });

        // The callback returns the same network instance for each of its joined rows, and Distinct
        // collapses those repeats to one entry per network.
        return data.Distinct().AsList();
    }

    private static async Task<List<USERS>> GetUsers(IDbConnection connection)
    {
        var users = await connection.QueryAsync<USERS>("SELECT id, Login, FullName FROM USERS;");

        return users.AsList();
    }

    /// <summary>
    /// Loads the non-deleted API users, then loads four kinds of child rows for exactly those ids
    /// and attaches each kind to its parent.
    /// </summary>
    private static async Task<List<ApiUsers>> GetExtendedApiUsersAsync(IDbConnection connection)
    {
        var api_users = await GetApiUsersAsync(connection);

        // With no users there are no ids to filter on, so the child queries are skipped and the
        // empty list is returned.
        if (!api_users.Any())
            return api_users;

        var api_user_ids = api_users.Select(x => x.id).ToList();
        var attrib_vals = await GetApiUserCategoriesAsync(connection, api_user_ids);
        var schedules = await GetApiUserSchedulesAsync(connection, api_user_ids);
        // Every child list is ordered by its parent id, in the same order as api_users, which
        // GetApiUsersAsync sorts by id.
        var play_blocks = (await connection.QueryAsync<ApiUsers_PlayBlocks>(@"
                SELECT *
                FROM ApiUsers_PlayBlocks
                WHERE api_user_id in @api_user_ids;
            ",
            new { api_user_ids }))
            .OrderBy(x => x.api_user_id)
            .AsList();

        var players = (await connection.QueryAsync<dmdb_Players>(@"
                SELECT *
                FROM dmdb_Players
                WHERE apiUserId in @api_user_ids;
            ",
            new { api_user_ids }))
            .OrderBy(x => x.apiUserId)
            .AsList();

        // Combine children lists to the correct parent.
        FamilyListsHelper.CombineChildrenToParents(
            api_users,
            attrib_vals,
            u => u.id,
            av => av.apiUserId,
            (u, avs) => u.ApiUser_AttribVals = avs);

        FamilyListsHelper.CombineChildrenToParents(
            api_users,
            schedules,
            u => u.id,
            sch => sch.apiUserId,
            (u, schs) => u.ApiUser_Schedules = schs);

        FamilyListsHelper.CombineChildrenToParents(
            api_users,
            play_blocks,
            u => u.id,
            pb => pb.api_user_id,
            (u, pbs) => u.ApiUsers_PlayBlocks = pbs);

        // apiUserId on players is nullable, so a null key becomes -1. The IN filter above already
        // leaves out rows with a null apiUserId.
        FamilyListsHelper.CombineChildrenToParents(
            api_users,
            players,
            u => u.id,
            rp => rp.apiUserId ?? -1,
            (u, rps) => u.dmdb_Players = rps);

        return api_users;
    }

    /// <summary>
    /// Writes one API user according to its ModelState. Deleted, New and Modified each do their own
    /// parent-row work, then jump with goto case into Unchanged, which saves the child collections.
    /// None and Detached write nothing.
    /// </summary>
    private static async Task SaveExtendedApiUser(
        IDbConnection connection,
        IDbTransaction transaction,
        Models.ApiUser api_user)
    {
        // Holds the user's id; for a New user it is replaced by the identity from the insert, so
        // children are linked to the new row.
        var api_user_id = api_user.Id;

        switch (api_user.ModelState)
        {
            case ModelStateEnum.None:
            case ModelStateEnum.Detached:
                break;

            // A delete only sets the deleted flag, so child changes in the model are still saved
            // afterwards through the Unchanged branch.
            case ModelStateEnum.Deleted:
                await DeleteApiUser(connection, transaction, api_user_id);
                goto case ModelStateEnum.Unchanged;

            // The covenantee is inserted first because the new ApiUsers row stores its identity in
            // covenanteeId.
            case ModelStateEnum.New:
                var covenantee_id = await AddCovenanteeAsync(connection, transaction, api_user.Covenantee);
                api_user_id = await AddApiUser(connection, transaction, api_user, covenantee_id);
                goto case ModelStateEnum.Unchanged;

            case ModelStateEnum.Modified:
                await UpdateApiUser(connection, transaction, api_user);
                if (api_user.Covenantee.ModelState == ModelStateEnum.Modified)
                {
                    await UpdateCovenanteeAsync(connection, transaction, api_user.Covenantee);
                }
                goto case ModelStateEnum.Unchanged;

            case ModelStateEnum.Unchanged:
                // ModelState is still New here for a user inserted above, since nothing in this
                // method changes it. That makes only_add true, so only New children are inserted
                // and players are not updated.
                var only_add = api_user.ModelState == ModelStateEnum.New;
                await SaveApiUserSchedulesAsync(connection, transaction, api_user.ApiUserSchedules, only_add, api_user_id);
                await SaveApiUserCategoriesAsync(connection, transaction, api_user.ApiUserCategories, only_add, api_user_id);
                await SaveApiUserPlayBlocksAsync(connection, transaction, api_user.ApiUserPlayBlocks, only_add, api_user_id);
                if (!only_add)
                {
                    await UpdatePlayersAsync(connection, transaction, api_user.Players);
                }
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(api_user.ModelState));
        }
    }

    /// <summary>
    /// Inserts a covenantee and returns its new id. SCOPE_IDENTITY in the same batch gives the
    /// identity made by this INSERT. QuerySingleAsync throws unless exactly one value comes back.
    /// </summary>
    private static async Task<int> AddCovenanteeAsync(IDbConnection connection, IDbTransaction transaction, Models.Covenantee covenantee)
    {
        var data = ModelMapper.Map(covenantee);

        var id = await connection.QuerySingleAsync<int>(@"
                INSERT INTO mp_covenantees 
                    (users_id, name)
                VALUES
                    (@users_id, @name)
                SELECT CAST(SCOPE_IDENTITY() AS INT);
            ",
            data,
            transaction: transaction);

        return id;
    }

    /// <summary>
    /// Only the name is written; users_id is left as stored.
    /// </summary>
    private static async Task UpdateCovenanteeAsync(IDbConnection connection, IDbTransaction transaction, Models.Covenantee covenantee)
    {
        var data = ModelMapper.Map(covenantee);

        await connection.ExecuteAsync(@"UPDATE mp_covenantees SET name = @name WHERE id = @id;",
            new { data.id, data.name },
            transaction: transaction);
    }

    /// <summary>
    /// Reads every API user not flagged deleted, together with its category (ATTRIB_VALS via
    /// phCategoryId) and covenantee. With LEFT JOIN, either can be null when the foreign key has no
    /// match.
    /// </summary>
    private static async Task<List<ApiUsers>> GetApiUsersAsync(IDbConnection connection)
    {
        var api_user_dict = new Dictionary<int, ApiUsers>();

        var data = await connection.QueryAsync<ApiUsers, ATTRIB_VALS, mp_covenantees, ApiUsers>(@"
                SELECT AU.*, AV.*, mc.*
                FROM ApiUsers AU
                    LEFT JOIN ATTRIB_VALS AS AV on AU.phCategoryId = AV.id
                    LEFT JOIN mp_covenantees AS mc on AU.covenanteeId = mc.id
                WHERE AU.deleted = 0;
            ",
            (api_user, category, covenantee) =>
            {
                if (!api_user_dict.TryGetValue(api_user.id, out var cur_api_user))
                {
                    cur_api_user = api_user;
                    api_user_dict.Add(cur_api_user.id, cur_api_user);
                }

                // Each user row joins to at most one category and one covenantee, so plain
                // assignment is enough here and no list is built.
                cur_api_user.ATTRIB_VALS = category;
                cur_api_user.covenantee = covenantee;

                return cur_api_user;
            });

        // Ordering by id gives the parent order that the child lists in GetExtendedApiUsersAsync
        // are sorted to match.
        return data.Distinct().OrderBy(x => x.id).ToList();
    }

    private static async Task<int> AddApiUser(
        IDbConnection connection,
        IDbTransaction transaction,
        Models.ApiUser api_user,
        int covenantee_id)
    {
        var data = ModelMapper.Map(api_user);
        // This overrides whatever covenantee id the mapper produced with the identity just
        // inserted for this user's covenantee.
        data.covenanteeId = covenantee_id;

        var id = await connection.QuerySingleAsync<int>(@"
                INSERT INTO ApiUsers
                    (networkId, covenanteeId, type, name, details, apiKey, configJson, phCategoryId, deleted, canReadAnyPh)
                VALUES
                    (@networkId, @covenanteeId, @type, @name, @details, @apiKey, @configJson, @phCategoryId, @deleted, @canReadAnyPh)
                SELECT CAST(SCOPE_IDENTITY() AS INT);
            ",
            data,
            transaction: transaction);

        return id;
    }

    /// <summary>
    /// This is a soft delete. Child rows stay in their tables, but GetApiUsersAsync filters the
    /// user out from then on.
    /// </summary>
    private static async Task DeleteApiUser(IDbConnection connection, IDbTransaction transaction, int id)
    {
        await connection.ExecuteAsync(@"UPDATE ApiUsers SET deleted = 1 WHERE id = @id;",
            new { id },
            transaction: transaction);
    }

    /// <summary>
    /// Rewrites every editable column from the model, including covenanteeId and the deleted flag,
    /// matched by id.
    /// </summary>
    private static async Task UpdateApiUser(
        IDbConnection connection,
        IDbTransaction transaction,
        Models.ApiUser api_user)
    {
        var data = ModelMapper.Map(api_user);

        await connection.ExecuteAsync(@"
                UPDATE ApiUsers SET
                    networkId = @networkId,
                    covenanteeId = @covenanteeId,
                    type = @type,
                    name = @name,
                    details = @details,
                    apiKey = @apiKey,
                    configJson = @configJson,
                    phCategoryId = @phCategoryId,
                    deleted = @deleted,
                    canReadAnyPh = @canReadAnyPh
                WHERE id = @id;
            ",
            new
            {
                data.id,
                data.networkId,
                data.covenanteeId,
                data.type,
                data.name,
                data.details,
                data.apiKey,
                data.configJson,
                data.phCategoryId,
                data.deleted,
                data.canReadAnyPh
            },
            transaction: transaction);
    }

    /// <summary>
    /// Loads schedule links for the given users with their schedule and tariff scale. Because both
    /// joins are INNER, a link whose schedule or tariff scale row is missing is left out.
    /// </summary>
    private static async Task<List<ApiUser_Schedules>> GetApiUserSchedulesAsync(
        IDbConnection connection,
        List<int> api_user_ids)
    {
        var api_user_schedule_dict = new Dictionary<int, ApiUser_Schedules>();
        var data = await connection.QueryAsync<ApiUser_Schedules, SCHEDULES, mp_tariff_scales, ApiUser_Schedules>(@"
                SELECT aus.*, s.id, s.name, t.id, t.name
                FROM ApiUser_Schedules AS aus
                    INNER JOIN SCHEDULES AS s ON aus.scheduleId = s.id
                    INNER JOIN mp_tariff_scales AS t ON aus.tariffScaleId = t.id
                WHERE apiUserId in @api_user_ids;
            ",
            (api_user_schedule, schedule, tariff_scale) =>
            {
                if (!api_user_schedule_dict.TryGetValue(api_user_schedule.id, out var cur_api_user_schedule))
                {
                    cur_api_user_schedule = api_user_schedule;
                    api_user_schedule_dict.Add(cur_api_user_schedule.id, cur_api_user_schedule);
                }

                cur_api_user_schedule.SCHEDULES = schedule;
                cur_api_user_schedule.mp_tariff_scales = tariff_scale;

                return cur_api_user_schedule;
            },
            new { api_user_ids });

        // Sorted by apiUserId so the list lines up with the id-ordered parents it is attached to.
        return data.OrderBy(x => x.apiUserId).ToList();
    }

    /// <summary>
    /// Applies schedule changes in a fixed order: deletes, then updates, then inserts. When
    /// only_add is set, the parent was just inserted and has no stored links yet, so only New
    /// entries are written. Entries in any other state are ignored.
    /// </summary>
    private static async Task SaveApiUserSchedulesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        IReadOnlyList<Models.ApiUserSchedule> api_user_schedules,
        bool only_add,
        int api_user_id)
    {
        if (!only_add)
        {
            var to_delete_ids = api_user_schedules.Where(x => x.ModelState == ModelStateEnum.Deleted).Select(x => x.Id).ToList();
            if (to_delete_ids.Any())
            {
                await DeleteApiUserSchedulesAsync(connection, transaction, to_delete_ids);
            }

            var to_update = api_user_schedules.Where(x => x.ModelState == ModelStateEnum.Modified).ToList();
            if (to_update.Any())
            {
                await UpdateApiUserSchedulesAsync(connection, transaction, to_update);
            }
        }

        var to_add = api_user_schedules.Where(x => x.ModelState == ModelStateEnum.New).ToList();
        if (to_add.Any())
        {
            await AddApiUserSchedulesAsync(connection, transaction, to_add, api_user_id);
        }
    }

    private static async Task AddApiUserSchedulesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<Models.ApiUserSchedule> to_add,
        int api_user_id)
    {
        // Each mapped row gets the parent id given by the caller, which for a new parent is the
        // identity just created.
        var data = to_add
            .Select(x => ModelMapper.Map(x))
            .Select(x =>
            {
                x.apiUserId = api_user_id;
                return x;
            })
            .ToList();

        // Dapper runs the INSERT once for each element of the list, inside the same transaction.
        await connection.ExecuteAsync(@"
                INSERT INTO ApiUser_Schedules
                    (apiUserId, scheduleId, tariffScaleId)
                VALUES
                    (@apiUserId, @scheduleId, @tariffScaleId);
            ",
            data,
            transaction: transaction);
    }

    /// <summary>
    /// Updates the schedule and tariff scale of each link by its id; the owning user is not
    /// changed.
    /// </summary>
    private static async Task UpdateApiUserSchedulesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<Models.ApiUserSchedule> to_update)
    {
        var data = to_update.Select(x => ModelMapper.Map(x)).ToList();

        await connection.ExecuteAsync(@"
                UPDATE ApiUser_Schedules SET 
                    scheduleId = @scheduleId,
                    tariffScaleId = @tariffScaleId
                WHERE id = @id;
            ",
            data,
            transaction: transaction);
    }

    private static async Task DeleteApiUserSchedulesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<int> to_delete_ids)
    {
        // Dapper expands the list into an IN clause. Callers only get here with a non-empty list.
        await connection.ExecuteAsync("DELETE FROM ApiUser_Schedules WHERE id IN @to_delete_ids;",
            new { to_delete_ids },
            transaction: transaction);
    }

    /// <summary>
    /// Loads category links for the given users. With LEFT JOIN, attribVals is null when
    /// attribValsId has no matching ATTRIB_VALS row.
    /// </summary>
    private static async Task<List<ApiUser_AttribVals>> GetApiUserCategoriesAsync(
        IDbConnection connection,
        List<int> api_user_ids)
    {
        var api_user_attrib_value_dict = new Dictionary<int, ApiUser_AttribVals>();
        var data = await connection.QueryAsync<ApiUser_AttribVals, ATTRIB_VALS, ApiUser_AttribVals>(@"
                SELECT AU_AV.*, AV.*
                FROM ApiUser_AttribVals AU_AV
                    LEFT JOIN ATTRIB_VALS AV on AV.id = AU_AV.attribValsId
                WHERE AU_AV.apiUserId in @api_user_ids;
            ",
            (api_user_attrib_value, attrib_value) =>
            {
                if (!api_user_attrib_value_dict.TryGetValue(api_user_attrib_value.id, out var cur_api_user_attrib_value))
                {
                    cur_api_user_attrib_value = api_user_attrib_value;
                    api_user_attrib_value_dict.Add(cur_api_user_attrib_value.id, cur_api_user_attrib_value);
                }

                api_user_attrib_value.attribVals = attrib_value;
                return api_user_attrib_value;
            },
            new { api_user_ids });
        
        // Distinct removes repeated references to the same link, and ordering by apiUserId lines
        // the list up with its parents.
        return data.Distinct().OrderBy(x => x.apiUserId).ToList();
    }

    /// <summary>
    /// Writes Modified category links as updates and New ones as inserts. When only_add is set,
    /// only the inserts run.
    /// </summary>
    private static async Task SaveApiUserCategoriesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        IReadOnlyList<Models.ApiUserCategory> api_user_categories,
        bool only_add,
        int api_user_id)
    {
        // Updates are skipped for a just-inserted parent, since it has no stored category links
        // yet.
        if (!only_add)
        {

            var to_update = api_user_categories.Where(x => x.ModelState == ModelStateEnum.Modified).ToList();
            if (to_update.Any())
            {
                await UpdateApiUserCategoriesAsync(connection, transaction, to_update);
            }
        }

        var to_add = api_user_categories.Where(x => x.ModelState == ModelStateEnum.New).ToList();
        if (to_add.Any())
        {
            await AddApiUserCategoriesAsync(connection, transaction, to_add, api_user_id);
        }
    }

    private static async Task AddApiUserCategoriesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<Models.ApiUserCategory> to_add,
        int api_user_id)
    {
        var data = to_add
            .Select(x => ModelMapper.Map(x))
            .Select(x =>
            {
                x.apiUserId = api_user_id;
                return x;
            })
            .ToList();

        await connection.ExecuteAsync(@"
                INSERT INTO ApiUser_AttribVals
                    (apiUserId, attribValsId)
                VALUES
                    (@apiUserId, @attribValsId);
            ",
            data,
            transaction: transaction);
    }

    private static async Task UpdateApiUserCategoriesAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<Models.ApiUserCategory> to_update)
    {
        var data = to_update.Select(x => ModelMapper.Map(x)).ToList();

        await connection.ExecuteAsync(@"UPDATE ApiUser_AttribVals SET attribValsId = @attribValsId WHERE id = @id;",
            data,
            transaction: transaction);
    }

    /// <summary>
    /// Deletes play-block links marked Deleted and inserts New ones. Deletion is skipped for a
    /// just-inserted parent because it has no stored links.
    /// </summary>
    private static async Task SaveApiUserPlayBlocksAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        IReadOnlyList<Models.ApiUserPlayBlock> api_user_play_blocks,
        bool only_add,
        int api_user_id)
    {
        if (!only_add)
        {
            var to_delete_ids = api_user_play_blocks
                .Where(x => x.ModelState == ModelStateEnum.Deleted)
                .Select(x => x.Id)
                .ToList();

            if (to_delete_ids.Any())
            {
                await DeleteApiUserPlayBlocksAsync(connection, transaction, to_delete_ids);
            }
        }

        var to_add = api_user_play_blocks.Where(x => x.ModelState == ModelStateEnum.New).ToList();
        if (to_add.Any())
        {
            await AddApiUserPlayBlocksAsync(connection, transaction, to_add, api_user_id);
        }
    }

    private static async Task AddApiUserPlayBlocksAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<Models.ApiUserPlayBlock> to_add,
        int api_user_id)
    {
        // The parent id is stamped on each row so a newly inserted user's identity reaches its
        // play-block links.
        var data = to_add
            .Select(x => ModelMapper.Map(x))
            .Select(x =>
            {
                x.api_user_id = api_user_id;
                return x;
            })
            .ToList();

        await connection.ExecuteAsync(@"
                INSERT INTO ApiUsers_PlayBlocks
                    (api_user_id, play_block_id)
                VALUES
                    (@api_user_id, @play_block_id);
            ",
            data,
            transaction: transaction);
    }

    private static async Task DeleteApiUserPlayBlocksAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        List<int> to_delete_ids)
    {
        await connection.ExecuteAsync("DELETE FROM ApiUsers_PlayBlocks WHERE id IN @to_delete_ids;",
            new { to_delete_ids },
            transaction: transaction);
    }

    /// <summary>
    /// Only players marked Modified are written, and only their isBase column, matched by id.
    /// Players are never inserted or deleted here.
    /// </summary>
    private static async Task UpdatePlayersAsync(
        IDbConnection connection,
        IDbTransaction transaction,
        IReadOnlyList<Models.Player> players)
    {
        var updated = players.Where(x => x.ModelState == ModelStateEnum.Modified).ToList();
        
        // Returning early skips a round trip when nothing changed.
        if (!updated.Any())
            return;

        var data = updated.Select(x => ModelMapper.Map(x)).ToList();

        await connection.ExecuteAsync("UPDATE dmdb_Players SET isBase = @isBase WHERE id = @id;",
            data,
            transaction: transaction);
    }
}
