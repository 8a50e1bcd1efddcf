// Stand-in for the maker's MivaDex.Helpers.Registry (not in the tree): IRegistryPlumber over
// Microsoft.Win32.Registry (under Mono, its file-backed registry), with the members 006 calls.
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace MivaDex.Helpers.Registry
{
    public interface IRegistryPlumber
    {
        /// <summary>Throws IOException when the key or the value is absent.</summary>
        object ReadKeyValue(RegistryKey root, string subKey, string name, RegistryValueKind kind);

        /// <summary>Name to value of every value of that kind under the key (empty when the key is absent).</summary>
        Hashtable ReadKeyValues(RegistryKey root, string subKey, RegistryValueKind kind);

        void WriteKeyValue(RegistryKey root, string subKey, string name, object value, RegistryValueKind kind);

        void WriteKeyValues(RegistryKey root, string subKey, Hashtable values, RegistryValueKind kind);

        void CreateKey(RegistryKey root, string subKey);

        void DeleteKey(RegistryKey root, string subKey);

        void DeleteKeyValue(RegistryKey root, string subKey, string name);

        bool DoesKeyExist(RegistryKey root, string subKey);

        string[] GetSubKeyNames(RegistryKey root, string subKey);
    }

    public interface IFactory
    {
        IRegistryPlumber New_RegistryPlumber();
    }

    public sealed class Factory : IFactory
    {
        public static readonly IFactory I = new Factory();

        public IRegistryPlumber New_RegistryPlumber()
        {
            return new RegistryPlumber();
        }
    }

    internal sealed class RegistryPlumber : IRegistryPlumber
    {
        public object ReadKeyValue(RegistryKey root, string subKey, string name, RegistryValueKind kind)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key?.GetValue(name);
                if (value == null) { throw new IOException("Registry value not found: " + subKey + "\\" + name); }
                return value;
            }
        }

        public Hashtable ReadKeyValues(RegistryKey root, string subKey, RegistryValueKind kind)
        {
            var values = new Hashtable();
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                if (key == null) { return values; }
                foreach (string name in key.GetValueNames())
                {
                    if (key.GetValueKind(name) == kind) { values[name] = key.GetValue(name); }
                }
            }
            return values;
        }

        public void WriteKeyValue(RegistryKey root, string subKey, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value, kind);
            }
        }

        public void WriteKeyValues(RegistryKey root, string subKey, Hashtable values, RegistryValueKind kind)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                foreach (DictionaryEntry entry in values) { key.SetValue((string)entry.Key, entry.Value, kind); }
            }
        }

        public void CreateKey(RegistryKey root, string subKey)
        {
            root.CreateSubKey(subKey).Dispose();
        }

        public void DeleteKey(RegistryKey root, string subKey)
        {
            root.DeleteSubKeyTree(subKey, false);
        }

        public void DeleteKeyValue(RegistryKey root, string subKey, string name)
        {
            using (RegistryKey key = root.OpenSubKey(subKey, true))
            {
                key?.DeleteValue(name, false);
            }
        }

        public bool DoesKeyExist(RegistryKey root, string subKey)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key != null;
            }
        }

        public string[] GetSubKeyNames(RegistryKey root, string subKey)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }
    }
}
