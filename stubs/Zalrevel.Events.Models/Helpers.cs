// Stand-in for Zalrevel.Events.Models (not served here): serialisation helper, handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using Zalrevel.Events.Models.Base;

namespace Zalrevel.Events.Models.Helpers
{
    public static class Serialize<T> where T : class
    {
        public static string ToJson(Event<T> value) => JsonConvert.SerializeObject(value);
    }
}
