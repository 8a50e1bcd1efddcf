/*
 * Holds static connection constants: a vendor ID number and two interface-name strings, readable
 * without an instance.
 */
namespace MivaDex.VelvoRia.Internal.Const
{
    internal class ConnectionConstants
    {
        public ConnectionConstants()
        {

        }

        public static readonly int VendorId = 1305;
        public static readonly string UsbInterface = "USB";
        public static readonly string ComInterface = "COM";
    }
}
