/*
 * Reports one spool job's state: its id, state, elapsed time and receiving interface, the host and
 * app strings, and the settings it ran with. The constructor and every setter are internal, so
 * only this assembly fills it in. Enums start as Unknown, strings as empty and numbers as zero, so
 * unset fields read as those values rather than null.
 */
namespace MivaDex.VelvoRia;

public class StarSpoolJobStatus
{
    public int JobId
    {
        get;
        internal set { field = value; }
    }

    private SpoolJobState _jobState = SpoolJobState.Unknown;

    public SpoolJobState JobState
    {
        get => this._jobState;
        internal set { this._jobState = value; }
    }

    public int ElapsedTime
    {
        get;
        internal set { field = value; }
    }

    private SpoolJobReceivedInterface _jobReceivedInterface = SpoolJobReceivedInterface.Unknown;

    public SpoolJobReceivedInterface JobReceivedInterface
    {
        get => this._jobReceivedInterface;
        internal set { this._jobReceivedInterface = value; }
    }

    private string _appInfo = "";

    public string AppInfo
    {
        get => this._appInfo;
        internal set { this._appInfo = value; }
    }

    private string _hostModel = "";

    public string HostModel
    {
        get => this._hostModel;
        internal set { this._hostModel = value; }
    }

    private string _hostOS = "";

    public string HostOS
    {
        get => this._hostOS;
        internal set { this._hostOS = value; }
    }

    private string _hostIPAddress = "";

    public string HostIpAddress
    {
        get => this._hostIPAddress;
        internal set { this._hostIPAddress = value; }
    }

    /// <summary>
    /// Defaults to retry disabled, timeout 0 and an empty note until this assembly assigns real
    /// settings.
    /// </summary>
    private StarSpoolJobSettings _jobSettings = new(false, 0, "");

    public StarSpoolJobSettings JobSettings
    {
        get => this._jobSettings;
        internal set { this._jobSettings = value; }
    }

    internal StarSpoolJobStatus()
    {
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
