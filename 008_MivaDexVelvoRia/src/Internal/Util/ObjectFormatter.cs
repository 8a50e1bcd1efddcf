/*
 * Formats objects, collections and bytes as readable text, converts between int and four
 * little-endian bytes, splits byte sequences into fixed-size chunks and compares objects property
 * by property. ObjectToString, DictionaryToString and CollectionToString all call ToStringGeneral
 * for each value, and ToStringGeneral calls back into them for nested dictionaries and
 * collections. All members are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// A Utility Class.
    /// </summary>
    internal class ObjectFormatter
    {

        /// <summary>
        /// Determines whether is it 64Bit.
        /// </summary>
        public static bool Is64Bit()
        {
            // A pointer size of 8 bytes means the process runs as 64-bit.
            return (IntPtr.Size == 8);
        }

        /// <summary>
        /// Get String from Class or Object.
        /// </summary>
        public static string ObjectToString(object obj)
        {
            StringBuilder sb = new StringBuilder();

            // Public properties give "Name: value" pairs joined by ", ", e.g. A=1 and B=null give
            // "A: 1, B: null".
            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                sb.Append(pi.Name + ": " + ToStringGeneral(pi.GetValue(obj, null)));

                if (pi != obj.GetType().GetProperties().Last())
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Branch order picks the format. A byte[] is not an IEnumerable&lt;object&gt;, so it
        /// reaches the Array branch, and each boxed byte then prints as hex: {1, 255} gives "[01,
        /// FF]".
        /// </summary>
        public static string ToStringGeneral(dynamic value)
        {
            string result = "Unknown";
            // Any exception while formatting leaves the result as "Unknown", because result is
            // only assigned once a branch finishes.
            try
            {
                if (value == null)
                {
                    result = "null";
                }
                else if (value is byte)
                {
                    // Two uppercase hex digits, e.g. 10 gives "0A".
                    result = ((byte)value).ToString("X2");
                }
                else if (value is IDictionary<string, object>)
                {
                    result = DictionaryToString(value);
                }
                else if (value is IEnumerable<object>)
                {
                    result = CollectionToString(value);
                }
                else if (value is Array)
                {
                    result = CollectionToString(((Array)value).OfType<object>().ToList());
                }
                else
                {
                    result = value.ToString();
                }
            }
            catch (Exception) { }
            return result;
        }

        public static string DictionaryToString(IDictionary<string, object> dictionary)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            int cnt = 0;
            foreach (System.Collections.Generic.KeyValuePair<string, object> var in dictionary)
            {
                sb.Append(String.Format("{0}:{1}", ToStringGeneral(var.Key), ToStringGeneral(var.Value)));
                // The index check drops the separator after the last pair, so {"a":1} gives
                // "[a:1]" and an empty dictionary gives "[]".
                if (cnt != dictionary.Count - 1)
                {
                    sb.Append(", ");
                }
                cnt++;
            }

            sb.Append("]");
            return sb.ToString();
        }

        public static string CollectionToString(IEnumerable<object> values)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            // Reads the items by index through Count and ElementAt, so the sequence must give the
            // same items each time it is enumerated.
            for (int cnt = 0; cnt < values.Count(); cnt++)
            {
                var value = values.ElementAt(cnt);
                sb.Append(ToStringGeneral(value));

                if (cnt != values.Count() - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Convert int to little endian byte array. 
        /// </summary>
        public static byte[] IntToBytes(int value)
        {
            // Negative values are clamped to 0, giving four zero bytes.
            int valueZeroOrMore = (value < 0) ? 0 : value;
            byte byte0 = (byte)((valueZeroOrMore & 0x000000FF));
            byte byte1 = (byte)((valueZeroOrMore & 0x0000FF00) >> 8);
            byte byte2 = (byte)((valueZeroOrMore & 0x00FF0000) >> 16);
            byte byte3 = (byte)((valueZeroOrMore & 0xFF000000) >> 24);

            // Least significant byte first, e.g. 258 gives {02, 01, 00, 00}.
            return new byte[] { byte0, byte1, byte2, byte3 };
        }

        /// <summary>
        /// Convert little endian of byte array to int.
        /// </summary>
        public static int BytesToInt(byte[] bytes)
        {
            // Fewer than 4 bytes gives 0, and bytes after the fourth are ignored.
            if (bytes.Length < 4)
            {
                return 0;
            }

            // {02, 01, 00, 00} gives 2 + 1*256 = 258, the reverse of IntToBytes.
            return bytes[0] + (bytes[1] * 0x100) + (bytes[2] * 0x10000) + (bytes[3] * 0x1000000);
        }

        /// <summary>
        /// Split IEnumerable<byte>
        /// </summary>
        public static IEnumerable<byte[]> ChunkBytes(IEnumerable<byte> bytes, int unitSize)
        {
            // Because this is an iterator, the check, log and throw happen when enumeration
            // starts, not when the method is called.
            if (unitSize <= 0)
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(ObjectFormatter), 165));
                LogHelper.Create(typeof(ObjectFormatter), 166).Log(() => LogHelper.Error(exception));
                throw exception;
            }

            using (var e = bytes.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var buff = new List<byte>(unitSize);

                    // The outer MoveNext has already supplied the first byte. The size test runs
                    // before the next MoveNext, so no byte is consumed and lost at a chunk
                    // boundary: 5 bytes with unitSize 2 give [b0,b1], [b2,b3], [b4].
                    do
                    {
                        buff.Add(e.Current);

                    } while ((buff.Count < unitSize) && e.MoveNext());

                    yield return buff.ToArray();
                }
            }
        }

        /// <summary>
        /// Determines whether Equaled all properties of Class
        /// </summary>
        public static bool PropertiesEqual<T>(T self, T to)
        {
            // Returns false even when both are null.
            if (self == null || to == null)
            {
                return false;
            }

            var selfType = self.GetType();
            var toType = to.GetType();

            if (selfType != toType)
            {
                return false;
            }

            var properties = selfType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var property in properties)
            {
                var firstValue = property.GetValue(self);
                var secondValue = property.GetValue(to);

                // Each public instance property is compared with Object.Equals, so reference-type
                // values that do not override Equals must be the same instance. A type with no
                // such properties compares equal.
                if (!Object.Equals(firstValue, secondValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
