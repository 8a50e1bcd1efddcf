/*
 * Data contracts describing one print queue's saved settings: PrinterQueueSettings groups the
 * sections and the other classes hold each section's fields. Only members marked DataMember are
 * serialized, under their field names as written. The PrinterQueueSettings constructor creates
 * every section. DataContractSerializer does not run constructors when deserializing, though, so a
 * section absent from the input stays null.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MigrationAssistant
{
    [DataContract]
    class PrinterQueueSettings
    {
        [DataMember]
        public QueueInfo queue_info;

        [DataMember]
        public SMCSInformation smcs_information;

        [DataMember]
        public Configuration configuration;

        [DataMember]
        public List<GraphicData> graphic_data_list;

        [DataMember]
        public LogoSettings logo_settings;

        [DataMember]
        public PrinterDriverSettings printer_driver_settings;

        [DataMember]
        public OPOS opos;

        /// <summary>
        /// A freshly built object can be filled field by field without null checks, and the graphic
        /// list starts empty rather than null.
        /// </summary>
        public PrinterQueueSettings()
        {
            queue_info = new QueueInfo();
            smcs_information = new SMCSInformation();
            configuration = new Configuration();
            graphic_data_list = new List<GraphicData>();
            logo_settings = new LogoSettings();
            printer_driver_settings = new PrinterDriverSettings();
            opos = new OPOS();
        }

    }

    [DataContract]
    class QueueInfo
    {
        [DataMember]
        public string name; 

        [DataMember]
        public string model; 

        [DataMember]
        public string port;

        [DataMember]
        public string interface_type;

        [DataMember]
        public string hardware_id;

        /// <summary>
        /// A plain bool, so it reads as false when the entry is absent from the input.
        /// </summary>
        [DataMember]
        public bool default_printer;
    }

    [DataContract]
    class SMCSInformation
    {
        [DataMember]
        public string device_id;

        [DataMember]
        public string device_name;

        [DataMember]
        public string device_session;

        [DataMember]
        public string emulation;

        [DataMember]
        public string enable_allreceipts;

        [DataMember]
        public string key;

        /// <summary>
        /// micro_receipt and qr_code_size are ints among otherwise string fields, so they come out
        /// as 0 when absent.
        /// </summary>
        [DataMember]
        public int micro_receipt;

        [DataMember]
        public string password;

        [DataMember]
        public string path;

        [DataMember]
        public int qr_code_size;

        [DataMember]
        public string retailer_id;

        [DataMember]
        public string retailer_name;

        [DataMember]
        public string retailer_session;

        [DataMember]
        public string user_name;

    }

    /// <summary>
    /// Settings such as print_density, print_speed and reverse_printing stay as text labels here.
    /// ConvertPrinterDriverData matches them exactly against its tables, e.g. "100%" or "true".
    /// </summary>
    [DataContract]
    class Configuration
    {
        [DataMember]
        public string zero_style;

        [DataMember]
        public string international_character_set;

        [DataMember]
        public string code_page;

        [DataMember]
        public string character_set_encoding;

        [DataMember]
        public string double_byte_character_set;

        [DataMember]
        public string line_spacing;

        [DataMember]
        public string print_density;

        [DataMember]
        public string print_speed;

        [DataMember]
        public string printable_width;

        [DataMember]
        public string etb_setting;

        /// <summary>
        /// The two compression fields are integers, unlike the other configuration fields.
        /// </summary>
        [DataMember]
        public int compressibility_h;

        [DataMember]
        public int compressibility_v;

        [DataMember]
        public string reverse_printing;

    }

    [DataContract]
    class GraphicData
    {
        /// <summary>
        /// black_data holds the image content as a string, with width and height given separately;
        /// nothing here checks that they agree.
        /// </summary>
        [DataMember]
        public string black_data;

        [DataMember]
        public int height;

        [DataMember]
        public int width;

        [DataMember]
        public string name;

    }

}
