/*
 * Display models, where None has the value 0 and is therefore the type's default.
 */
namespace MivaDex.StarIOExtension
{
    public enum DisplayModel
    {
        None,
        SCD222,
    }
}
