// Stand-in for the SQLiteNetExtensions package (not served here): which operations a relationship passes on to its children.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2
    }
}
