namespace MivaDex.StarIOExtension
{
    /// <summary>
    /// Printer code pages. Members take implicit values from 0 in declaration order. Inserting or
    /// reordering members shifts every later value, which changes the meaning of any number cast
    /// from this type.
    /// </summary>
    public enum CodePageType
    {
        CP437,      // CP437
        CP737,      // CP737
        CP772,      // CP772
        CP774,      // CP774
        CP851,      // CP851
        CP852,      // CP852
        CP855,      // CP855
        CP857,      // CP857
        CP858,      // CP858
        CP860,      // CP860
        CP861,      // CP861
        CP862,      // CP862
        CP863,      // CP863
        CP864,      // CP864
        CP865,      // CP865
        CP866,      // CP866
        CP869,      // CP869
        CP874,      // CP874
        CP928,      // CP928
        CP932,      // CP932
        CP998,      // CP998
        CP999,      // CP999
        CP1001,     // CP1001
        CP1250,     // CP1250
        CP1251,     // CP1251
        CP1252,     // CP1252
        CP2001,     // CP2001
        CP3001,     // CP3001
        CP3002,     // CP3002
        CP3011,     // CP3011
        CP3012,     // CP3012
        CP3021,     // CP3021
        CP3041,     // CP3041
        CP3840,     // CP3840
        CP3841,     // CP3841
        CP3843,     // CP3843
        CP3844,     // CP3844
        CP3845,     // CP3845
        CP3846,     // CP3846
        CP3847,     // CP3847
        CP3848,     // CP3848
        /// <summary>
        /// UTF8 and Blank are not numbered pages, so code that expects every member to be a numeric
        /// code page must handle these two separately.
        /// </summary>
        UTF8,       // UTF8
        Blank,      // 空白
    }
}
