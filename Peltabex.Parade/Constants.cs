/*
 * Holds the app's shared configuration as mutable static strings: feed addresses, service URL
 * templates, credentials and record identifiers, plus one Guid parsed from the contest identifier.
 */
using System;

namespace Peltabex.Parade
{
	public static class Constants
    {
        public static string UrlInfoFeed = @"https://events-portal.example/News/rss/1335";
        public static string UrlHonoreesFeed = @"https://events-portal.example/Honorees/Current-Honorees/rss/1801";

        public static string UrlParadeInfo = @"https://events-portal.example/News/rss/category/1335/parade-information";
        public static string UrlParadeNews = @"https://events-portal.example/News/rss/category/1335/news";

        /// <summary>
        /// The {0} and {1} slots are composite-format placeholders, so callers must fill them, for
        /// example with string.Format, before making a request; UrlMarkers needs two values.
        /// </summary>
        public static string UrlLineup = @"https://service-host.example/api/v2/event/{0}";
        public static string UrlRoutePins = @"https://service-host.example/api/v2/event/pins/{0}";
        public static string UrlEvents = @"https://service-host.example/api/v2/event/calendarevents/{0}";
        public static string UrlMarkers = @"https://service-host.example/api/v2/event/markers/{0}/{1}";
  
        public static string ApiKey = @"YOUR_API_KEY";
        public static string Username = @"YOUR_USERNAME";
        public static string Password = @"YOUR_PASSWORD";

        /// <summary>
        /// Each identifier is lowercased once during static initialization, so the stored strings
        /// are lowercase even though the literals are mixed case.
        /// </summary>
        public static string ContestId = @"B6B7DC4C-FF15-402A-866E-904D5E05CC71".ToLower();
        public static string PeopleId = @"D3AF2D38-DDEB-4A98-96C2-53D669A054C9".ToLower();
        public static string SponsorsId = @"F8086430-4557-467C-915E-9F0B62D18C7C".ToLower();

        public static string RoutePinsId = @"b500774a-2f8b-414b-beaa-594c65dfaf2a".ToLower();
        public static string LineupPinsId = @"9f3280e2-78a1-4c47-8706-0d592df44f3b".ToLower();
        public static string PortaPottyMarkersId = @"ae5a6a4b-f111-4544-a337-fa3a448b9ea7".ToLower();

        /// <summary>
        /// Static initializers run in textual order, so this must stay below ContestId; above it,
        /// ContestId would still be null, the Guid constructor would throw, and the whole type
        /// would fail to initialize.
        /// </summary>
        public static Guid ContestGuid = new Guid(ContestId);
	}
}
