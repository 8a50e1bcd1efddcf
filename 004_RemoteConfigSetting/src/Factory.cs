/*
 * Single shared IFactory instance, reached through I, that creates InputBoxProvider objects as
 * IInputBoxProvider.
 */
using System.Windows.Forms;

namespace RemoteConfigSetting
{
    public class Factory : IFactory
    {
        private Factory()
        {
        }

        IInputBoxProvider IFactory.New_InputBoxProvider()
        {
            return new InputBoxProvider();
        }

        public static IFactory I = new Factory();
    }
}
