// Stand-in for the SQLiteNetExtensions package (not served here): inserts or replaces rows together with their one-to-many children.
using System.Collections;
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts or replaces the element; with recursive, each CascadeInsert child gets its
        /// foreign key set to the element's key and is saved the same way, down the tree.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false) =>
            conn.RunInTransaction(() => Save(conn, element, recursive));

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false) =>
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                    Save(conn, element, recursive);
            });

        static void Save(SQLiteConnection conn, object element, bool recursive)
        {
            conn.InsertOrReplace(element);
            if (!recursive)
                return;
            foreach (var relationship in OneToMany.Of(element.GetType()).Where(r => r.Has(CascadeOperation.CascadeInsert)))
            {
                foreach (var child in (IEnumerable)relationship.Property.GetValue(element) ?? new object[0])
                {
                    relationship.ForeignKey.SetValue(child, OneToMany.KeyOf(conn, element));
                    Save(conn, child, true);
                }
            }
        }
    }
}
