namespace MivaDex.VelvoRia.Internal.StarConfiguration
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Star configuration configuration information.
    /// </summary>
    [DataContract]
    internal class Configuration
    {
        /// <summary>
        /// Device name.
        /// </summary>
        private string deviceName = "";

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
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        public Configuration()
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

            // Device name defaults to an empty string and is always written. Setting it to null
            // produces a JSON null rather than dropping the key.
            set
            {
                this.deviceName = value;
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

            // The three options below are null by default and are omitted from the output until
            // they are assigned.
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

            // Like the firmware entry, self-test is stored as a string and written verbatim with
            // no validation here.
            set
            {
                this.selftestAfterWriting = value;
            }
        }
    }
}
