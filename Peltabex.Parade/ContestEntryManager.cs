/*
 * Fetches events, calendar events, path pins and markers by reading the local ParadeDatabase first
 * and calling the IContestService when the cache misses. A null or empty local result counts as a
 * miss, and a null service result falls back to another database read. GetEventAsync saves every
 * non-null service result, while the three list methods save only when checkLocalDb is false.
 * Every method swallows exceptions, so callers may get null.
 */
using branoRo.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peltabex.Parade
{
    public class ContestEntryManager
    {
        readonly IContestService mContestService;
        readonly ParadeDatabase mDatabase;
        object mLock;
        /// <summary>
        /// Set while GetCalendarEvents awaits the service, and shared across calls. While it is
        /// true, other calls skip the local read and go to the web as well. The reset sits inside
        /// the try, so the flag stays true if the service call or the save throws.
        /// </summary>
        bool mGettingFromWeb;

        public ContestEntryManager(IContestService service, ParadeDatabase database)
        {
            mContestService = service;
            mDatabase = database;
        }

        /// <summary>
        /// Returns the event for a Guid-shaped id by checking the cache (unless checkLocalDb is
        /// false) and then the service. An id that does not parse as a Guid returns null without
        /// any lookup.
        /// </summary>
        public async Task<Event> GetEventAsync(string eventId, bool checkLocalDb = true)
        {
            Event theEvent = null;
            try
            {
                if (Guid.TryParse(eventId, out var eventGuid))
                {
                    if (checkLocalDb)
                    {
                        theEvent = mDatabase.GetEvent(eventGuid);
                    }

                    if (theEvent == null)
                    {
                        theEvent = await mContestService.GetEventAsync(eventId);
                        if (theEvent == null)
                        {
                            // When checkLocalDb was false this is the first database read;
                            // otherwise it repeats the earlier read.
                            theEvent = mDatabase.GetEvent(eventGuid);
                        }
                        else
                        {
                            mDatabase.SaveEvent(theEvent);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
            }

            // Exceptions are swallowed above, so the result is null, or the fetched event if only
            // the save threw.
            return theEvent;
        }

        /// <summary>
        /// Follows the same cache-then-service flow for calendar events keyed by eventId.
        /// </summary>
        public async Task<List<CalendarEvent>> GetCalendarEvents(string eventId, bool checkLocalDb = true)
        {
            List<CalendarEvent> events = null;

            try
            {
                if (checkLocalDb && !mGettingFromWeb)
                {
                    events = mDatabase.GetEvents(eventId);
                }

                if (events == null || events.Count == 0)
                {
                    mGettingFromWeb = true;

                    events = await mContestService.GetEventsAsync(eventId);
                    if (events == null)
                    {
                        events = mDatabase.GetEvents(eventId);
                    }
                    else if (!checkLocalDb)
                    {
                        mDatabase.SaveEvents(events);
                        // This re-read's result is discarded, so events still holds the list from
                        // the service.
                        mDatabase.GetEvents(eventId);
                    }

                    mGettingFromWeb = false;
                }
            }
            catch (Exception exc)
            {
            }

            return events;
        }

        /// <summary>
        /// Follows the same flow without the shared flag: a local read when allowed, the service on
        /// a null or empty result, the database again on a null service result, and a save only
        /// when checkLocalDb is false.
        /// </summary>
        public async Task<List<ContestPathPin>> GetPathPins(string pathId, bool checkLocalDb = true)
        {
            List<ContestPathPin> pins = null;

            try
            {
                if (checkLocalDb)
                {
                    pins = mDatabase.GetPathPins(pathId);
                }

                if (pins == null || pins.Count == 0)
                {
                    pins = await mContestService.GetPinsAsync(pathId);
                    if (pins == null)
                    {
                        pins = mDatabase.GetPathPins(pathId);
                    }
                    else if (!checkLocalDb)
                    {
                        mDatabase.SavePathPins(pins);
                    }
                }
            }
            catch (Exception exc)
            {
            }

            return pins;
        }

        public async Task<List<Marker>> GetMarkers(Enums.MarkerType markerType, string eventId, bool checkLocalDb = true)
        {
            List<Marker> markers = null;

            try
            {
                if (checkLocalDb)
                {
                    // The cache is queried by marker type alone; eventId reaches only the service
                    // call.
                    markers = mDatabase.GetMarkers(markerType);
                }

                if (markers == null || markers.Count == 0)
                {
                    markers = await mContestService.GetMarkersAsync(markerType, eventId);
                    if (markers == null)
                    {
                        markers = mDatabase.GetMarkers(markerType);
                    }
                    else if (!checkLocalDb)
                    {
                        mDatabase.SaveMarkers(markers);
                    }
                }
            }
            catch (Exception exc)
            {
            }

            return markers;
        }
    }
}
