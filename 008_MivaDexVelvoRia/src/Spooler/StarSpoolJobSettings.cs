/*
 * Carries a spool job's retry flag, timeout and note, which callers outside the assembly can set
 * only through the constructor because the setters are internal; the timeout is clamped into 0 to
 * 3600.
 */
using System;

using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Spooler
{
    public class StarSpoolJobSettings
    {
        public StarSpoolJobSettings(bool isRetryEnabled, int timeout, string note = "")
        {
            this.IsRetryEnabled = isRetryEnabled;
            // Clamps the timeout: -5 becomes 0, 5000 becomes 3600, and 120 stays 120.
            if(timeout < 0)
            {
                this.Timeout = 0;
            }
            else if(timeout > 3600)
            {
                this.Timeout = 3600;
            }
            else
            {
                this.Timeout = timeout;
            }
            this.Note = note;
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }

        #region Property
        /// <summary>
        /// The true initializer never shows, since the only constructor always assigns the flag.
        /// </summary>
        private bool isRetryEnabled = true;

        public bool IsRetryEnabled
        {
            get { return isRetryEnabled; }
            internal set { isRetryEnabled = value; }
        }

        private int timeout;

        public int Timeout
        {
            get { return timeout; }
            internal set { timeout = value; }
        }

        private String note = "";

        public String Note
        {
            get { return note; }
            internal set { note = value; }
        }
        #endregion
    }
}
