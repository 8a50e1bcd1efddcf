/*
 * Label settings for AppendLabel; Invalid is 0 and therefore the type's default.
 */
namespace MivaDex.StarIOExtension
{
    public enum LabelType
    {
        Invalid,
        Valid,
        ValidWithDetection,
    }
}
