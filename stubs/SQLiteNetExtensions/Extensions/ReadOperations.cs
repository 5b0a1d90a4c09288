// Stand-in for the SQLiteNetExtensions package (not served here): reads rows together with their one-to-many children.
using System;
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
        /// Gets the row with this primary key (throwing like SQLiteConnection.Get when there is none)
        /// and fills its CascadeRead children; with recursive, their children too, down the tree.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object primaryKey, bool recursive = false)
            where T : new()
        {
            var element = conn.Get<T>(primaryKey);
            LoadChildren(conn, element, recursive, new HashSet<Tuple<Type, object>>());
            return element;
        }

        /// <summary>
        /// Gets the rows matching filter (all rows when it is null), each with its CascadeRead children.
        /// The filter runs as SQL through sqlite-net; only a filter sqlite-net cannot translate is
        /// applied in memory instead.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn,
            Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            List<T> elements;
            if (filter == null)
            {
                elements = conn.Table<T>().ToList();
            }
            else
            {
                try
                {
                    elements = conn.Table<T>().Where(filter).ToList();
                }
                catch (NotSupportedException)
                {
                    var predicate = filter.Compile();
                    elements = conn.Table<T>().ToList().Where(predicate).ToList();
                }
            }

            foreach (var element in elements)
                LoadChildren(conn, element, recursive, new HashSet<Tuple<Type, object>>());
            return elements;
        }

        // ancestors holds the (type, key) of the rows above this one, so rows that refer to each other
        // in a cycle stop there instead of recursing forever.
        private static void LoadChildren(SQLiteConnection conn, object element, bool recursive,
            HashSet<Tuple<Type, object>> ancestors)
        {
            if (element == null)
                return;
            var type = element.GetType();
            var relationships = OneToManyRelationship.Of(type)
                .Where(r => r.Has(CascadeOperation.CascadeRead)).ToList();
            if (relationships.Count == 0)
                return;
            var key = OneToManyRelationship.PrimaryKeyOf(conn.GetMapping(type), element);
            var row = Tuple.Create(type, key);
            if (!ancestors.Add(row))
                return;

            foreach (var relationship in relationships)
            {
                var childMapping = conn.GetMapping(relationship.ChildType);
                var column = childMapping.FindColumnWithPropertyName(relationship.ForeignKeyProperty.Name)
                    ?? throw new InvalidOperationException(
                        $"{relationship.ChildType.Name}.{relationship.ForeignKeyProperty.Name} is not a column.");

                var sql = $"select * from \"{childMapping.TableName}\" where \"{column.Name}\" = ?";
                var children = conn.Query(childMapping, sql, key);
                relationship.Property.SetValue(element, relationship.ToPropertyValue(children));

                if (recursive)
                    foreach (var child in children)
                        LoadChildren(conn, child, true, ancestors);
            }
            ancestors.Remove(row);
        }
    }
}
