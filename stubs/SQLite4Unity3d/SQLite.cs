// Stand-in for SQLite4Unity3d: its connection, open flags and mapping attributes, handed on to sqlite-net-pcl.
using System;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags { ReadOnly = 1, ReadWrite = 2, Create = 4, NoMutex = 0x8000, FullMutex = 0x10000, SharedCache = 0x20000, PrivateCache = 0x40000 }

    [AttributeUsage(AttributeTargets.Property)] public sealed class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public sealed class AutoIncrementAttribute : Attribute { }

    /// <summary>
    /// sqlite-net only knows its own attributes, so [PrimaryKey] and [AutoIncrement] from here reach it as its implicit
    /// primary key flags, which it applies to a property named Id (the only place src puts them).
    /// </summary>
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
            : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }

        public new SQLite.CreateTableResult CreateTable<T>(SQLite.CreateFlags createFlags = SQLite.CreateFlags.None) =>
            CreateTable(typeof(T), createFlags | FlagsOf(typeof(T)));
        public new SQLite.TableQuery<T> Table<T>() where T : new()
        {
            Map(typeof(T));
            return base.Table<T>();
        }
        public new int Insert(object obj)
        {
            if (obj != null) Map(obj.GetType());
            return base.Insert(obj);
        }

        void Map(Type type)
        {
            var flags = FlagsOf(type);
            if (flags != SQLite.CreateFlags.None) GetMapping(type, flags);
        }

        static SQLite.CreateFlags FlagsOf(Type type)
        {
            var id = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => string.Equals(p.Name, "Id", StringComparison.OrdinalIgnoreCase));
            if (id == null || !id.IsDefined(typeof(PrimaryKeyAttribute), true)) return SQLite.CreateFlags.None;
            return SQLite.CreateFlags.ImplicitPK | (id.IsDefined(typeof(AutoIncrementAttribute), true) ? SQLite.CreateFlags.AutoIncPK : SQLite.CreateFlags.None);
        }
    }
}
