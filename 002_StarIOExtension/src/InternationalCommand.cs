/*
 * Writes the international character set command Esc 82 followed by one code byte, taken from one
 * of three lookup tables. The full table gives each InternationalType its own code. The Compact
 * and Legacy tables map the types they leave out to 0, the same code as USA.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class InternationalCommand {
    public static void AppendInternationalType(List<byte> commands, InternationalType value) {
        // Codes run 0-14 in order, then jump to 18 for India and 64 for Legal; 15-17 are never
        // produced.
        Dictionary<InternationalType, byte> codes = new Dictionary<InternationalType, byte>() { { InternationalType.USA, 0 }, { InternationalType.France, 1 }, { InternationalType.Germany, 2 }, { InternationalType.UK, 3 }, { InternationalType.Denmark, 4 }, { InternationalType.Sweden, 5 }, { InternationalType.Italy, 6 }, { InternationalType.Spain, 7 }, { InternationalType.Japan, 8 }, { InternationalType.Norway, 9 }, { InternationalType.Denmark2, 10 }, { InternationalType.Spain2, 11 }, { InternationalType.LatinAmerica, 12 }, { InternationalType.Korea, 13 }, { InternationalType.Ireland, 14 }, { InternationalType.India, 18 }, { InternationalType.Legal, 64 } };
        // A value missing from the table throws KeyNotFoundException before anything is appended.
        commands.AddRange(new byte[] {ControlBytes.Esc,  82,  codes[value]});
    }
    
    public static void AppendInternationalTypeReserved(List<byte> commands, InternationalType value) {
    }
    
    public static void AppendInternationalTypeCompact(List<byte> commands, InternationalType value) {
        // Differs from the full table only for Ireland and Legal, which fall back to 0.
        Dictionary<InternationalType, byte> codes = new Dictionary<InternationalType, byte>() { { InternationalType.USA, 0 }, { InternationalType.France, 1 }, { InternationalType.Germany, 2 }, { InternationalType.UK, 3 }, { InternationalType.Denmark, 4 }, { InternationalType.Sweden, 5 }, { InternationalType.Italy, 6 }, { InternationalType.Spain, 7 }, { InternationalType.Japan, 8 }, { InternationalType.Norway, 9 }, { InternationalType.Denmark2, 10 }, { InternationalType.Spain2, 11 }, { InternationalType.LatinAmerica, 12 }, { InternationalType.Korea, 13 }, { InternationalType.Ireland, 0 }, { InternationalType.India, 18 }, { InternationalType.Legal, 0 } };
        commands.AddRange(new byte[] {ControlBytes.Esc,  82,  codes[value]});
    }

    public static void AppendInternationalTypeLegacy(List<byte> commands, InternationalType value) {
        // Besides Ireland and Legal, Denmark, Spain2, LatinAmerica, Korea and India also become 0,
        // while Denmark2 keeps 10.
        Dictionary<InternationalType, byte> codes = new Dictionary<InternationalType, byte>() { { InternationalType.USA, 0 }, { InternationalType.France, 1 }, { InternationalType.Germany, 2 }, { InternationalType.UK, 3 }, { InternationalType.Denmark, 0 }, { InternationalType.Sweden, 5 }, { InternationalType.Italy, 6 }, { InternationalType.Spain, 7 }, { InternationalType.Japan, 8 }, { InternationalType.Norway, 9 }, { InternationalType.Denmark2, 10 }, {InternationalType.Spain2, 0}, {InternationalType.LatinAmerica, 0}, {InternationalType.Korea, 0}, {InternationalType.Ireland, 0}, {InternationalType.India, 0}, {InternationalType.Legal, 0}};
        // Same three-byte shape as the other two variants; only the code byte differs.
        commands.AddRange(new byte[] {ControlBytes.Esc,  82,  codes[value]});
    }
}
