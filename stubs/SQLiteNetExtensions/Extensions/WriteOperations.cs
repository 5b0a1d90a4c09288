// Stand-in for the SQLiteNetExtensions package (not served here): inserts or replaces rows together with their one-to-many children.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts or replaces the element. With recursive, each CascadeInsert child list (null lists
        /// skipped) gets its foreign key set to the element's key and is saved the same way, down the tree.
        /// The whole save runs in one transaction.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.RunInTransaction(() => Save(conn, element, recursive, new HashSet<object>(new SameObject())));
        }

        /// <summary>InsertOrReplaceWithChildren for each element (null elements skipped), in one transaction.</summary>
        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                var saved = new HashSet<object>(new SameObject());
                foreach (var element in elements)
                    Save(conn, element, recursive, saved);
            });
        }

        // saved holds the objects whose children were already walked in this call, so an object graph
        // with a cycle does not recurse forever (the object itself is still written with its latest keys).
        private static void Save(SQLiteConnection conn, object element, bool recursive, HashSet<object> saved)
        {
            if (element == null)
                return;
            conn.InsertOrReplace(element);
            if (!recursive || !saved.Add(element))
                return;

            var type = element.GetType();
            foreach (var relationship in OneToManyRelationship.Of(type))
            {
                if (!relationship.Has(CascadeOperation.CascadeInsert))
                    continue;
                if (!(relationship.Property.GetValue(element) is IEnumerable children))
                    continue;

                // Read after the insert, so an AutoIncrement key is already set.
                var key = OneToManyRelationship.PrimaryKeyOf(conn.GetMapping(type), element);
                foreach (var child in children)
                {
                    if (child == null)
                        continue;
                    relationship.SetForeignKey(child, key);
                    Save(conn, child, true, saved);
                }
            }
        }

        private sealed class SameObject : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
