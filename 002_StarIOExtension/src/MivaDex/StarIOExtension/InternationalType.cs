namespace MivaDex.StarIOExtension
{
    /// <summary>
    /// Printer character sets. The first fourteen members match DisplayInternationalType, then
    /// Ireland, India and Legal follow.
    /// </summary>
    public enum InternationalType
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
        Denmark2,  // Denmark
        Spain2,    // Spain
        LatinAmerica,   // Latin America
        Korea,      // Korea
        Ireland,        // Ireland
        India,         // India
        Legal
    }
}
