/*
 * Static helpers report the process's pointer width and the system drive root, ensure a directory
 * exists, and turn any object into readable text. ObjectToString renders each public property
 * through ToStringGeneral. That method picks a rendering by runtime type and hands dictionaries
 * and collections to DictionaryToString and CollectionToString. Those call back into
 * ToStringGeneral for each item, so nested values come out as nested bracketed lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MigrationAssistant
{
    class Util
    {
        public static bool Is64BitProcess()
        {
            // An 8-byte pointer means a 64-bit process; this says nothing about the operating
            // system's bitness.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// The system drive's root ("C:\" on Windows). Elsewhere the SystemDrive variable names the
        /// folder that stands for it (unset: "/").
        /// </summary>
        public static string GetSystemDrive()
        {
            return Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar;
        }

        public static DirectoryInfo CreateDirectory(string path)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists)
                di.Create();
            return di;
        }

        public static string ObjectToString(object instance)
        {
            var sb = new StringBuilder();
            // GetValue runs outside ToStringGeneral's try, so a getter that throws propagates out
            // of ObjectToString.
            var propertyInfos = instance.GetType().GetProperties();
            for (var i = 0; i < propertyInfos.Length; i++)
            {
                var propertyInfo = propertyInfos[i];
                sb.Append(propertyInfo.Name + ": " + ToStringGeneral(propertyInfo.GetValue(instance, null)));
                // The separator goes between properties only, e.g. "A: 1, B: null".
                if (i != propertyInfos.Length - 1)
                    sb.Append(", ");
            }
            return sb.ToString();
        }

        public static string ToStringGeneral(dynamic value)
        {
            var result = "Unknown";
            try
            {
                // Value-type arrays such as byte[] are not IEnumerable<dynamic>, so they reach the
                // Array branch, and each byte becomes two hex digits: {1, 255} gives "[01, FF]".
                // Any exception leaves result as "Unknown".
                if (value == null)
                    result = "null";
                else if (value is Byte)
                    result = value.ToString("X2");
                else if (value is IDictionary<string, dynamic>)
                    result = Util.DictionaryToString(value);
                else if (value is IEnumerable<dynamic>)
                    result = Util.CollectionToString(value);
                else if (value is Array)
                    result = Util.CollectionToString(((Array)value).OfType<dynamic>().ToList());
                else
                    result = value.ToString();
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        public static string DictionaryToString(IDictionary<string, dynamic> dictionary)
        {
            var sb = new StringBuilder();
            sb.Append("[");
            var c = 0;
            foreach (var kv in dictionary)
            {
                sb.Append(String.Format("{0}:{1}", Util.ToStringGeneral(kv.Key), Util.ToStringGeneral(kv.Value)));
                // The counter c marks the last pair so no trailing separator is written.
                if (c != dictionary.Count - 1)
                    sb.Append(", ");
                c++;
            }
            sb.Append("]");
            return sb.ToString();
        }

        public static string CollectionToString(IEnumerable<dynamic> values)
        {
            var sb = new StringBuilder();
            sb.Append("[");
            // Count() and ElementAt(i) are evaluated on every step, so a lazy sequence is
            // enumerated again each time.
            for (var i = 0; i < values.Count(); i++)
            {
                var v = values.ElementAt(i);
                sb.Append(Util.ToStringGeneral(v));
                if (i != values.Count() - 1)
                    sb.Append(", ");
            }
            sb.Append("]");
            return sb.ToString();
        }
    }
}
