namespace MivaDex.VelvoRia.StarXpandCommand.Display
{
    // Value types of the DisplayBuilder (customer display) styles and actions.

    public enum InternationalCharacterType
    {
        Usa, France, Germany, UK, Denmark, Sweden, Italy, Spain, Japan, Norway, Denmark2, Spain2,
        LatinAmerica, Korea
    }

    public enum CharacterEncodingType { Japanese, SimplifiedChinese, TraditionalChinese }

    public enum CursorState { On, Blink, Off }

    public enum Contrast { Minus3, Minus2, Minus1, Default, Plus1, Plus2, Plus3 }
}
