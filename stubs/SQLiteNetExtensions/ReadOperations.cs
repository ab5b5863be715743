// Stand-in for SQLiteNetExtensions 2.x (not served here): GetAllWithChildren over sqlite-net. The app's SQLite models
// declare no relationship attributes ([OneToMany] etc.), so there are no children to load and this is a plain read.
using System.Collections.Generic;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn)
            where T : new()
        {
            return conn.Table<T>().ToList();
        }
    }
}
