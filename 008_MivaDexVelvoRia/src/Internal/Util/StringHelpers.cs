namespace MivaDex.VelvoRia.Internal.Util
{
    using MivaDex.VelvoRia.Internal.Extensions;

    internal class StringHelpers
    {
        public static string ReplaceLineBreaks(string text, string replacement)
        {
            var result = text;
            foreach (var lineBreak in LineBreaks)
            {
                result = result.Replace(lineBreak, replacement);
            }

            return result;
        }

        public static string NormalizeAddress(string address)
        {
            var result = address;
            // Only addresses that match the Bluetooth pattern are changed; for example,
            // "00:11:62-aa:bb:cc" becomes "001162AABBCC".
            if (BluetoothPatterns.IsMacAddress(result))
            {
                result = result.Replace(":", "").Replace("-", "").ToUpper();
            }

            return result;
        }

        /// <summary>
        /// All three forms end up as the same replacement, and because "\r\n" is replaced first,
        /// it matches as one unit and becomes a single replacement.
        /// </summary>
        private static readonly string[] LineBreaks = new[] { "\r\n", "\n", "\r" };
    }
}
