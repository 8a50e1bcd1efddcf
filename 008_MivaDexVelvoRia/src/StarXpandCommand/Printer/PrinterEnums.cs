namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    // Value types of the PrinterBuilder / PageModeBuilder styles and actions. CommandWriter writes
    // each value into the document through ArgumentFormatter. Members: those the code, its comments
    // or 002's matching enum name (PageModePrintDirection takes 002's BitmapConverterRotation); an
    // enum whose members nothing names keeps one.

    public enum Alignment { Left, Center, Right }

    public enum CutType { Full, Partial, FullDirect, PartialDirect }

    public enum FontType { A, B }

    public enum CjkCharacterType { Japanese, SimplifiedChinese, TraditionalChinese }

    public enum CharacterEncodingType { Japanese, SimplifiedChinese, TraditionalChinese }

    public enum InternationalCharacterType
    {
        Usa, France, Germany, UK, Denmark, Sweden, Italy, Spain, Japan, Norway, Denmark2, Spain2,
        LatinAmerica, Korea, Ireland, Legal
    }

    public enum AmbiguousCharacterWidthType { Single }

    public enum PageModePrintDirection { Normal, Right90, Left90, Rotate180 }

    public enum BaseMagnification { Standard }

    public enum BarcodeSymbology { UpcE, UpcA, Jan8, Jan13, Code39, Itf, Code128, Code93, NW7 }

    public enum BarcodeBarRatioLevel { Level0 }

    public enum QRCodeModel { Model1, Model2 }

    public enum QRCodeLevel { L, M, Q, H }

    public enum Pdf417Level { Ecc0, Ecc1, Ecc2, Ecc3, Ecc4, Ecc5, Ecc6, Ecc7, Ecc8 }

    public enum BlackMarkPosition { Back }

    public enum TextWidthType { Ellipsize }

    public enum TextAlignment { Left, Center, Right }

    public enum TextEllipsizeType { End }

    public enum TextPrintType { Normal }

    public enum LineStyle { Single }
}
