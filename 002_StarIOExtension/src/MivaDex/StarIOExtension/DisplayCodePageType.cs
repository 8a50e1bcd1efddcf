namespace MivaDex.StarIOExtension
{
    /// <summary>
    /// Code pages for the customer display. This is a separate list from CodePageType and need not
    /// line up with it value for value.
    /// </summary>
    public enum DisplayCodePageType
    {
        /// <summary>
        /// Katakana sits between CP437 and CP850, so the member order is not numeric order.
        /// </summary>
        CP437,       // CP437
        Katakana,    // Katakana
        CP850,       // CP850
        CP860,       // CP860
        CP863,       // CP863
        CP865,       // CP865
        CP1252,      // CP1252
        CP866,       // CP866
        CP852,       // CP852
        CP858,       // CP858
        Japanese,    // Japanese
        SimplifiedChinese,    // Simplified Chinese
        TraditionalChinese,    // Traditional Chinese
        Hangul,    // Hangul
    }
}
