namespace MivaDex.VelvoRia.Internal.StarConfiguration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Star configuration firmware information.
    /// </summary>
    [DataContract]
    internal class Firmware
    {
        /// <summary>
        /// Action.
        /// </summary>
        private string action = "";

        /// <summary>
        /// Device name.
        /// </summary>
        private string deviceName = "";

        /// <summary>
        /// Path type.
        /// </summary>
        private string pathType = "";

        /// <summary>
        /// Path.
        /// </summary>
        private string path = "";

        /// <summary>
        /// File type.
        /// </summary>
        private string fileType;

        /// <summary>
        /// Print type
        /// </summary>
        private string printType;

        /// <summary>
        /// Print before writing
        /// </summary>
        private string printBeforeWriting;

        /// <summary>
        /// Selftest after writing
        /// </summary>
        private string selftestAfterWriting;

        /// <summary>
        /// Initializes a new instance of the <see cref="Firmware"/> class.
        /// </summary>
        public Firmware()
        {
        }

        /// <summary>
        /// Gets or Sets the Device name.
        /// </summary>
        [DataMember(Name = "device_name")]
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            // Device name, path type, action and path start as empty strings and have no skip
            // rule. An untouched firmware entry still writes all four keys with "" values.
            set
            {
                this.deviceName = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Path type.
        /// </summary>
        [DataMember(Name = "path_type")]
        public string PathType
        {
            get
            {
                return this.pathType;
            }

            set
            {
                this.pathType = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Action.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action
        {
            get
            {
                return this.action;
            }

            // The members have no Order set, so the serializer writes them alphabetically by
            // member name, not in the order they are declared here.
            set
            {
                this.action = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Path.
        /// </summary>
        [DataMember(Name = "path")]
        public string Path
        {
            get
            {
                return this.path;
            }

            // The path is sent as given; nothing here checks that it exists or matches the path
            // type.
            set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Gets or Sets the File type.
        /// </summary>
        [DataMember(Name = "file_type", EmitDefaultValue = false)]
        public string FileType
        {
            get
            {
                return this.fileType;
            }

            // File type and the print and self-test options below default to null and are left out
            // of the JSON until they are set. An empty string is still written.
            set
            {
                this.fileType = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Print type.
        /// </summary>
        [DataMember(Name = "print_type", EmitDefaultValue = false)]
        public string PrintType
        {
            get
            {
                return this.printType;
            }

            set
            {
                this.printType = value;
            }
        }
        
        /// <summary>
        /// Gets or Sets the Print before writing.
        /// </summary>
        [DataMember(Name = "print_before_writing", EmitDefaultValue = false)]
        public string PrintBeforeWriting
        {
            get
            {
                return this.printBeforeWriting;
            }

            // These values are kept as strings, so any on/off flag is written as text exactly as
            // the caller sets it, not as a JSON boolean.
            set
            {
                this.printBeforeWriting = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Selftest after writing.
        /// </summary>
        [DataMember(Name = "selftest_after_writing", EmitDefaultValue = false)]
        public string SelftestAfterWriting
        {
            get
            {
                return this.selftestAfterWriting;
            }

            set
            {
                this.selftestAfterWriting = value;
            }
        }
    }
}
