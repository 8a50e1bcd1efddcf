namespace MivaDex.StarIOExtension
{
    /// <summary>
    /// Character sets for the customer display. This list mirrors the first fourteen
    /// InternationalType members in the same order.
    /// </summary>
    public enum DisplayInternationalType
    {
        USA,       // USA
        France,    // France
        Germany,   // Germany
        UK,        // UK
        Denmark,   // Denmark
        Sweden,    // Sweden
        Italy,     // Italy
        Spain,     // Spain
        Japan,     // Japan
        Norway,    // Norway
        /// <summary>
        /// Denmark2 and Spain2 are second variants for the same country, kept apart from Denmark
        /// and Spain.
        /// </summary>
        Denmark2,  // Denmark
        Spain2,    // Spain
        LatinAmerica,   // Latin America
        Korea      // Korea
    }
}
