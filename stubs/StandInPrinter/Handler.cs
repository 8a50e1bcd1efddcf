// Part of the stand-in printer (stubs/StandInPrinter): the base class of one feature's handler.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// One feature of the stand-in printer. Override Handle to answer commands on the data
    /// connection, Configure to read settings into the state, Start/Stop to run a listener of
    /// your own (e.g. a UDP look-up). Register the class in Handlers.All.
    /// </summary>
    public abstract class Handler
    {
        /// <summary>Returned by Handle when the bytes may be this handler's command but more must come first.</summary>
        public const int NeedMore = -1;

        /// <summary>Called once before the printer starts listening (state is not locked yet).</summary>
        public virtual void Configure(Options options, PrinterState state) { }

        /// <summary>
        /// Looks at the received bytes buf[offset .. offset+count). Returns the number of bytes
        /// that make up this handler's command (and adds any answer to reply), 0 when they are
        /// not this handler's command, or NeedMore. Runs under the printer's lock.
        /// </summary>
        public virtual int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply) { return 0; }

        public virtual void Start(Printer printer) { }

        public virtual void Stop() { }

        /// <summary>Compares buf at offset with prefix: 1 when it starts with it, NeedMore when it is a shorter part of it, else 0.</summary>
        public static int Match(byte[] buf, int offset, int count, byte[] prefix)
        {
            int n = System.Math.Min(count, prefix.Length);
            for (int i = 0; i < n; i++) { if (buf[offset + i] != prefix[i]) { return 0; } }
            return count < prefix.Length ? NeedMore : 1;
        }
    }
}
