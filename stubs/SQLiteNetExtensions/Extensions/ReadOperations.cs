// Stand-in for the SQLiteNetExtensions package (not served here): reads rows together with their one-to-many children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The row with this primary key (throwing like SQLiteConnection.Get when there is none)
        /// with its CascadeRead children; with recursive, their children too, down the tree.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object primaryKey, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(primaryKey);
            conn.GetChildren(element, recursive);
            return element;
        }

        /// <summary>
        /// The rows matching the filter (all rows when it is null), each with its CascadeRead children.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var elements = filter == null ? conn.Table<T>().ToList() : conn.Table<T>().Where(filter).ToList();
            foreach (var element in elements)
                conn.GetChildren(element, recursive);
            return elements;
        }

        static void GetChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var relationship in OneToMany.Of(element.GetType()).Where(r => r.Has(CascadeOperation.CascadeRead)))
            {
                var mapping = conn.GetMapping(relationship.ChildType);
                var column = mapping.FindColumnWithPropertyName(relationship.ForeignKey.Name).Name;
                var children = (IList)Activator.CreateInstance(relationship.Property.PropertyType);
                foreach (var child in conn.Query(mapping, $"select * from \"{mapping.TableName}\" where \"{column}\" = ?", OneToMany.KeyOf(conn, element)))
                {
                    children.Add(child);
                    if (recursive)
                        conn.GetChildren(child, true);
                }
                relationship.Property.SetValue(element, children);
            }
        }
    }
}
