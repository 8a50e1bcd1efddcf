/*
 * Describes one spool job's state to callers outside the assembly; the constructor and every
 * setter are internal, so only library code creates and fills it. The fields start at zero,
 * Unknown, empty strings, and a settings object with retry off, timeout 0 and an empty note, so a
 * property that was never set returns those values rather than null. ToString passes the object to
 * ObjectFormatter.
 */
using System;

using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Spooler
{
    public class StarSpoolJobStatus
    {
        /// <summary>
        /// Internal, so instances come only from library code, which fills them through the
        /// internal setters.
        /// </summary>
        internal StarSpoolJobStatus()
        {
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }

        #region Property
        private int jobId = 0;

        public int JobId
        {
            get { return jobId; }
            internal set { jobId = value; }
        }

        private SpoolJobState jobState = SpoolJobState.Unknown;

        public SpoolJobState JobState
        {
            get { return jobState; }
            internal set { jobState = value; }
        }

        private int elapsedTime = 0;

        public int ElapsedTime
        {
            get { return elapsedTime; }
            internal set { elapsedTime = value; }
        }

        private SpoolJobReceivedInterface jobReceivedInterface = SpoolJobReceivedInterface.Unknown;

        public SpoolJobReceivedInterface JobReceivedInterface
        {
            get { return jobReceivedInterface; }
            internal set { jobReceivedInterface = value; }
        }

        private String appInfo = "";

        public String AppInfo
        {
            get { return appInfo; }
            internal set { appInfo = value; }
        }

        private String hostModel = "";

        public String HostModel
        {
            get { return hostModel; }
            internal set { hostModel = value; }
        }

        private String hostOS = "";

        public String HostOS
        {
            get { return hostOS; }
            internal set { hostOS = value; }
        }

        private String hostIpAddress = "";

        public String HostIpAddress
        {
            get { return hostIpAddress; }
            internal set { hostIpAddress = value; }
        }

        /// <summary>
        /// Default settings are built through the public constructor; timeout 0 lies inside its
        /// clamp range and is kept as given.
        /// </summary>
        private StarSpoolJobSettings jobSettings = new StarSpoolJobSettings(false, 0, "");

        public StarSpoolJobSettings JobSettings
        {
            get { return jobSettings; }
            internal set { jobSettings = value; }
        }
        #endregion
    }
}
