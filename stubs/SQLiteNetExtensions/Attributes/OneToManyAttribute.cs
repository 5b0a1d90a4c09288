// Stand-in for the SQLiteNetExtensions package (not served here): marks a list property holding a parent's child rows.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Marks a List&lt;C&gt; property whose items are the rows of C whose
    /// [ForeignKey(typeof(Parent))] property equals the parent's primary key.
    /// Derives from IgnoreAttribute so sqlite-net does not map the property as a column.
    /// </summary>
    public class OneToManyAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }
}
