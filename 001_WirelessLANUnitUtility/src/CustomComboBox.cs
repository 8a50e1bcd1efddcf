/*
 * Pairs a numeric Id with display text, and ToString returns that text so a list shows Content.
 */
namespace WirelessLANUnitUtility
{
    using System.Runtime.CompilerServices;

    class CustomComboBox
    {
        public string Content { get; set; }
        public int Id { get; set; }

        public override string ToString()
        {
            return Content;
        }

    }
}
