/*
 * Holds three capability flags for a printer (encryption, discovery, cutter), set by the internal
 * constructor and exposed as public, writable fields.
 */
namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class PrinterCapabilities
    {
        public bool SupportsEncryption;
        public bool SupportsDiscovery;
        public bool SupportsCutter;

        internal PrinterCapabilities(bool supportsEncryption, bool supportsDiscovery, bool supportsCutter)
        {
            this.SupportsEncryption = supportsEncryption;
            this.SupportsDiscovery = supportsDiscovery;
            this.SupportsCutter = supportsCutter;
        }
    }
}
