/*
 * Holds descriptive metadata for spool job settings, namely a note, app info, host model, host OS
 * and host IP plus a title and version, and converts it to and from JSON. Reading goes through
 * JsonDeserializer using the DataMember names. Writing goes through JsonWriter with the same key
 * constants, so both directions share one set of JSON names.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Json;
namespace MivaDex.VelvoRia.Internal.Spooler
{
	[DataContract]
	internal class StarSpoolJobSettingsAdditionalInfo
	{
		/// <summary>
		/// These defaults apply only when an instance is built through the constructor.
		/// DataContractJsonSerializer creates instances without running field initializers, so a
		/// parsed object takes title and version from the JSON, or null if they are absent.
		/// </summary>
		private string title = "StarSpoolJobSettingsAdditionalInfo";
		private string version = "1.0.0";
		private const string TitleKey = "title";
		private const string VersionKey = "version";
		private const string NoteKey = "note";
		private const string AppInfoKey = "app_info";
		private const string HostModelKey = "host_model";
		private const string HostOSKey = "host_OS";
		private const string HostIPKey = "host_IP";
		[global::System.Runtime.Serialization.DataMemberAttribute(Name = TitleKey)]
		public string Title
		{
			get
			{
				return title;
			}
			internal set
			{
				title = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = VersionKey)]
		public string Version
		{
			get
			{
				return version;
			}
			internal set
			{
				version = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = NoteKey)]
		public string Note
		{
			get
			{
				return note;
			}
			internal set
			{
				note = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = AppInfoKey)]
		public string AppInfo
		{
			get
			{
				return appInfo;
			}
			internal set
			{
				appInfo = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = HostModelKey)]
		public string HostModel
		{
			get
			{
				return hostModel;
			}
			internal set
			{
				hostModel = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = HostOSKey)]
		public string HostOS
		{
			get
			{
				return hostOS;
			}
			internal set
			{
				hostOS = value;
			}
		}

		[global::System.Runtime.Serialization.DataMemberAttribute(Name = HostIPKey)]
		public string HostIP
		{
			get
			{
				return hostIP;
			}
			internal set
			{
				hostIP = value;
			}
		}

		private string note;
		private string appInfo;
		private string hostModel;
		private string hostOS;
		private string hostIP;
		public StarSpoolJobSettingsAdditionalInfo(string note, string appInfo, string hostModel, string hostOS, string hostIP)
		{
			this.Note = note;
			this.AppInfo = appInfo;
			this.HostModel = hostModel;
			this.HostOS = hostOS;
			this.HostIP = hostIP;
		}

		public static StarSpoolJobSettingsAdditionalInfo FromJson(string json)
		{
			try
			{
				return JsonDeserializer.Deserialize<StarSpoolJobSettingsAdditionalInfo>(json);
			}
			catch (Exception)
			{
				// Any parse failure yields an object with empty strings for the five host fields
				// and the default title and version, instead of throwing.
				return new StarSpoolJobSettingsAdditionalInfo("", "", "", "", "");
			}
		}

		public string ToJson()
		{
			Dictionary
			<string, 
				object
			> values = new Dictionary
			<string, 
				object
			>() 
			{
				{ TitleKey, Title }, 
				{ VersionKey, Version }, 
				{ StarSpoolJobSettingsAdditionalInfo.NoteKey, Note },
				{ AppInfoKey, AppInfo },
				{ HostModelKey, HostModel },
				{ HostOSKey, HostOS },
				{ HostIPKey, HostIP }
			};
			// Null properties are left out of the output, since JsonWriter skips null values.
			// Empty strings are still written as quoted empty values.
			JsonWriter writer = new JsonWriter("\n", "\t");
			return writer.SerializeDictionary(values);
		}
	}
}
