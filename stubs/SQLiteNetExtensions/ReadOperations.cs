// Stand-in for SQLiteNetExtensions 2.x (not served here): GetAllWithChildren over sqlite-net. The app's SQLite models
// declare no relationship attributes ([OneToMany] etc.), so there are no children to load and this is a filtered read.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            var table = conn.Table<T>();
            return (filter == null ? table : table.Where(filter)).ToList();
        }
    }
}
