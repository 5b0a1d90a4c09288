/*
 * Asynchronous lookups: one event by id, contest path pins by id, markers of one marker type for
 * an event id, and calendar events for a contest id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using branoRo.Models;

namespace Peltabex.Parade
{
    public interface IContestService
    {
        Task<Event> GetEventAsync(string eventId);

        Task<List<ContestPathPin>> GetPinsAsync(string id);

        Task<List<Marker>> GetMarkersAsync(Enums.MarkerType markerType, string eventId);

        Task<List<CalendarEvent>> GetEventsAsync(string contestid);
    }
}
