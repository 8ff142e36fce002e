using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LiteDB;

namespace Brivizo.IO
{
    /// <summary>
    /// A string key/value store kept in a LiteDB database file under the platform's storage path,
    /// one document per key. The database is opened in shared mode, so another process (or another
    /// WebStorage on the same file) sees what this one wrote.
    /// </summary>
    public class WebStorage
    {
        private const string fileName = "LocalStorage.db";
        private const string collectionName = "storage";
        private const string valueField = "value";

        private static readonly Lazy<WebStorage> storage = new Lazy<WebStorage>(() =>
            new WebStorage(Platform.Provider.GetStoragePath(null, fileName)));

        /// <summary>
        /// The store of this application, opened on first use.
        /// </summary>
        public static WebStorage Storage { get { return storage.Value; } }

        private readonly LiteDatabase database;
        private readonly ILiteCollection<BsonDocument> items;

        private WebStorage(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Keys compare ordinally: "a" and "A" are two keys.
            database = new LiteDatabase(new ConnectionString
            {
                Filename = path,
                Connection = ConnectionType.Shared,
                Collation = new Collation(CultureInfo.InvariantCulture.LCID, CompareOptions.Ordinal)
            });
            items = database.GetCollection(collectionName);
        }

        public void Clear()
        {
            items.DeleteAll();
        }

        public IEnumerable<string> Keys()
        {
            return items.FindAll().Select(d => d["_id"].AsString).ToList();
        }

        /// <summary>
        /// The keys that start with prefix.
        /// </summary>
        public IEnumerable<string> Keys(string prefix)
        {
            return Keys().Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        public bool HasKey(string key)
        {
            return items.Exists(Query.EQ("_id", key));
        }

        public void RemoveItem(string key)
        {
            items.Delete(key);
        }

        /// <summary>
        /// Reading a missing key gives null; writing a key adds it or replaces its value.
        /// </summary>
        public string this[string key]
        {
            get { return items.FindById(key)?[valueField].AsString; }
            set { items.Upsert(new BsonDocument { ["_id"] = key, [valueField] = value }); }
        }
    }
}
