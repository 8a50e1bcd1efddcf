/*
 * Holds string key names for a device's identifier and name properties, grouped under a nested
 * class.
 */
namespace MivaDex.VelvoRia.Internal.SystemManager
{
    internal static class DeviceProperties
    {
        public class PropertyKeys
        {
            internal static readonly string DeviceIdKey = "DeviceId";

            internal static readonly string NameKey = "Name";
        }
    }
}
