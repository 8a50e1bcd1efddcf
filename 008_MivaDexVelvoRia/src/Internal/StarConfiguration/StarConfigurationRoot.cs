namespace MivaDex.VelvoRia.Internal.StarConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Star configuration root information
    /// </summary>
    [DataContract]
    internal class StarConfigurationRoot
    {
        /// <summary>
        /// Star configuration title.
        /// </summary>
        private string title = "";

        /// <summary>
        /// Star configuration version.
        /// </summary>
        private string version = "";

        /// <summary>
        /// Notification option
        /// </summary>
        private string notification;

        /// <summary>
        /// Print when completed type
        /// </summary>
        private string printWhenCompletedType;

        /// <summary>
        /// Print when completed
        /// </summary>
        private string printWhenCompleted;

        /// <summary>
        /// List of firmware
        /// </summary>
        private List<Firmware> firmwares;

        /// <summary>
        /// List of configurations
        /// </summary>
        private List<Configuration> configurations;

        /// <summary>
        /// Initializes a new instance of the <see cref="StarConfigurationRoot"/> class.
        /// </summary>
        public StarConfigurationRoot()
        {
        }

        /// <summary>
        /// Gets or Sets the title
        /// </summary>
        [DataMember(Name = "title")]
        public string Title
        {
            get
            {
                return this.title;
            }

            // Title and version start as empty strings, so an untouched root still writes "title":
            // "" and "version": "". Setting null writes a JSON null, because these members are not
            // marked to be skipped.
            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Gets or Sets the version
        /// </summary>
        [DataMember(Name = "version")]
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Notification
        /// </summary>
        [DataMember(Name = "notification", EmitDefaultValue = false)]
        public string Notification
        {
            get
            {
                return this.notification;
            }

            // A null notification drops the key from the output entirely, which is different from
            // sending an empty string.
            set
            {
                this.notification = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Print when completed type
        /// </summary>
        [DataMember(Name = "print_when_completed_type", EmitDefaultValue = false)]
        public string PrintWhenCompletedType
        {
            get
            {
                return this.printWhenCompletedType;
            }

            // The two print-when-completed values are set independently; nothing here checks that
            // they are both set or both cleared.
            set
            {
                this.printWhenCompletedType = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Print when completed
        /// </summary>
        [DataMember(Name = "print_when_completed", EmitDefaultValue = false)]
        public string PrintWhenCompleted
        {
            get
            {
                return this.printWhenCompleted;
            }

            set
            {
                this.printWhenCompleted = value;
            }
        }

        /// <summary>
        /// Gets or Sets list of Firmwares
        /// </summary>
        [DataMember(Name = "firmwares", EmitDefaultValue = false)]
        public List<Firmware> Firmwares
        {
            get
            {
                return this.firmwares;
            }

            // A null list omits "firmwares" from the output, but an empty list is still written as
            // an empty array.
            set
            {
                this.firmwares = value;
            }
        }

        /// <summary>
        /// Gets or Sets list of Configurations
        /// </summary>
        [DataMember(Name = "configurations", EmitDefaultValue = false)]
        public List<Configuration> Configurations
        {
            get
            {
                return this.configurations;
            }

            // As with firmwares, only a null list is omitted, and the list is written in insertion
            // order.
            set
            {
                this.configurations = value;
            }
        }

        /// <summary>
        /// Serializes this data to an indented JSON string.
        /// </summary>
        /// <returns>JSON string data</returns>
        public string ToJson()
        {
            // The serializer is built for StarConfigurationRoot, so the nested Firmware and
            // Configuration contracts are reached through the list members rather than listed as
            // known types.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(StarConfigurationRoot));
            using (MemoryStream stream = new MemoryStream())
            {
                // The writer arguments are UTF-8, no stream ownership, indent on and a tab per
                // level, so the returned text is multi-line and tab-indented.
                using (XmlDictionaryWriter json = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, true, true, "\t"))
                {
                    // Members with EmitDefaultValue false are left out of the JSON when they are
                    // null, while title and version are always written.
                    ser.WriteObject(json, this);
                    // Flush pushes buffered output into the stream before it is read; without it
                    // the returned text can come out short or empty.
                    json.Flush();

                    // ToArray copies only the bytes written, so unused buffer space never reaches
                    // the string. The result carries no byte order mark and no trailing newline.
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }
    }
}
