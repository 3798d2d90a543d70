/*
 * JSON settings for an API user, written with Newtonsoft.Json; only JsonProperty members are
 * serialised, and each starts with a default, so a missing key keeps it. AllowedBlocks starts at
 * AllMedia.
 */
using MediaIntegration.BL.Models.Permissions;
using MediaIntegration.BL.Models.Configs;
using Newtonsoft.Json;

namespace MediaIntegration.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiUserConfig
    {
        [JsonProperty("apiConfig")]
        public IntegrationApiConfig ApiConfig { get; set; } = new IntegrationApiConfig();

        [JsonProperty("basePlayerConfig")]
        public PlayerStreamingConfig BasePlayerConfig { get; set; } = new PlayerStreamingConfig();
        [JsonProperty("allowedBlocks")]
        public AllowedBlocks AllowedBlocks { get; set; } = AllowedBlocks.AllMedia;
    }

    public static class ApiUserConfigHelper
    {
        /// <summary>
        /// Returns null both for null or empty text and for any text that fails to parse, so
        /// callers cannot tell bad JSON from none.
        /// </summary>
        public static ApiUserConfig Deserialize(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            try
            {
                return JsonConvert.DeserializeObject<ApiUserConfig>(value);
            }
            catch
            {
                return null;
            }
        }

        public static string Serialize(ApiUserConfig config)
        {
            return JsonConvert.SerializeObject(config);
        }
    }
}
