/*
 * Status parser variant whose StopAtFirstFrame reports the stopAtFirstFrame field, which stays
 * false because neither its declaration nor the constructor sets it.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class EmulationDisabledParser : EmulationStatusParser
    {
        private readonly bool stopAtFirstFrame;

        public EmulationDisabledParser(StarPrinterEmulation emulation)
            : base(emulation)
        {
        }

        protected override bool StopAtFirstFrame => stopAtFirstFrame;
    }
}
