namespace MivaDex.VelvoRia.StarXpandCommand.Printer
{
    // Value types of the PrinterBuilder / PageModeBuilder styles and actions. CommandWriter writes
    // each value into the document through ArgumentFormatter.

    public enum Alignment { Left, Center, Right }

    public enum CutType { Full, Partial, FullDirect, PartialDirect }

    public enum FontType { A, B }

    public enum CjkCharacterType { Japanese, SimplifiedChinese, TraditionalChinese, Korean }

    public enum CharacterEncodingType { Japanese, SimplifiedChinese, TraditionalChinese, Korean, CodePage }

    public enum InternationalCharacterType
    {
        Usa, France, Germany, UK, Denmark, Sweden, Italy, Spain, Japan, Norway, Denmark2, Spain2,
        LatinAmerica, Korea, Ireland, Slovenia, Croatia, China, Vietnam, Arabic, Legal
    }

    public enum AmbiguousCharacterWidthType { Single, Double }

    public enum PageModePrintDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }

    public enum BaseMagnification { Standard, Large }

    public enum BarcodeSymbology { UpcE, UpcA, Jan8, Ean8, Jan13, Ean13, Code39, Itf, Code128, Code93, NW7 }

    public enum BarcodeBarRatioLevel { Level0, LevelPlus1, LevelMinus1 }

    public enum QRCodeModel { Model1, Model2 }

    public enum QRCodeLevel { L, M, Q, H }

    public enum Pdf417Level { Ecc0, Ecc1, Ecc2, Ecc3, Ecc4, Ecc5, Ecc6, Ecc7, Ecc8 }

    public enum BlackMarkPosition { Front, Back }

    public enum TextWidthType { Ellipsize, Wrap, Shrink }

    public enum TextAlignment { Left, Center, Right }

    public enum TextEllipsizeType { End, Middle, Start }

    public enum TextPrintType { Normal, Bitmap }

    public enum LineStyle { Single, Double }
}
