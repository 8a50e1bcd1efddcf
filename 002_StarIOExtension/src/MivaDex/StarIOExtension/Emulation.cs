/*
 * Emulation choices: None is 0 and therefore default(Emulation), and StarPRNTL is 7.
 */
namespace MivaDex.StarIOExtension
{
    public enum Emulation
    {
        None,
        StarPRNT,
        StarLine,
        StarGraphic,
        EscPos,
        EscPosMobile,
        StarDotImpact,
        StarPRNTL,
    }
}
