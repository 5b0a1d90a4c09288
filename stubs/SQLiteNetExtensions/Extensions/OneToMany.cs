// Stand-in for the SQLiteNetExtensions package (not served here): a one-to-many property and the child foreign key behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    sealed class OneToMany
    {
        public PropertyInfo Property;
        public CascadeOperation Cascade;
        public Type ChildType;
        public PropertyInfo ForeignKey;

        public bool Has(CascadeOperation operation) => (Cascade & operation) == operation;

        public static object KeyOf(SQLiteConnection conn, object element) => conn.GetMapping(element.GetType()).PK.GetValue(element);

        /// <summary>
        /// The parent's [OneToMany] List&lt;C&gt; properties, each with C's [ForeignKey(typeof(parent))] property.
        /// </summary>
        public static IEnumerable<OneToMany> Of(Type parent) =>
            from property in parent.GetProperties()
            let attribute = property.GetCustomAttribute<OneToManyAttribute>()
            where attribute != null
            let child = property.PropertyType.GenericTypeArguments[0]
            select new OneToMany
            {
                Property = property,
                Cascade = attribute.CascadeOperations,
                ChildType = child,
                ForeignKey = child.GetProperties().First(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == parent)
            };
    }
}
