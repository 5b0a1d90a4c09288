/*
 * A top-level event row; its groups are read and inserted with it through the SQLite extension
 * cascade, and entries cascade further from each group.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System;

namespace branoRo.Models
{
    [Table("Events")]
    public class Event
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string Name { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert)]
        public List<EventGroup> EventGroups { get; set; }
    }
}
