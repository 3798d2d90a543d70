/*
 * Converts between the database entities, the business models and the API user view models.
 * Reading goes from entity to ApiUser, then from ApiUser into an ApiUserViewModel. Saving goes
 * from the view model back to ApiUser, and then from each part to its own entity row. Children
 * loaded from the database are added first and then marked Unchanged without notifying, so only
 * later edits mark them as changed. The covenantee and attribute value overloads return null for
 * missing input, but the schedule and category link mappings read their related objects directly.
 */
using System.Linq;

using CommonUtils.Collections;

using D23API.Base;

using MediaIntegration.BL.DataModels;
using MediaIntegration.BL.Models.Configs;
using MediaIntegration.ViewModels.ApiUsers;

namespace MediaIntegration.BL.Models
{

  public static partial class ModelMapper
  {
    /// <summary>
    /// Schedules and tariff scales are mapped into new lists that replace the empty sets the
    /// Network constructor creates; both navigation collections must be loaded.
    /// </summary>
    public static Network Map(this NETWORKS network)
    {
      return new Network
      {
        Id = network.id,
        Name = network.name,
        Schedules = network.SCHEDULES.Select(x => x.Map()).ToList(),
        TariffScales = network.mp_tariff_scales.Select(x => x.Map()).ToList(),
      };
    }

    private static Schedule Map(this SCHEDULES schedule)
    {
      return new Schedule
      {
        Id = schedule.id,
        Name = schedule.name
      };
    }

    private static TariffScale Map(this mp_tariff_scales tariff_scale)
    {
      return new TariffScale
      {
        Id = tariff_scale.id,
        Name = tariff_scale.name
      };
    }

    public static User Map(this USERS user)
    {
      return new User
      {
        Id = user.id,
        Name = user.FullName,
        Login = user.Login
      };
    }

    /// <summary>
    /// Returns null for a missing attribute value, so callers can map optional category references
    /// without their own check.
    /// </summary>
    public static PhCategory Map(this ATTRIB_VALS value)
    {
      return value == null ?
        null :
        new PhCategory
        {
          Id = value.id,
          Name = value.Name,
          Type = value.Type
        };
    }

    /// <summary>
    /// phCategoryId takes the Id of the first linked category whose type is Commercial, or the
    /// default of the Id type when there is none. For example, categories [non-commercial 5,
    /// Commercial 9, Commercial 12] give 9. The config is stored as JSON text through
    /// ApiUserConfigHelper.
    /// </summary>
    public static ApiUsers Map(this ApiUser api_user)
    {
      return new ApiUsers
      {
        id = api_user.Id,
        covenantee = api_user.Covenantee?.Map(),
        name = api_user.Name,
        type = api_user.Type,
        canReadAnyPh = api_user.CanReadAnyPh,
        details = api_user.Details,
        apiKey = api_user.ApiKey,
        networkId = api_user.NetworkId,
        covenanteeId = api_user.Covenantee?.Id,
        phCategoryId = api_user.ApiUserCategories.Select(x => x.Category).Where(x => x.Type == Solrovan.MediaType.Commercial).Select(x => x.Id).FirstOrDefault(),
        configJson = ApiUserConfigHelper.Serialize(api_user.Config)
      };
    }

    /// <summary>
    /// Builds the ApiUser with all its children. Each loaded child is reset to Unchanged after
    /// being added, so only later edits count as changes.
    /// </summary>
    public static ApiUser Map(this ApiUsers api_user_data)
    {
      var covenantee = api_user_data.covenantee.Map();

      var api_user = new ApiUser
      {
        Id = api_user_data.id,
        Covenantee = covenantee,
        Name = api_user_data.name,
        ApiKey = api_user_data.apiKey,
        Config = ApiUserConfigHelper.Deserialize(api_user_data.configJson),
        Details = api_user_data.details,
        NetworkId = api_user_data.networkId,
        Type = api_user_data.type,
        CanReadAnyPh = api_user_data.canReadAnyPh
      };


      // Link rows take priority; the single ATTRIB_VALS reference is used only when no link rows
      // exist.
      if (api_user_data.ApiUser_AttribVals.Any())
      {
        foreach (var api_user_attrib_vals in api_user_data.ApiUser_AttribVals)
        {
          var category = api_user_attrib_vals.Map();
          api_user.ApiUserCategories.Add(category);
          category.SetModelState(ModelStateEnum.Unchanged, notify: false);
        }
      }
      else if (api_user_data.ATTRIB_VALS != null)
      {
        // The fallback category is marked New so that saving inserts the missing link row; its Id
        // stays at its default.
        api_user.ApiUserCategories.Add(new ApiUserCategory
        {
          ModelState = ModelStateEnum.New, // Отправляем запрос на вставку PhCategory в БД
          ApiUserId = api_user_data.id,
          Category = api_user_data.ATTRIB_VALS.Map()
        });
      }

      foreach (var api_user_schedule in api_user_data.ApiUser_Schedules)
      {
        var schedule = api_user_schedule.Map();
        api_user.ApiUserSchedules.Add(schedule);
        schedule.SetModelState(ModelStateEnum.Unchanged, notify: false);
      }

      foreach (var api_user_play_block in api_user_data.ApiUsers_PlayBlocks)
      {
        var play_block = api_user_play_block.Map();
        api_user.ApiUserPlayBlocks.Add(play_block);
        play_block.SetModelState(ModelStateEnum.Unchanged, notify: false);
      }

      // Only players in internet stream mode are loaded into the model.
      foreach (var external_player in api_user_data.dmdb_Players.Where(x => x.isInternetStreamMode))
      {
        var player = external_player.Map();
        api_user.Players.Add(player);
        player.SetModelState(ModelStateEnum.Unchanged, notify: false);
      }

      return api_user;
    }

    public static mp_covenantees Map(this Covenantee covenantee)
    {
      return new mp_covenantees
      {
        id = covenantee.Id,
        name = covenantee.Name,
        users_id = covenantee.UserId
      };
    }

    private static Covenantee Map(this mp_covenantees covenantee)
    {
      return covenantee == null
        ? null
        : new Covenantee
        {
          Id = covenantee.id,
          Name = covenantee.name,
          UserId = covenantee.users_id
        };
    }

    /// <summary>
    /// Schedule and TariffScale must be set, because their Ids are read directly.
    /// </summary>
    public static ApiUser_Schedules Map(this ApiUserSchedule api_user_schedule)
    {
      return new ApiUser_Schedules
      {
        id = api_user_schedule.Id,
        apiUserId = api_user_schedule.ApiUserId,
        scheduleId = api_user_schedule.Schedule.Id,
        tariffScaleId = api_user_schedule.TariffScale.Id
      };
    }

    /// <summary>
    /// Builds fresh Schedule and TariffScale objects from the navigation entities, so both must be
    /// loaded, and these instances are never the same references as those in a Network's lists.
    /// </summary>
    private static ApiUserSchedule Map(this ApiUser_Schedules api_user_schedule)
    {
      return new ApiUserSchedule
      {
        Id = api_user_schedule.id,
        ApiUserId = api_user_schedule.apiUserId,
        Schedule = new Schedule
        {
          Id = api_user_schedule.SCHEDULES.id,
          Name = api_user_schedule.SCHEDULES.name
        },
        TariffScale = new TariffScale
        {
          Id = api_user_schedule.mp_tariff_scales.id,
          Name = api_user_schedule.mp_tariff_scales.name
        }
      };
    }

    /// <summary>
    /// Only the Category Id is stored, so Category must not be null.
    /// </summary>
    public static ApiUser_AttribVals Map(this ApiUserCategory api_user_category)
    {
      return new ApiUser_AttribVals
      {
        id = api_user_category.Id,
        apiUserId = api_user_category.ApiUserId,
        attribValsId = api_user_category.Category.Id
      };
    }

    /// <summary>
    /// A null attribVals yields a null Category, through the null-checking PhCategory overload.
    /// </summary>
    private static ApiUserCategory Map(this ApiUser_AttribVals api_user_attrib_vals)
    {
      return new ApiUserCategory
      {
        Id = api_user_attrib_vals.id,
        ApiUserId = api_user_attrib_vals.apiUserId,
        Category = api_user_attrib_vals.attribVals.Map()
      };
    }

    public static ApiUsers_PlayBlocks Map(this ApiUserPlayBlock api_user_play_block)
    {
      return new ApiUsers_PlayBlocks
      {
        id = api_user_play_block.Id,
        api_user_id = api_user_play_block.ApiUserId,
        play_block_id = api_user_play_block.PlayBlockId
      };
    }

    private static ApiUserPlayBlock Map(this ApiUsers_PlayBlocks api_user_play_block)
    {
      return new ApiUserPlayBlock
      {
        Id = api_user_play_block.id,
        ApiUserId = api_user_play_block.api_user_id,
        PlayBlockId = api_user_play_block.play_block_id
      };
    }

    public static dmdb_Players Map(this Player player)
    {
      return new dmdb_Players
      {
        id = player.Id,
        apiUserId = player.ApiUserId,
        extPlayerId = player.ExtPlayerId,
        name = player.Name,
        isInternetStreamMode = player.IsInternetStreamMode,
        isBase = player.IsBase
      };
    }

    private static Player Map(this dmdb_Players player)
    {
      return new Player
      {
        Id = player.id,
        ApiUserId = player.apiUserId,
        ExtPlayerId = player.extPlayerId,
        Name = player.name,
        IsInternetStreamMode = player.isInternetStreamMode,
        IsBase = player.isBase
      };
    }

    /// <summary>
    /// Headers are copied into new HeaderConfig objects in an observable collection; ApiConfig and
    /// BasePlayerConfig must not be null.
    /// </summary>
    public static ApiUserConfigViewModel Map(this ApiUserConfig config)
    {
      return new ApiUserConfigViewModel
      {
        AllowedBlocks = config.AllowedBlocks,
        ApiConfig = config.ApiConfig.Map(),
        BasePlayerConfig = new PlayerStreamingConfig
        {
          PublicUrl = config.BasePlayerConfig.PublicUrl,
          Headers = config.BasePlayerConfig.Headers
                                                 .Select(x => new HeaderConfig
                                                 {
                                                   Name = x.Name,
                                                   Value = x.Value
                                                 })
                                                 .ToTrulyObservableCollection()
        }
      };
    }

    private static IntegrationApiConfigViewModel Map(this IntegrationApiConfig config)
    {
      return new IntegrationApiConfigViewModel
      {
        DaysLimit = config.DaysLimit,
        HistoryDaysLimit = config.HistoryDaysLimit,
        ReserveIntervalLimit = config.ReserveIntervalLimit,
        Permissions = config.Permissions.Map()
      };
    }

    /// <summary>
    /// Headers that fail IsValid are dropped here, so those rows from the view model do not reach
    /// the saved config.
    /// </summary>
    private static ApiUserConfig Map(this ApiUserConfigViewModel config)
    {
      return new ApiUserConfig
      {
        AllowedBlocks = config.AllowedBlocks,
        ApiConfig = new IntegrationApiConfig
        {
          DaysLimit = config.ApiConfig.DaysLimit,
          HistoryDaysLimit = config.ApiConfig.HistoryDaysLimit,
          ReserveIntervalLimit = config.ApiConfig.ReserveIntervalLimit,
          Permissions = config.ApiConfig.Permissions.Map()
        },
        BasePlayerConfig = new PlayerStreamingConfig
        {
          PublicUrl = config.BasePlayerConfig.PublicUrl,
          Headers = config.BasePlayerConfig.Headers
                                                 .Where(x => x.IsValid())
                                                 .Select(x => new HeaderConfig
                                                 {
                                                   Name = x.Name,
                                                   Value = x.Value
                                                 })
                                                 .ToTrulyObservableCollection()
        }
      };
    }

    /// <summary>
    /// Schedules and play blocks with ModelState None are left out, while every category is passed
    /// on. StreamPlayers goes through MapBasePlayerWithModelState, which drops the Player.Empty
    /// entry and sets IsBase to match BasePlayer.
    /// </summary>
    public static ApiUser Map(this ApiUserViewModel api_user)
    {
      return new ApiUser
      {
        Id = api_user.Id,
        ApiUserSchedules = api_user.ApiUserSchedules
                                   .Where(x => x.ModelState != ModelStateEnum.None)
                                   .ToList(),
        ApiUserCategories = api_user.ApiUserCategories.ToList(),
        Players = api_user.StreamPlayers.MapBasePlayerWithModelState(api_user.BasePlayer).ToList(),
        ApiUserPlayBlocks = api_user.ApiUserPlayBlocks
                                    .Where(x => x.ModelState != ModelStateEnum.None)
                                    .ToList(),

        Covenantee = api_user.Covenantee,
        Name = api_user.Name,
        Details = api_user.Details,
        Type = api_user.Type,
        CanReadAnyPh = api_user.CanReadAnyPh,
        NetworkId = api_user.NetworkId,
        ApiKey = api_user.ApiKey,
        Config = api_user.Config.Map(),
        ModelState = api_user.ModelState
      };
    }

    /// <summary>
    /// Fills an existing view model in place; collections are appended to, not cleared, so repeated
    /// calls on one view model add the children again.
    /// </summary>
    public static void Map(this ApiUser model, ApiUserViewModel view_model)
    {
      view_model.Id = model.Id;
      view_model.Name = model.Name;
      view_model.Details = model.Details;
      view_model.NetworkId = model.NetworkId;
      view_model.Type = model.Type;
      view_model.CanReadAnyPh = model.CanReadAnyPh;
      view_model.Covenantee = model.Covenantee;
      view_model.ApiKey = model.ApiKey;

      // The covenantee's own setters marked it Modified while it was being built, so it is reset
      // here.
      view_model.Covenantee?.SetModelState(ModelStateEnum.Unchanged, false);

      if (model.ApiUserSchedules != null)
      {
        foreach (var schedule in model.ApiUserSchedules)
        {
          view_model.ApiUserSchedules.Add(schedule);
        }

        // Selects the first schedule, or null when the list is empty.
        view_model.SelectedApiUserSchedule = view_model.ApiUserSchedules.FirstOrDefault();
      }

      if (model.ApiUserCategories != null)
      {
        foreach (var category in model.ApiUserCategories)
        {
          view_model.ApiUserCategories.Add(category);
        }
      }

      // Player.Empty goes first as the choice for no base player; BasePlayer is the first player
      // flagged IsBase, or null if none is.
      if (model.Players.Any())
      {
        view_model.StreamPlayers.Add(Player.Empty);
        view_model.StreamPlayers.AddRange(model.Players);
        view_model.BasePlayer = view_model.StreamPlayers.FirstOrDefault(x => x?.IsBase == true);
      }

      view_model.ApiUserPlayBlocks.AddRange(model.ApiUserPlayBlocks);

      // A missing config is replaced by a default one, and the view model is then marked Modified;
      // with a stored config it starts Unchanged.
      view_model.Config = (model.Config ?? new ApiUserConfig()).Map();

      view_model.SetModelState(model.Config == null ? ModelStateEnum.Modified : ModelStateEnum.Unchanged, false);
    }
  }
}
