/*
 * Limits and permissions for the integration API, serialised under camelCase keys. Both days
 * limits start at 180 and the reserve interval at 24; the MAX constants (365 and 72) are not
 * applied in this class, so a larger deserialised value is kept as read. Permissions starts at
 * Permissions.Default.
 */
using MediaIntegration.BL.Models.Permissions;
using Newtonsoft.Json;

namespace MediaIntegration.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class IntegrationApiConfig
    {
        public const int MAX_RESERVE_INTERVAL_LIMIT = 72;
        public const int DEFAULT_RESERVE_INTERVAL_LIMIT = 24;
        
        public const int MAX_DAYS_LIMIT = 365;
        public const int DEFAULT_DAYS_LIMIT = 180;
        
        [JsonProperty(PropertyName = "daysLimit")]
        public int DaysLimit { get; set; } = DEFAULT_DAYS_LIMIT;
        
        [JsonProperty(PropertyName = "historyDaysLimit")]
        public int HistoryDaysLimit { get; set; } = DEFAULT_DAYS_LIMIT;
        
        [JsonProperty(PropertyName = "reserveIntervalLimit")] 
        public int ReserveIntervalLimit { get; set; } = DEFAULT_RESERVE_INTERVAL_LIMIT;
        
        [JsonProperty(PropertyName = "permissions")]
        public MediaIntegration.BL.Models.Permissions.Permissions Permissions { get; set; } = MediaIntegration.BL.Models.Permissions.Permissions.Default;
    }
}
