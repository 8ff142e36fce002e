/*
 * Stores text, binary data and JSON-mapped objects under string paths in a WebStorage key/value
 * store. Every typed value is saved as a two-character hex header, storage type then encoding,
 * followed by the encoded payload; the Write methods build it with CreateHeader and the Read
 * methods check it with ReadHeader before decoding. Public paths go through GetAbsolutePath, while
 * the Raw methods use the key as given. Storage prefixes each path with a root built from a chain
 * of parent roots and forwards to LocalStorage, and failures of the underlying store are rethrown
 * as StorageException.
 */
using Brivizo.Compression;
using Brivizo.DotNet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Brivizo.Serialization;
using Brivizo.Text;

namespace Brivizo.IO
{
    public static class LocalStorage
    {
        public const string PathSeparator = "/";

        private const string unavailableMessage = "LocalStorage is not available";

        /// <summary>
        /// Each thread keeps its own reference, fetched from WebStorage.Storage on that thread's
        /// first access through the storage property.
        /// </summary>
        [ThreadStatic]
        private static WebStorage _storage;
        private static WebStorage storage { get { return _storage ?? (_storage = WebStorage.Storage); } }

        /// <summary>
        /// Set to true in the static constructor and read-only afterwards.
        /// </summary>
        public static readonly bool Available;

        static LocalStorage()
        {
            Available = true;
        }

        [Obsolete("Warning: LZStringUTF16 encoded text will break if stored due to an incompatibility with LiteDB.")]
        public static string CompressUTF16(string str)
        {
            return LZString.CompressToUTF16(str);
        }
        public static string DecompressUTF16(string str)
        {
            return LZString.DecompressFromUTF16(str);
        }

        public static string Inspect()
        {
            return Inspect(string.Empty);
        }
        /// <summary>
        /// Lists every key under searchPath with its decoded value and header type and encoding; an
        /// entry whose header or payload fails to decode is listed raw with the exception's type
        /// and message, and the listing goes on.
        /// </summary>
        public static string Inspect(string searchPath)
        {
            if (!Available) return "LocalStorage unavailable";
            searchPath = GetAbsolutePath(searchPath);
            var str = new StringBuilder(string.Format("LocalStorage contents:{0}{1}", 
                !searchPath.IsNullOrEmpty() ? " (" + searchPath + ")" : "",
                Environment.NewLine));
            StorageType st;
            StorageEncoding se;
            foreach (var path in GetPaths(searchPath))
            {
                var value = ReadRaw(path);
                try
                {
                    ReadHeader(ref value, out st, out se);
                    switch (st)
                    {
                        case StorageType.Text:
                            // errorIfUnknown is false here so an unknown encoding shows the stored
                            // text instead of throwing.
                            value = "\"" + DecodeText(value, se, false) + "\"";
                            break;
                        case StorageType.Binary:
                            // Binary payloads are stored as Base64 text, so they are decoded and
                            // printed as a byte array.
                            value = Base64.Decode(DecodeText(value, se, false)).ToString(BinaryTextFormat.Array, true, false, true);
                            break;
                        case StorageType.Object:
                            value = DecodeText(value, se, false);
                            break;
                    }
                    str.AppendFormat("  {0}: {3} ({1}/{2}){4}", path, st.GetName<StorageType>(), se.GetName<StorageEncoding>(), value, Environment.NewLine);
                }
                catch (Exception e)
                {
                    str.AppendFormat("  {0}: {3} (raw, {1}: {2}){4}", path, e.GetType().Name, e.Message, value, Environment.NewLine);
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// Empties the whole underlying store, not only the keys under some path.
        /// </summary>
        public static void Clear()
        {
            if (!Available)
                return;
            storage.Clear();
        }

        public static string GetAbsolutePath(string searchPath)
        {
            return Platform.MakeNonRelativePath("", searchPath, PathSeparator);
        }
        public static IEnumerable<string> GetPaths(string searchPath)
        {
            if (!Available)
                yield break;
            searchPath = GetAbsolutePath(searchPath);
            // An empty path lists every key through Paths; otherwise only the keys the store
            // returns for that path.
            if (searchPath.IsNullOrEmpty())
                foreach (var e in Paths) yield return e;
            else
                foreach (var e in storage.Keys(searchPath).SafeEnumerate()) yield return e;

        }
        public static IEnumerable<string> Paths
        {
            get
            {
                if (!Available)
                    yield break;
                foreach (var e in storage.Keys().SafeEnumerate())
                    yield return e;
            }
        }

        /// <summary>
        /// Contains and Remove resolve the path through GetAbsolutePath; the Raw variants use the
        /// key unchanged.
        /// </summary>
        public static bool Contains(string path)
        {
            return Contains(path, false);
        }
        public static bool ContainsRaw(string path)
        {
            return Contains(path, true);
        }
        private static bool Contains(string path, bool raw)
        {
            if (!Available) return false;
            if (!raw)
                path = GetAbsolutePath(path);
            return storage.HasKey(path);
        }
        public static bool Remove(string path)
        {
            return Remove(path, false);
        }
        public static bool RemoveRaw(string path)
        {
            return Remove(path, true);
        }
        /// <summary>
        /// Returns whether the key existed before removal, so removing a missing key returns false.
        /// </summary>
        private static bool Remove(string path, bool raw)
        {
            if (!Available) return false;
            if (!raw)
                path = GetAbsolutePath(path);
            var contained = Contains(path, raw);
            storage.RemoveItem(path);
            return contained;
        }
        /// <summary>
        /// Stores the value under the exact key with no header, so the typed Read methods reject it
        /// unless the value itself starts with a valid header.
        /// </summary>
        public static void WriteRaw(string path, string value)
        {
            if (!Available) return;
            try
            {
                storage[path] = value;
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to set value '{path}': {e.Message}");
            }
        }
        /// <summary>
        /// Returns the stored string with its header still attached.
        /// </summary>
        public static string ReadRaw(string path)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            try
            {
                return storage[path];
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to read value '{path}': {e.Message}");
            }
        }

        public static void Write(string path, string value)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            Write(path, value, StorageEncoding.None);
        }
        public static void Write(string path, string value, StorageEncoding encoding)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            // LZStringUTF16 is refused here, so values written through this method use None or one
            // of the Base64 LZString encodings.
            if (encoding == StorageEncoding.LZStringUTF16) throw new InvalidOperationException("Cannot write value encoded as LZStringUTF16 when DISABLE_STORAGE_UTF16 is defined.");
            path = GetAbsolutePath(path);
            value = CreateHeader(StorageType.Text, encoding) + EncodeText(value, encoding);
            try
            {
                storage[path] = value;
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to set value '{path}': {e.Message}");
            }
        }

        public static string EncodeText(string text, StorageEncoding encoding)
        {
            // A request for LZStringUTF16 is mapped to None before the switch, so such text comes
            // back unencoded.
            switch (encoding == StorageEncoding.LZStringUTF16 ? 
                    StorageEncoding.None : encoding)
            {
                case StorageEncoding.None: return text;
                case StorageEncoding.LZStringUTF16: return CompressUTF16(text);
                case StorageEncoding.LZStringBase64: return LZString.CompressToBase64(text);
                case StorageEncoding.LZStringBase64Uri: return LZString.CompressToEncodedURIComponent(text);
                default: return text;
            }
        }
        public static string ReadText(string path)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            // Checking existence first makes a missing key give a "not found" StorageException
            // rather than a header-parse error.
            if (!Contains(path)) throw new StorageException($"Storage path '{path}' not found");
            StorageType st;
            StorageEncoding se;
            string value;
            try
            {
                value = storage[path];
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to read value '{path}': {e.Message}");
            }
            ReadHeader(ref value, out st, out se);
            // The header type must match the read method; a binary or object value read as text
            // throws.
            if (st != StorageType.Text) throw new StorageException($"Exception while trying to read text value '{path}': type was incorrect ({st.GetName<StorageType>()})");
            return DecodeText(value, se);
        }

        /// <summary>
        /// Reverses EncodeText for the header's encoding; with errorIfUnknown false, an encoding
        /// outside the known cases returns the input unchanged instead of throwing.
        /// </summary>
        public static string DecodeText(string encodedText, StorageEncoding encoding, bool errorIfUnknown = true)
        {
            switch (encoding)
            {
                default:
                    if (errorIfUnknown)
                        throw new StorageException($"Exception while trying to decode text value: unknown encoding {encoding.GetName<StorageEncoding>()}");
                    return encodedText;
                case StorageEncoding.None: return encodedText;
                case StorageEncoding.LZStringUTF16: return DecompressUTF16(encodedText);
                case StorageEncoding.LZStringBase64: return LZString.DecompressFromBase64(encodedText);
                case StorageEncoding.LZStringBase64Uri: return LZString.DecompressFromEncodedURIComponent(encodedText);
            }
        }

        public static void Write(string path, BinaryData data)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            var encoding = StorageEncoding.None;
            // Binary data is kept as Base64 text under the Binary type, with encoding None.
            var value = CreateHeader(StorageType.Binary, encoding) + EncodeText(Base64.Encode(data), encoding);
            try
            {
                storage[path] = value;
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to set value '{path}': {e.Message}");
            }
        }
        public static BinaryData ReadBinary(string path)
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            if (!Contains(path)) throw new StorageException($"Storage path '{path}' not found");
            StorageType st;
            StorageEncoding se;
            string value;
            try
            {
                value = storage[path];
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to read value '{path}': {e.Message}");
            }
            ReadHeader(ref value, out st, out se);
            if (st != StorageType.Binary) throw new StorageException($"Exception while trying to read binary value '{path}': type was incorrect ({st.GetName<StorageType>()})");
            return Base64.Decode(DecodeText(value, se));
        }

        public static void WriteObject<T>(string path, T obj) where T : IMappable, IMappable<T>
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            var encoding = StorageEncoding.None;
            // The object is turned into a JSON string through its ToJson mapping and stored under
            // the Object type with encoding None.
            var value = CreateHeader(StorageType.Object, encoding) + EncodeText(Json.Stringify(obj.ToJson()), encoding);
            try
            {
                storage[path] = value;
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to set value '{path}': {e.Message}");
            }
        }
        /// <summary>
        /// Reads the property's current value, lets ReadObject fill or replace it from storage, and
        /// writes the result back through the setter.
        /// </summary>
        public static void ReadObjectProp<T>(string path, Func<T> propertyGet, Action<T> propertySet) where T : IMappable, IMappable<T>, new()
        {
            var t = propertyGet();
            ReadObject<T>(path, ref t);
            propertySet(t);
        }
        public static T ReadObject<T>(string path) where T : IMappable, IMappable<T>, new()
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            if (!Contains(path)) throw new StorageException($"Storage path '{path}' not found");
            StorageType st;
            StorageEncoding se;
            string value;
            try
            {
                value = storage[path];
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to read value '{path}': {e.Message}");
            }
            ReadHeader(ref value, out st, out se);
            if (st != StorageType.Object)
                throw new StorageException($"Exception while trying to read object value '{path}': type was incorrect ({st.GetName<StorageType>()})");
            // Builds a new T from the parsed JSON, ignoring any existing instance.
            return JsonValue.Create<T>(Json.Parse(DecodeText(value, se)));
        }
        public static void ReadObject<T>(string path, ref T dest) where T : IMappable, IMappable<T>, new()
        {
            if (!Available) throw new InvalidOperationException(unavailableMessage);
            path = GetAbsolutePath(path);
            if (!Contains(path)) throw new StorageException($"Storage path '{path}' not found");
            StorageType st;
            StorageEncoding se;
            string incoming;
            try
            {
                incoming = storage[path];
            }
            catch (Exception e)
            {
                throw new StorageException($"Exception while trying to read value '{path}': {e.Message}");
            }
            ReadHeader(ref incoming, out st, out se);
            if (st != StorageType.Object)
                throw new StorageException($"Exception while trying to read object value '{path}': type was incorrect ({st.GetName<StorageType>()})");
            // Deserializes through the existing dest instance's ObjectFromJson, so dest must be
            // non-null when T is a reference type; the returned object replaces dest.
            dest = (T)((IMappable)dest).ObjectFromJson(Json.Parse(DecodeText(incoming, se)));
        }

        /// <summary>
        /// The type is cut to its low four bits and the encoding must lie in 0 to 3, so each fits
        /// one uppercase hex digit; for example a type of 2 and an encoding of 1 give "21".
        /// Reserved is rejected, so it never appears in a written header.
        /// </summary>
        private static string CreateHeader(StorageType type, StorageEncoding encoding)
        {
            if (type == StorageType.Reserved) throw new NotImplementedException($"Invalid storage type {type.GetName<StorageType>()}");
            if ((int)encoding < 0 || (int)encoding >= 4) throw new ArgumentException($"Invalid encoding type {encoding.GetName<StorageEncoding>()}");
            return ((byte)((int)type & 0xF)).ToString("X1", CultureInfo.InvariantCulture) +
                   ((byte)((int)encoding & 0xF)).ToString("X1", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Parses the type digit at offset 0 and, for a non-Reserved type, the encoding digit at
        /// offset 1, then strips both so value holds only the payload; a bad digit, a number
        /// outside the enum, or Reserved throws StorageException.
        /// </summary>
        private static void ReadHeader(ref string value, out StorageType type, out StorageEncoding encoding)
        {
            int typeValue;
            if (!Calc.TryParseHex(value, 0, out typeValue, true, 1, Endian.Big))
                throw new StorageException($"Invalid value in storage, could not parse header type");
            if (!EnumHelper.TryCast<StorageType>(typeValue, out type))
                throw new StorageException($"Invalid value in storage, could not parse header type");
            if (type != StorageType.Reserved)
            {
                int encodingValue;
                if (!Calc.TryParseHex(value, 1, out encodingValue, true, 1, Endian.Big))
                    throw new StorageException($"Invalid text value in storage, could not parse encoding type");
                if (!EnumHelper.TryCast<StorageEncoding>(encodingValue, out encoding))
                    throw new StorageException($"Invalid text value in storage, could not parse encoding type");
                value = value.Substring(2);
                return;
            }
            throw new StorageException($"Invalid value in storage, unknown or reserved header type");
        }
    }

    /// <summary>
    /// A view of LocalStorage confined to a key prefix; nested instances concatenate their parents'
    /// roots.
    /// </summary>
    public class Storage
    {
        private Storage parent;
        private readonly string root;

        public Storage(Storage parent, string root)
            : this(root)
        {
            this.parent = parent;
        }
        /// <summary>
        /// The root is normalized to no leading and one trailing separator, so "/saves" becomes
        /// "saves/"; an empty root throws.
        /// </summary>
        public Storage(string root)
        {
            if (root.IsNullOrEmpty()) throw new ArgumentException("LocalStorage instance root cannot be empty");
            if (root.StartsWith(LocalStorage.PathSeparator))
                root = root.Substring(1);
            if (!root.EndsWith(LocalStorage.PathSeparator))
                root = root + LocalStorage.PathSeparator;
            this.root = root;
        }

        /// <summary>
        /// Computed on each access, so a child with its own "saves/" under a parent root "game/"
        /// resolves to "game/saves/".
        /// </summary>
        public string Root { get { return parent == null ? root : parent.Root + root; } }

        public IEnumerable<string> Paths { get { return LocalStorage.GetPaths(Root); } }

        public string Inspect() { return Inspect(string.Empty); }
        public string Inspect(string searchPath) { return LocalStorage.Inspect(Root + LocalStorage.GetAbsolutePath(searchPath)); }
        /// <summary>
        /// Removes only the keys returned for this root, one at a time, unlike LocalStorage.Clear,
        /// which empties the whole store.
        /// </summary>
        public void Clear()
        {
            foreach (var path in Paths.SafeEnumerate())
                LocalStorage.Remove(path);
        }
        public bool Remove(string path) { return LocalStorage.Remove(Root + LocalStorage.GetAbsolutePath(path)); }
        public bool Contains(string path) { return LocalStorage.Contains(Root + LocalStorage.GetAbsolutePath(path)); }

        public void WriteRaw(string path, string value) { LocalStorage.WriteRaw(Root + LocalStorage.GetAbsolutePath(path), value); }
        public void Write(string path, string value) { Write(path, value, StorageEncoding.None); }
        public void Write(string path, string value, StorageEncoding encoding) { LocalStorage.Write(Root + LocalStorage.GetAbsolutePath(path), value, encoding); }
        public void Write(string path, BinaryData data) { LocalStorage.Write(Root + LocalStorage.GetAbsolutePath(path), data); }
        public void WriteObject<T>(string path, T obj) where T : IMappable, IMappable<T> { LocalStorage.WriteObject<T>(Root + LocalStorage.GetAbsolutePath(path), obj); }

        public string ReadRaw(string path) { return LocalStorage.ReadRaw(Root + LocalStorage.GetAbsolutePath(path)); }
        public string ReadText(string path) { return LocalStorage.ReadText(Root + LocalStorage.GetAbsolutePath(path)); }
        public BinaryData ReadBinary(string path) { return LocalStorage.ReadBinary(Root + LocalStorage.GetAbsolutePath(path)); }
        public void ReadObject<T>(string path, ref T dest) where T : IMappable, IMappable<T>, new() { LocalStorage.ReadObject<T>(Root + LocalStorage.GetAbsolutePath(path), ref dest); }
        public void ReadObjectProp<T>(string path, Func<T> propertyGet, Action<T> propertySet) where T : IMappable, IMappable<T>, new() { LocalStorage.ReadObjectProp<T>(Root + LocalStorage.GetAbsolutePath(path), propertyGet, propertySet); }
        public T ReadObject<T>(string path) where T : IMappable, IMappable<T>, new() { return LocalStorage.ReadObject<T>(Root + LocalStorage.GetAbsolutePath(path)); }
    }


    /// <summary>
    /// Raised for store failures, missing paths, and malformed or mismatched headers.
    /// </summary>
    public class StorageException : Exception
    {
        public StorageException() { }
        public StorageException(string message) : base(message) { }
        public StorageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
