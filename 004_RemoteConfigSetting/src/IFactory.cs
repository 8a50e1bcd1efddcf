/*
 * Factory contract whose single member creates an input-box provider instance.
 */
namespace RemoteConfigSetting
{
    public interface IFactory
    {
        IInputBoxProvider New_InputBoxProvider();
    }
}
