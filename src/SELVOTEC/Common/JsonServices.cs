using Newtonsoft.Json;

namespace SELVOTEC.Common
{
    /// <summary>
    /// JSON text of a section, kept beside the section on the application.
    /// </summary>
    public class JsonServices
    {
        /// <summary>
        /// Serializes <paramref name="value"/> (a <typeparamref name="T"/> or a list of them) with
        /// Newtonsoft.Json; null gives the text "null".
        /// </summary>
        public string SerializeJson<T>(object? value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
