// Stand-in for the SQLiteNetExtensions package (not served here): marks a column holding the primary key of a parent row.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        /// <summary>The parent type whose primary key this column holds.</summary>
        public Type ForeignType { get; }
    }
}
