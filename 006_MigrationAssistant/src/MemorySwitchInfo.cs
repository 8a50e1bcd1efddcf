/*
 * Holds one memory-switch request, a bank number and the 16-bit mask of bits to set there; BANK
 * lists every bank that MemorySwitchControl sends to.
 */
namespace MigrationAssistant
{
    class MemorySwitchInfo
    {
        public enum BANK
        {
            BANK_0 = 0x00,
            BANK_1 = 0x01,
            BANK_2 = 0x02,
            BANK_3 = 0x03,
            BANK_4 = 0x04,
            BANK_8 = 0x08,
        }

        public byte Bank { get; private set; }
        public ushort Bits { get; private set; }

        public MemorySwitchInfo(BANK bank, int bits)
        {
            Bank = (byte)bank;
            Bits = (ushort)bits;
        }
    }
}
