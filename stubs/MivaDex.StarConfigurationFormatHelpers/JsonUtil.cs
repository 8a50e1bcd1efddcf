// Stand-in for the maker's MivaDex.StarConfigurationFormatHelpers.JsonUtil.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace MivaDex.StarConfigurationFormatHelpers
{
    /// <summary>
    /// Configuration document to and from JSON: snake_case names and values
    /// ({"configurations":[{"device_name":"mC-Label2","password_protected_settings":{"smcs":{"control":"enable"}}}]}),
    /// null fields left out.
    /// </summary>
    public class JsonUtil
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            Converters = { new StringEnumConverter(new SnakeCaseNamingStrategy()) },
        };

        public StarConfigurationFormat DeserializeStarConfigurationFormat(string json)
        {
            return JsonConvert.DeserializeObject<StarConfigurationFormat>(json, Settings);
        }

        public string SerializeStarConfigurationFormat(StarConfigurationFormat starConfigurationFormat)
        {
            return JsonConvert.SerializeObject(starConfigurationFormat, Settings);
        }
    }
}
