// Points the app at the service stand-in (stubs/Server): the setting PARADE_SERVER, applied to the URLs in Constants.
using System;
using System.Reflection;

namespace ParadeDevice
{
    /// <summary>
    /// PARADE_SERVER (default http://127.0.0.1:5080) names the service stand-in. Apply rewrites
    /// each absolute http(s) URL in Peltabex.Parade.Constants to that server's scheme, host and
    /// port, keeping its path and query; other fields are left alone. Call it before the app starts.
    /// </summary>
    public static class ServerSetting
    {
        public const string Variable = "PARADE_SERVER";
        public const string Default = "http://127.0.0.1:5080";

        /// <summary>The PARADE_SERVER environment variable, or Default when it is unset or blank.</summary>
        public static string Current
        {
            get
            {
                var value = Environment.GetEnvironmentVariable(Variable);
                return string.IsNullOrWhiteSpace(value) ? Default : value.Trim();
            }
        }

        /// <summary>
        /// Points every URL in Constants at <paramref name="server"/> (Current when null or blank).
        /// </summary>
        public static void Apply(string server)
        {
            if (string.IsNullOrWhiteSpace(server))
                server = Current;
            if (!Uri.TryCreate(server.Trim(), UriKind.Absolute, out var serverUri) ||
                (serverUri.Scheme != Uri.UriSchemeHttp && serverUri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException($"{Variable} must be an absolute http(s) URL, not '{server}'.", nameof(server));

            // scheme://host[:port], with no trailing slash.
            var origin = serverUri.GetLeftPart(UriPartial.Authority);

            foreach (var field in typeof(Peltabex.Parade.Constants).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType != typeof(string) || field.IsLiteral || field.IsInitOnly)
                    continue;
                var value = (string)field.GetValue(null);
                var rewritten = Rewrite(value, origin);
                if (rewritten != null)
                    field.SetValue(null, rewritten);
            }
        }

        /// <summary>
        /// Replaces the scheme and authority of an absolute http(s) URL, keeping the rest as
        /// written (string work, so "{0}" placeholders are not escaped). Null when not such a URL.
        /// </summary>
        static string Rewrite(string url, string origin)
        {
            if (url == null)
                return null;
            int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd <= 0)
                return null;
            var scheme = url.Substring(0, schemeEnd);
            if (!scheme.Equals("http", StringComparison.OrdinalIgnoreCase) && !scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
                return null;
            int authorityStart = schemeEnd + 3;
            int rest = url.IndexOfAny(new[] { '/', '?', '#' }, authorityStart);
            if (rest == authorityStart)
                return null; // no host
            return origin + (rest < 0 ? "" : url.Substring(rest));
        }
    }
}
