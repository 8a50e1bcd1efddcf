/*
 * Lists five paper-cut actions for ICommandBuilder.AppendCutPaper, valued 0 to 4.
 */
namespace MivaDex.StarIOExtension
{
    public enum CutPaperAction
    {
        FullCut,
        PartialCut,
        FullCutWithFeed,
        PartialCutWithFeed,
        TearOff,
    }
}
