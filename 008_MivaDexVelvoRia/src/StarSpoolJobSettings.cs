/*
 * Holds per-job spool options: a retry flag, a timeout clamped to the range 0 to 3600, and a
 * free-text note; setters are internal, so callers fix all values through the constructor.
 */
namespace MivaDex.VelvoRia;

public class StarSpoolJobSettings
{
    private bool _isRetryEnabled = true;

    public bool IsRetryEnabled
    {
        get => this._isRetryEnabled;
        internal set { this._isRetryEnabled = value; }
    }

    private int _timeout;

    public int Timeout
    {
        get => this._timeout;
        internal set { this._timeout = value; }
    }

    private string _note = "";

    public string Note
    {
        get => this._note;
        internal set { this._note = value; }
    }

    public StarSpoolJobSettings(bool isRetryEnabled, int timeout, string note = "")
    {
        IsRetryEnabled = isRetryEnabled;

        // Clamps instead of throwing: -5 becomes 0, 5000 becomes 3600, and 120 stays 120.
        if (timeout < 0)
        {
            Timeout = 0;
        }
        else if (timeout > 3600)
        {
            Timeout = 3600;
        }
        else
        {
            Timeout = timeout;
        }

        Note = note;
    }

    public override string ToString() => ObjectDump.Utils.ObjectDump.Dump(this);
}
