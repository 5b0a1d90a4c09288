/*
 * Keeps parade data in a local SQLite file through SQLite-Net and its extensions, which read and
 * write objects along with their related child rows. The constructor opens a synchronous
 * connection, creates a table per model type, then opens an async connection on the same path.
 * Readers query the synchronous connection with a predicate and, if anything throws, return null
 * or an empty list. Writers lock the synchronous connection, and every method discards its
 * exceptions.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Extensions;
using branoRo.Models;
using static branoRo.Models.Enums;
using Peltabex.Parade.Models;

namespace Peltabex.Parade
{
	public class ParadeDatabase
	{
		const string DATA_FOLDER = "Data"; 
		const string DATABASE_NAME = "parade.sqlite";

		readonly SQLiteAsyncConnection mDatabaseAsync;
		readonly SQLiteConnection mDatabase;

		public ParadeDatabase (string dbPath)
		{
			try {
				// Synchronous connection.
				mDatabase = new SQLiteConnection (dbPath, true);
				// CreateTable creates a missing table and adds missing columns to an existing one,
				// so this is safe to run on every start.
				mDatabase.CreateTable<Event> ();
				mDatabase.CreateTable<EventGroup> ();
				mDatabase.CreateTable<EventEntry> ();
				mDatabase.CreateTable<EventEntryDeal>();
				mDatabase.CreateTable<Marker>();
				mDatabase.CreateTable<ContestPathPin>();
				mDatabase.CreateTable<CalendarEvent> ();
				mDatabase.CreateTable<RssFeedItem> ();
				// Async connection.
				mDatabaseAsync = new SQLiteAsyncConnection (dbPath, true);
			} catch (Exception) {
			}
		}

		public Event GetEvent(Guid eventId)
		{
			Event theEvent = null;

			try {
				// Passing true loads children recursively, so groups, their entries and the
				// entries' deals arrive with the event.
				theEvent = mDatabase.GetWithChildren<Event> (eventId, true);
			} catch (Exception) {
			}

			return theEvent;
		}

		public void SaveEvent(Event theEvent)
		{
			try {
				// Foreign keys are stamped down the tree before writing. For example, with event
				// id X, group 3 and entry 7, the entry gets EventId X and EventGroupId 3, and each
				// of its deals gets EventId X and EventEntryId 7.
				foreach (EventGroup eventGroup in theEvent.EventGroups) {
					eventGroup.EventId = theEvent.Id;
					foreach (EventEntry entry in eventGroup.EventEntries) {
						entry.EventId = theEvent.Id;
						entry.EventGroupId = eventGroup.Id;
						foreach (EventEntryDeal deal in entry.EventEntryDeals) {
							deal.EventId = theEvent.Id;
							deal.EventEntryId = entry.Id;
						}
					}
				}

				// Recursive insert-or-replace writes the event and every stamped descendant in one
				// call.
				lock (mDatabase) mDatabase.InsertOrReplaceWithChildren (theEvent, true);
			} catch (Exception) {
			}
		}

		public List<EventEntry> GetEventEntries(Guid eventId, int groupId = 0)
		{
			List<EventEntry> entries = new List<EventEntry> ();

			try {
				// A groupId of 0 means no group filter, so 0 returns all entries of the event,
				// while 3 returns only those with EventGroupId 3.
				entries = mDatabase.GetAllWithChildren<EventEntry> (p => (eventId == null || p.EventId == eventId) && (groupId == 0 || p.EventGroupId == groupId), true);
			} catch (Exception) {
			}
			return entries;
		}

		public List<EventEntryDeal> GetEventEntryDeals (Guid eventId, int groupId = 0, int entryId = 0)
		{
			List<EventEntryDeal> deals = new List<EventEntryDeal> ();

			try {
				// As with groupId, an entryId of 0 drops the entry filter.
				deals = mDatabase.GetAllWithChildren<EventEntryDeal> (p => (eventId == null || p.EventId == eventId) && (groupId == 0 || p.EventGroupId == groupId) && (entryId == 0 || p.EventEntryId == entryId), true);
			} catch (Exception) {
			}

			return deals;
		}

		public List<RssFeedItem> GetFeeds()
		{
			List<RssFeedItem> feeds = new List<RssFeedItem> ();

			try {
				feeds = mDatabase.GetAllWithChildren<RssFeedItem> ();
			} catch (Exception) {
			}
			return feeds;
		}

		public List<RssFeedItem> GetFeeds(string url)
		{
			List<RssFeedItem> feeds = new List<RssFeedItem> ();

			try {
				// Only items whose RssUrl equals the argument exactly are returned.
				feeds = mDatabase.GetAllWithChildren<RssFeedItem> (u => u.RssUrl == url);
			} catch (Exception) {
			}

			return feeds;
		}

		public void SaveFeeds(List<RssFeedItem> feeds)
		{
			try {
				// The delete and reinsert run in one transaction, which rolls back if the insert
				// throws, so the earlier rows survive a failed save.
				lock (mDatabase) mDatabase.RunInTransaction (() => {
					mDatabase.DeleteAll <RssFeedItem> ();
					mDatabase.InsertOrReplaceAllWithChildren (feeds, true);
				});
			} catch (Exception) {
			}
		}

		public List<ContestPathPin> GetPathPins(string pathid)
		{
			List<ContestPathPin> pathPins = new List<ContestPathPin> ();

			try {
				// The argument is lowercased before comparing, so "AB" matches a stored "ab" but
				// not a stored "AB".
				pathPins = mDatabase.GetAllWithChildren<ContestPathPin> (p => p.ContestRoutePathId == pathid.ToLower ());
			} catch (Exception) {
			}
			return pathPins;
		}

		public void SavePathPins(List<ContestPathPin> pathPins)
		{
			try {
				lock (mDatabase) mDatabase.RunInTransaction (() => {
					// Pins for every path are deleted, not only those for the paths in the list.
					mDatabase.DeleteAll <ContestPathPin> ();
					mDatabase.InsertOrReplaceAllWithChildren (pathPins, true);
				});
			} catch (Exception) {
			}
		}

		public List<Marker> GetMarkers(MarkerType markerType)
		{
			List<Marker> markers = new List<Marker> ();

			try {
				markers = mDatabase.GetAllWithChildren<Marker> (p => p.MarkerType == markerType);
			} catch (Exception) {
			}
			return markers;
		}

		public void SaveMarkers(List<Marker> markers)
		{
			try {
				lock (mDatabase) mDatabase.RunInTransaction (() => {
					// Markers of all types are deleted, so saving one type's list also removes the
					// markers of every other type.
					mDatabase.DeleteAll <Marker> ();
					mDatabase.InsertOrReplaceAllWithChildren (markers, true);
				});
			} catch(Exception) {
			}
		}

		public List<CalendarEvent> GetEvents(string eventId)
		{
			List<CalendarEvent> events = new List <CalendarEvent> ();

			try {
				// ContestId is compared with the lowercased argument, as in GetPathPins.
				events = mDatabase.GetAllWithChildren<CalendarEvent> (p => p.ContestId == eventId.ToLower());
			} catch (Exception) {
			}
			return events;
		}

		public void SaveEvents(List<CalendarEvent> calendarEvents)
		{
			try {
				lock (mDatabase) mDatabase.RunInTransaction (() => {
					// The whole calendar table is replaced by the given list.
					mDatabase.DeleteAll <CalendarEvent> ();
					mDatabase.InsertOrReplaceAllWithChildren (calendarEvents, true);
				});
			} catch (Exception) {
			}
		}
	}
}
