/*
 * Holds the business models for an external API user and its link rows to schedules, tariff scales
 * and hooks. ApiUser gathers its child collections. Its constructor creates the schedule,
 * category, play block and player lists plus a default config, so the mapper can add to them right
 * away. The link models raise OnPropertyChanged from their setters only when the value really
 * changes. They compare ints and strings by value, and the referenced Schedule and TariffScale
 * objects by reference.
 */
using System.Collections.Generic;

using CommonUtils.ModelProviders;

using Newtonsoft.Json;

namespace MediaIntegration.BL.Models
{
  /// <summary>
  /// Внешний пользователь
  /// </summary>
  public sealed class ApiUser : BaseNamedModel
  {
    public List<ApiUserSchedule> ApiUserSchedules { get; set; }
    public List<ApiUserCategory> ApiUserCategories { get; set; }
    public List<ApiUserHook> ApiUserHooks { get; set; }
    public List<ApiUserPlayBlock> ApiUserPlayBlocks { get; set; }
    public List<Player> Players { get; set; }

    public ApiUser()
    {
      ApiUserSchedules = new List<ApiUserSchedule>();
      ApiUserCategories = new List<ApiUserCategory>();
      ApiUserPlayBlocks = new List<ApiUserPlayBlock>();
      Players = new List<Player>();
      // Object initializers in ModelMapper run after this constructor, so these empty lists and
      // this config are the starting point they add to or replace.
      Config = new Configs.ApiUserConfig();
    }

    public int? NetworkId { get; set; }
    public Covenantee Covenantee { get; set; }
    public string Details { get; set; }
    public ApiUserType Type { get; set; }
    public string ApiKey { get; set; }
    public Configs.ApiUserConfig Config { get; set; }
    public bool CanReadAnyPh { get; set; }
  }

  public class ApiUserHookConfig
  {
    /// <summary>
    /// Serialized under the camel-case name, and starts empty so headers can be added without a
    /// null check.
    /// </summary>
    [JsonProperty(PropertyName = "callbackHeaders")]
    public Dictionary<string, string> CallbackHeaders { get; set; } = new Dictionary<string, string>();
  }

  public class ApiUserHook : BaseModel
  {
    private int _apiUserId;
    public int ApiUserId
    {
      get => _apiUserId;
      set
      {
        if (value == _apiUserId)
        {
          return;
        }

        _apiUserId = value;
        OnPropertyChanged(nameof(ApiUserId));
      }
    }

    private string _url;
    public string Url
    {
      get => _url;
      set
      {
        if (value == _url)
        {
          return;
        }

        _url = value;
        OnPropertyChanged(nameof(Url));
      }
    }

    private ApiUserHookConfig _config;
    public ApiUserHookConfig Config
    {
      get => _config;
      set
      {
        if (Equals(value, _config))
        {
          return;
        }

        _config = value;
        OnPropertyChanged(nameof(Config));
      }
    }
  }

  public class ApiUserSchedule : BaseModel
  {
    private int _apiUserId;
    public int ApiUserId
    {
      get => _apiUserId;
      set
      {
        if (value == _apiUserId)
        {
          return;
        }

        _apiUserId = value;
        OnPropertyChanged(nameof(ApiUserId));
      }
    }

    private Schedule _schedule;
    public Schedule Schedule
    {
      get => _schedule;
      set
      {
        // Reference comparison: assigning a different Schedule instance with the same Id still
        // counts as a change and raises the notification.
        if (ReferenceEquals(value, _schedule))
        {
          return;
        }

        _schedule = value;
        OnPropertyChanged(nameof(Schedule));
      }
    }

    private TariffScale _tariffScale;
    public TariffScale TariffScale
    {
      get => _tariffScale;
      set
      {
        if (ReferenceEquals(value, _tariffScale))
        {
          return;
        }

        _tariffScale = value;
        OnPropertyChanged(nameof(TariffScale));
      }
    }
  }
}
