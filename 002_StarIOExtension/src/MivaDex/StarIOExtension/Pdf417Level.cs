/*
 * Nine PDF417 error-correction levels, ECC0 through ECC8, each valued by its own digit.
 */
namespace MivaDex.StarIOExtension
{
    public enum Pdf417Level
    {
        ECC0,
        ECC1,
        ECC2,
        ECC3,
        ECC4,
        ECC5,
        ECC6,
        ECC7,
        ECC8,
    }
}
