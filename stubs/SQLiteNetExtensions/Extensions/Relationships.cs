// Stand-in for the SQLiteNetExtensions package (not served here): finds one-to-many properties and the child foreign keys behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal sealed class OneToManyRelationship
    {
        public PropertyInfo Property;
        public OneToManyAttribute Attribute;
        public Type ChildType;
        public PropertyInfo ForeignKeyProperty;

        public bool Has(CascadeOperation operation) => (Attribute.CascadeOperations & operation) == operation;

        /// <summary>The one-to-many properties declared on parentType (public instance properties).</summary>
        public static IEnumerable<OneToManyRelationship> Of(Type parentType)
        {
            foreach (var property in parentType.GetRuntimeProperties())
            {
                var getter = property.GetMethod;
                if (getter == null || !getter.IsPublic || getter.IsStatic)
                    continue;
                var attribute = property.GetCustomAttribute<OneToManyAttribute>(true);
                if (attribute == null)
                    continue;

                var childType = ElementType(property.PropertyType)
                    ?? throw new NotSupportedException(
                        $"OneToMany property {parentType.Name}.{property.Name} must be a List<T> or T[].");
                var foreignKey = childType.GetRuntimeProperties().FirstOrDefault(p =>
                    p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType?.GetTypeInfo()
                        .IsAssignableFrom(parentType.GetTypeInfo()) == true)
                    ?? throw new InvalidOperationException(
                        $"{childType.Name} has no [ForeignKey(typeof({parentType.Name}))] property for {parentType.Name}.{property.Name}.");

                yield return new OneToManyRelationship
                {
                    Property = property,
                    Attribute = attribute,
                    ChildType = childType,
                    ForeignKeyProperty = foreignKey
                };
            }
        }

        /// <summary>Wraps the rows in a value the property can hold: a T[] or a List&lt;T&gt;.</summary>
        public object ToPropertyValue(IEnumerable<object> rows)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ChildType));
            foreach (var row in rows)
                list.Add(row);
            if (!Property.PropertyType.IsArray)
                return list;
            var array = Array.CreateInstance(ChildType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        /// <summary>Sets the child's foreign key to the parent's key, converting if the types differ.</summary>
        public void SetForeignKey(object child, object parentKey)
        {
            var target = ForeignKeyProperty.PropertyType;
            var value = parentKey;
            if (value != null && !target.GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo()))
            {
                var plain = Nullable.GetUnderlyingType(target) ?? target;
                value = plain == typeof(Guid) ? Guid.Parse(value.ToString()) : Convert.ChangeType(value, plain);
            }
            ForeignKeyProperty.SetValue(child, value);
        }

        public static object PrimaryKeyOf(TableMapping mapping, object element)
        {
            if (mapping.PK == null)
                throw new InvalidOperationException(
                    $"{mapping.MappedType.Name} has OneToMany properties but no primary key.");
            return mapping.PK.GetValue(element);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (!type.GetTypeInfo().IsGenericType || type.GenericTypeArguments.Length != 1)
                return null;
            var element = type.GenericTypeArguments[0];
            var list = typeof(List<>).MakeGenericType(element);
            return type.GetTypeInfo().IsAssignableFrom(list.GetTypeInfo()) ? element : null;
        }
    }
}
