// Stand-in of LINQ to SQL on Windows Phone (System.Data.Linq): a DataContext whose tables live in a
// file of the application's isolated store ("Data Source=isostore:/X.sdf"), queried with LINQ to Objects.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Data.Linq.Mapping;

namespace System.Data.Linq
{
    /// <summary>
    /// Has no members in this stub, while LINQ to SQL's Binary wraps a byte array and offers a
    /// constructor from byte[], ToArray and Length.
    /// </summary>
    public sealed class Binary
    {
    }

    internal interface ITable
    {
        void Read(JsonNode node);
        void Submit();
        JsonNode Write();
    }

    public class DataContext : IDisposable
    {
        private readonly string fileName;
        private readonly Dictionary<string, ITable> tables = new Dictionary<string, ITable>();
        private bool loaded;

        // Each Table<T> field of the context is one table.
        public DataContext(string fileOrConnection)
        {
            fileName = fileOrConnection.Split('=')[1].Trim().Replace("isostore:/", string.Empty);
            foreach (var field in GetType().GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>)))
            {
                var table = Activator.CreateInstance(field.FieldType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this }, null);
                tables.Add(field.FieldType.GetGenericArguments()[0].Name, (ITable)table);
                field.SetValue(this, table);
            }
        }

        public bool DatabaseExists()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(fileName);
            }
        }

        public void CreateDatabase()
        {
            Write();
        }

        public void SubmitChanges()
        {
            Load();
            foreach (var table in tables.Values) table.Submit();
            Write();
        }

        // The rows are read once; after that this context hands back the same objects.
        internal void Load()
        {
            if (loaded) return;
            loaded = true;
            if (!DatabaseExists()) return;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(fileName, FileMode.Open))
            {
                var database = JsonNode.Parse(file);
                foreach (var table in tables) table.Value.Read(database[table.Key]);
            }
        }

        private void Write()
        {
            var database = new JsonObject();
            foreach (var table in tables) database[table.Key] = table.Value.Write();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.CreateFile(fileName))
            using (var writer = new Utf8JsonWriter(file))
            {
                database.WriteTo(writer);
            }
        }

        /// <summary>
        /// Does nothing in this stub, where LINQ to SQL's DataContext releases its database
        /// connection; the file is written only by CreateDatabase and SubmitChanges.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
    {
        private readonly DataContext context;
        private readonly List<TEntity> rows = new List<TEntity>();
        private readonly List<TEntity> inserts = new List<TEntity>();
        private readonly List<TEntity> deletes = new List<TEntity>();
        private readonly List<KeyValuePair<MemberInfo, ColumnAttribute>> columns;
        private int nextId = 1;

        internal Table(DataContext context)
        {
            this.context = context;
            columns = typeof(TEntity).GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m.GetCustomAttribute<ColumnAttribute>() != null)
                .Select(m => new KeyValuePair<MemberInfo, ColumnAttribute>(m, m.GetCustomAttribute<ColumnAttribute>()))
                .ToList();
        }

        private IQueryable<TEntity> Rows
        {
            get
            {
                context.Load();
                return rows.AsQueryable();
            }
        }

        public Type ElementType => typeof(TEntity);
        public Expression Expression => Rows.Expression;
        public IQueryProvider Provider => Rows.Provider;
        public IEnumerator<TEntity> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void InsertOnSubmit(TEntity entity)
        {
            inserts.Add(entity);
        }

        public void DeleteOnSubmit(TEntity entity)
        {
            deletes.Add(entity);
        }

        // New rows get the next number for their generated key; deleted rows are dropped.
        void ITable.Submit()
        {
            foreach (var entity in inserts)
            {
                foreach (var key in columns.Where(c => c.Value.IsDbGenerated)) SetValue(key.Key, entity, nextId++);
                rows.Add(entity);
            }
            rows.RemoveAll(deletes.Contains);
            inserts.Clear();
            deletes.Clear();
        }

        JsonNode ITable.Write()
        {
            var written = new JsonArray();
            foreach (var row in rows)
            {
                var values = new JsonObject();
                foreach (var column in columns)
                {
                    var value = GetValue(column.Key, row);
                    if (value != null) values[column.Key.Name] = JsonSerializer.SerializeToNode(value, TypeOf(column.Key));
                }
                written.Add(values);
            }
            return new JsonObject { ["NextId"] = nextId, ["Rows"] = written };
        }

        void ITable.Read(JsonNode node)
        {
            nextId = (int)node["NextId"];
            foreach (var values in node["Rows"].AsArray())
            {
                var row = (TEntity)Activator.CreateInstance(typeof(TEntity));
                foreach (var column in columns.Where(c => values[c.Key.Name] != null))
                {
                    // The member itself is set, so a property's setter runs on reading; LINQ to
                    // SQL writes straight to the field named by Storage when one is given, which
                    // this stub ignores, as it does DbType, CanBeNull and IsVersion.
                    SetValue(column.Key, row, values[column.Key.Name].Deserialize(TypeOf(column.Key)));
                }
                rows.Add(row);
            }
        }

        private static Type TypeOf(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object GetValue(MemberInfo member, object row)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(row) : ((FieldInfo)member).GetValue(row);
        }

        private static void SetValue(MemberInfo member, object row, object value)
        {
            if (member is PropertyInfo) ((PropertyInfo)member).SetValue(row, value);
            else ((FieldInfo)member).SetValue(row, value);
        }
    }
}

namespace System.Data.Linq.Mapping
{
    public enum AutoSync { OnInsert }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
        public string DbType { get; set; }
        public string Storage { get; set; }
        public bool IsVersion { get; set; }
    }
}
