// Stand-in for the maker's MivaDex.StarCommandManager.CommandParser.CommandParser.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace MivaDex.StarCommandManager.CommandParser
{
    /// <summary>
    /// A query: sends Command through write, then reads until the reply is whole. Throws
    /// TimeoutException when it is not whole within timeoutMs, InvalidDataException on a reply
    /// that does not answer the query.
    /// </summary>
    public abstract class CommandParser
    {
        protected abstract byte[] Command { get; }

        /// <summary>False while more bytes are needed; true once the reply is parsed. Throws InvalidDataException.</summary>
        protected abstract bool Parse(List<byte> reply);

        public async Task RetrieveInformationAsync(Func<IEnumerable<byte>, int, Task> write, Func<int, Task<byte[]>> read, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            await write(Command, timeoutMs);
            var reply = new List<byte>();
            while (!Parse(reply))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    throw new TimeoutException(GetType().Name + ": no reply within " + timeoutMs + " ms.");
                }
                byte[] part = await read(512);
                if (part == null || part.Length == 0) { await Task.Delay(10); }
                else { reply.AddRange(part); }
            }
        }
    }

    /// <summary>A one-byte 0/1 answer in a setting frame whose function is the query's.</summary>
    public abstract class SettingStateParser : CommandParser
    {
        private static readonly byte[] Header = { 0x1b, 0x1d, 0x29, 0x43 };
        private readonly byte function;

        protected SettingStateParser(byte function)
        {
            this.function = function;
        }

        protected bool State { get; private set; }

        protected override byte[] Command
        {
            get { return new byte[] { 0x1b, 0x1d, 0x29, 0x43, 0x01, 0x00, function }; }
        }

        protected override bool Parse(List<byte> reply)
        {
            if (reply.Count < 8) { return false; }
            for (int i = 0; i < Header.Length; i++)
            {
                if (reply[i] != Header[i]) { throw new InvalidDataException(GetType().Name + ": not a setting reply."); }
            }
            if (reply[4] != 2 || reply[5] != 0 || reply[6] != function || reply[7] > 1)
            {
                throw new InvalidDataException(GetType().Name + ": reply does not answer function " + function + ".");
            }
            State = reply[7] == 1;
            return true;
        }
    }

    public class CloudPrntLoginStateParser : SettingStateParser
    {
        public CloudPrntLoginStateParser() : base(0x10) { }

        public bool IsLoggedIn { get { return State; } }
    }

    public class CloudPrntLoginPasswordChangedStateParser : SettingStateParser
    {
        public CloudPrntLoginPasswordChangedStateParser() : base(0x11) { }

        public bool IsChanged { get { return State; } }
    }

    public class SMCSParser : SettingStateParser
    {
        public SMCSParser() : base(0x21) { }

        public bool IsEnableSMCS { get { return State; } }
    }

    public class RemoteConfigParser : SettingStateParser
    {
        public RemoteConfigParser() : base(0x31) { }

        public bool IsEnableRemoteConfig { get { return State; } }
    }
}
