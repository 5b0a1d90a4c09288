/*
 * Fetches contest data over HTTP and turns the JSON replies into model objects. The constructor
 * builds one HttpClient with a Basic authorization header, and every fetch method shares it. Each
 * fetch fills a Constants URL template with its ids, sends a GET, and reads the body only on a
 * success status. A failed status, a caught exception or a null deserialization all give null, so
 * callers must treat null as "no data" and not expect an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using branoRo.Models;
using Newtonsoft.Json;
using static branoRo.Models.Enums;


namespace Peltabex.Parade
{
    public class ContestService : IContestService
    {
        /// <summary>
        /// Shared by all four fetches, so the authorization header set once in the constructor goes
        /// out with every request.
        /// </summary>
        HttpClient client;

        public ContestService()
        {
            // Basic scheme: "user:password" is UTF-8 encoded and then Base64 encoded, so "a:b"
            // becomes "YTpi".
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            // Sets the buffer cap to the largest int value, so the whole JSON body can be read
            // into one string.
            client.MaxResponseContentBufferSize = int.MaxValue;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
        }

        public async Task<branoRo.Models.Event> GetEventAsync(string eventId)
        {
            Event theEvent = null;
            // The formatted string goes to GetAsync inside the try, so a malformed URL is caught
            // there and the method returns null.
            var uri = string.Format(Constants.UrlLineup, eventId);
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    theEvent = JsonConvert.DeserializeObject<Event>(content);
                }
            }
            catch (Exception ex)
            {
            }
            return theEvent;
        }


        public async Task<List<ContestPathPin>> GetPinsAsync(string id)
        {
            List<ContestPathPin> pins = null;

            // The Uri is built before the try, so a malformed formatted URL throws to the caller
            // instead of returning null.
            var uri = new Uri(string.Format(Constants.UrlRoutePins, id));
            try
            {
                var response = await client.GetAsync(uri);
                List<ContestPathPin> items = null;
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    items = JsonConvert.DeserializeObject<List<ContestPathPin>>(content);
                    if (items != null)
                        pins = items;
                }
            }
            catch (Exception ex)
            {
                
            }

            return pins;
        }

        public async Task<List<Marker>> GetMarkersAsync(MarkerType markerType, string eventId)
        {
            List<Marker> markers = null;

            // The enum member's name, not its number, fills the first placeholder, and the event
            // id fills the second.
            var uri = new Uri(string.Format(Constants.UrlMarkers, markerType.ToString(), eventId));

            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var items = JsonConvert.DeserializeObject<List<Marker>>(content);
                    if (items != null)
                        markers = items;
                }
            }
            catch (Exception ex)
            {

            }

            return markers;
        }

        public async Task<List<CalendarEvent>> GetEventsAsync(string contestid)
        {
            List<CalendarEvent> calendarEvents = null;

            // Same fetch pattern as the other methods, with the contest id filling the events
            // template.
            var uri = new Uri(string.Format(Constants.UrlEvents, contestid));

            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var calEvents = JsonConvert.DeserializeObject<List<CalendarEvent>>(content);
                    // A body of "null" deserializes to null, which leaves the result null, the
                    // same as a failed request.
                    if (calEvents != null)
                        calendarEvents = calEvents;
                }
            }
            catch (Exception ex)
            {

            }

            return calendarEvents;
        }

    }
}
