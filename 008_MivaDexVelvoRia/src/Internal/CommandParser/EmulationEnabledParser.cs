/*
 * Status parser variant whose StopAtFirstFrame is fixed at true by the field initializer; the
 * constructor only forwards the emulation to EmulationStatusParser.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class EmulationEnabledParser : EmulationStatusParser
    {
        private readonly bool stopAtFirstFrame = true;

        public EmulationEnabledParser(StarPrinterEmulation emulation)
            : base(emulation)
        {
        }

        protected override bool StopAtFirstFrame => stopAtFirstFrame;
    }
}
