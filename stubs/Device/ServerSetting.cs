// Points the app at the service stand-in (stubs/Server): the setting PARADE_SERVER, applied to the URLs in Constants.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ParadeDevice
{
    public static class ServerSetting
    {
        /// <summary>
        /// PARADE_SERVER, or http://127.0.0.1:5080 when it is not set.
        /// </summary>
        public static string Current =>
            string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("PARADE_SERVER")) ? "http://127.0.0.1:5080" : Environment.GetEnvironmentVariable("PARADE_SERVER").Trim();

        /// <summary>
        /// Points each URL in Constants at the server, replacing its scheme and host; call it before the app starts.
        /// </summary>
        public static void Apply(string server)
        {
            var origin = new Uri(server).GetLeftPart(UriPartial.Authority);
            foreach (var field in typeof(Peltabex.Parade.Constants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)))
                field.SetValue(null, Regex.Replace((string)field.GetValue(null), "^https?://[^/]+", origin));
        }
    }
}
