// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's job spooler as 008
// (MivaDex.VelvoRia) uses it: spooled jobs, and the status of one job or of the latest jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        /// <summary>Spooled jobs, oldest first.</summary>
        public List<SpoolJob> SpoolJobs = new List<SpoolJob>();
    }

    public class SpoolJob
    {
        public int Id;
        /// <summary>008's job state code: 1 accepted, 3 printing, 6 printed, ...</summary>
        public byte State;
        public DateTime Received = DateTime.UtcNow;
        public bool Retry;
        public int Timeout;
        /// <summary>The job's information (JSON) as the client sent it.</summary>
        public byte[] Info;
    }

    /// <summary>
    /// Frames ESC GS ) SP n1..n4 fn data (n = 1 + data length, 32-bit little endian); replies use the
    /// same frame, wrapped by StatusFrame.Wrap.
    /// fn '0' retry timeout(2) info-length(2) info data: the job is printed at once (state 6; offline it
    /// stays accepted, 1) and its data recorded as DATA, reply '0' id(2) 00 00. fn '1' id(2): that job's
    /// record, or '1' id(2) 01 when there is none. fn '2' count(2): the latest count jobs, '2' count(2)
    /// 00 records. A record: [id(2)] state elapsed-seconds(4) interface(4 = LAN) retry timeout(2)
    /// info-length(2) info.
    /// </summary>
    public class VelvoRiaSpoolHandler : Handler
    {
        private static readonly byte[] Header = { 0x1b, 0x1d, 0x29, 0x20 };

        /// <summary>
        /// A whole ESC GS ) header n1..n4 frame at offset: its length (body = the n bytes after the
        /// length), NeedMore while it is not whole, 0 when it is not one.
        /// </summary>
        public static int ParseFrame(byte[] buf, int offset, int count, byte[] header, out byte[] body)
        {
            body = null;
            int m = Match(buf, offset, count, header);
            if (m != 1) { return m; }
            if (count < 8) { return NeedMore; }
            int n = BitConverter.ToInt32(buf, offset + 4);
            if (n < 1) { return 0; }
            if (count < 8 + n) { return NeedMore; }
            body = new byte[n];
            Array.Copy(buf, offset + 8, body, 0, n);
            return 8 + n;
        }

        /// <summary>The frame header, n1..n4 and the body, wrapped for the data port.</summary>
        public static byte[] Reply(PrinterState s, byte[] header, List<byte> body)
        {
            var frame = new List<byte>(header);
            frame.AddRange(BitConverter.GetBytes(body.Count));
            frame.AddRange(body);
            return StatusFrame.Wrap(s, frame);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int used = ParseFrame(buf, offset, count, Header, out byte[] body);
            if (used <= 0) { return used; }
            PrinterState s = printer.State;
            var r = new List<byte> { body[0] };
            if (body[0] == 0x30 && body.Length >= 6)
            {
                int infoLength = body[4] | (body[5] << 8);
                var job = new SpoolJob
                {
                    Id = s.SpoolJobs.Count == 0 ? 1 : s.SpoolJobs.Last().Id % 65535 + 1,
                    State = (byte)(s.Offline ? 1 : 6),
                    Retry = body[1] == 1,
                    Timeout = body[2] | (body[3] << 8),
                    Info = body.Skip(6).Take(infoLength).ToArray(),
                };
                s.SpoolJobs.Add(job);
                printer.Log("CMD spool-job " + job.Id + " " + Encoding.UTF8.GetString(job.Info));
                if (body.Length > 6 + infoLength) { printer.Log("DATA " + BitConverter.ToString(body, 6 + infoLength).Replace("-", " ")); }
                r.AddRange(new byte[] { (byte)job.Id, (byte)(job.Id >> 8), 0x00, 0x00 });
            }
            else if (body[0] == 0x31 && body.Length >= 3)
            {
                int id = body[1] | (body[2] << 8);
                SpoolJob job = s.SpoolJobs.FirstOrDefault(j => j.Id == id);
                r.AddRange(new byte[] { body[1], body[2], (byte)(job == null ? 0x01 : 0x00) });
                if (job != null) { AddRecord(r, job, false); }
                printer.Log("CMD spool-job-status " + id);
            }
            else if (body[0] == 0x32 && body.Length >= 3)
            {
                List<SpoolJob> jobs = s.SpoolJobs.Skip(Math.Max(0, s.SpoolJobs.Count - (body[1] | (body[2] << 8)))).ToList();
                r.AddRange(new byte[] { (byte)jobs.Count, (byte)(jobs.Count >> 8), 0x00 });
                foreach (SpoolJob job in jobs) { AddRecord(r, job, true); }
                printer.Log("CMD spool-job-list " + jobs.Count);
            }
            else
            {
                return 0;
            }
            reply.AddRange(Reply(s, Header, r));
            return used;
        }

        private static void AddRecord(List<byte> r, SpoolJob job, bool withId)
        {
            if (withId) { r.AddRange(new[] { (byte)job.Id, (byte)(job.Id >> 8) }); }
            r.Add(job.State);
            r.AddRange(BitConverter.GetBytes((int)(DateTime.UtcNow - job.Received).TotalSeconds));
            r.AddRange(new byte[] { 4, (byte)(job.Retry ? 1 : 0), (byte)job.Timeout, (byte)(job.Timeout >> 8), (byte)job.Info.Length, (byte)(job.Info.Length >> 8) });
            r.AddRange(job.Info);
        }
    }
}
