/*
 * Describes a spool job's extra metadata as seven string fields and converts it to and from JSON
 * text. Serialized writes the fields under the constant keys through SimpleJsonParser, using
 * newline breaks and tab indentation. Deserialize reads text back through the
 * ToObjectSimpleJsonParser extension and falls back to an empty instance on any failure. Title and
 * Version carry defaults; the other five come from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MivaDex.VelvoRia;

[DataContract]
internal class StarSpoolJobSettingsAdditionalInfo
{
    /// <summary>
    /// These constants supply both the DataMember names and the dictionary keys in Serialized, so
    /// one edit changes a key in both places.
    /// </summary>
    private const string TitleKey = "title";
    private const string VersionKey = "version";
    private const string NoteKey = "note";
    private const string AppInfoKey = "app_info";
    private const string HostModelKey = "host_model";
    private const string HostOSKey = "host_OS";
    private const string HostIPKey = "host_IP";

    private string _title = nameof(StarSpoolJobSettingsAdditionalInfo);

    [DataMember(Name = TitleKey)]
    public string Title
    {
        get => this._title;
        internal set { this._title = value; }
    }

    private string _version = "1.0.0";

    [DataMember(Name = VersionKey)]
    public string Version
    {
        get => this._version;
        internal set { this._version = value; }
    }

    [DataMember(Name = NoteKey)]
    public string Note
    {
        get;
        internal set { field = value; }
    }

    [DataMember(Name = AppInfoKey)]
    public string AppInfo
    {
        get;
        internal set { field = value; }
    }

    [DataMember(Name = HostModelKey)]
    public string HostModel
    {
        get;
        internal set { field = value; }
    }

    [DataMember(Name = HostOSKey)]
    public string HostOS
    {
        get;
        internal set { field = value; }
    }

    [DataMember(Name = HostIPKey)]
    public string HostIP
    {
        get;
        internal set { field = value; }
    }

    public StarSpoolJobSettingsAdditionalInfo(string note, string appInfo, string hostModel, string hostOS, string hostIP)
    {
        Note = note;
        AppInfo = appInfo;
        HostModel = hostModel;
        HostOS = hostOS;
        HostIP = hostIP;
    }

    /// <summary>
    /// Any exception from parsing yields an instance with empty note, app and host fields, whose
    /// title and version keep their defaults.
    /// </summary>
    public static StarSpoolJobSettingsAdditionalInfo Deserialize(string input)
    {
        try
        {
            return input.ToObjectSimpleJsonParser<StarSpoolJobSettingsAdditionalInfo>();
        }
        catch (Exception)
        {
            return new StarSpoolJobSettingsAdditionalInfo("", "", "", "", "");
        }
    }

    public string Serialized()
    {
        Dictionary<string, object?> dictionary = new()
        {
            { TitleKey, Title },
            { VersionKey, Version },
            { NoteKey, Note },
            { AppInfoKey, AppInfo },
            { HostModelKey, HostModel },
            { HostOSKey, HostOS },
            { HostIPKey, HostIP },
        };
        // The output keeps the dictionary's key order, title first and host IP last.
        SimpleJsonParser simpleJsonParser = new(lineBreak: "\n", indent: "\t");
        return simpleJsonParser.Parse(dictionary);
    }
}
