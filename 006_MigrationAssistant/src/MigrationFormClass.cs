/*
 * Data contracts for the JSON export that ApplyAsync reads with DataContractJsonSerializer. Each
 * [DataMember] field maps to a JSON key of the same name, so renaming a field stops old exports
 * from filling it. The logo settings hold top and bottom image lists, the driver settings hold
 * paper, cut, peripheral, drawer and buzzer values, and the OPOS block holds printer and cash
 * drawer entries, each with its own logical device names.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using MivaDex.Helpers.ProgressDisplay;
using MivaDex.Helpers.Registry;

namespace MigrationAssistant
{
    [DataContract]
    class LogoSettings
    {
        [DataMember]
        public int cycle_number_bottom;
        [DataMember]
        public int cycle_number_top;
        [DataMember]
        public string print_mode_bottom;
        [DataMember]
        public string print_mode_top;
        /// <summary>
        /// Each entry pairs an image name with an alignment string; the top and bottom areas keep
        /// separate lists.
        /// </summary>
        [DataMember]
        public List<ImageSettings> bottom_image_list;
        [DataMember]
        public List<ImageSettings> top_image_list;

        /// <summary>
        /// These lists are only set when the object is made with new; DataContractJsonSerializer
        /// does not run constructors, so an export that lacks a list key leaves it null.
        /// </summary>
        public LogoSettings()
        {
            bottom_image_list = new List<ImageSettings>();
            top_image_list = new List<ImageSettings>();
        }
    }

    [DataContract]
    class ImageSettings
    {
        [DataMember]
        public string name;
        [DataMember]
        public string alignment;
    }

    [DataContract]
    class PrinterDriverSettings
    {
        /// <summary>
        /// The key must match the exports exactly, so papar_type keeps this spelling.
        /// </summary>
        [DataMember]
        public string papar_type;
        [DataMember]
        public string page_cut_type;
        [DataMember]
        public string doc_cut_type;
        [DataMember]
        public string peripheral_unit_type;
        [DataMember]
        public string peripheral_unit1_print;
        [DataMember]
        public string peripheral_unit2_print;
        /// <summary>
        /// The drawer and buzzer values are declared as strings like the others here, so the export
        /// stores them as JSON strings.
        /// </summary>
        [DataMember]
        public string cash_drawer1_pulse_width;
        [DataMember]
        public string buzzer1_on_time;
        [DataMember]
        public string buzzer1_off_time;
        [DataMember]
        public string buzzer1_repeat_print;
        [DataMember]
        public string buzzer2_on_time;
        [DataMember]
        public string buzzer2_off_time;
        [DataMember]
        public string buzzer2_repeat_print;
    }

    [DataContract]
    class OPOS
    {
        [DataMember]
        public List<POSPrinter> pos_printer_list;
        [DataMember]
        public List<CashDrawer> cash_drawer_list;

        /// <summary>
        /// As with LogoSettings, these empty lists only exist for objects built with new, not for
        /// deserialized ones.
        /// </summary>
        public OPOS()
        {
            pos_printer_list = new List<POSPrinter> ();
            cash_drawer_list = new List<CashDrawer> ();
        }
    }

    [DataContract]
    class POSPrinter
    {
        [DataMember]
        public string name;
        [DataMember]
        public string default_value;
        [DataMember]
        public string compatible_180;
        [DataMember]
        public string description;
        [DataMember]
        public string device_class;
        [DataMember]
        public string do_checked_block;
        [DataMember]
        public string rec_line_width;
        [DataMember]
        public string service;
        /// <summary>
        /// Port name and port setting are kept as separate strings for each printer entry.
        /// </summary>
        [DataMember]
        public string star_io_port_name;
        [DataMember]
        public string star_io_port_setting;
        [DataMember]
        public string timeout;
        [DataMember]
        public string version;
        /// <summary>
        /// One plain name per logical device of this entry; the constructor's empty list is not set
        /// when deserializing.
        /// </summary>
        [DataMember]
        public List<string> logical_device_list;

        public POSPrinter()
        {
            logical_device_list = new List<string>();
        }
    }

    [DataContract]
    class CashDrawer
    {
        [DataMember]
        public string name;
        [DataMember]
        public string default_value;
        [DataMember]
        public string active;
        [DataMember]
        public string cap_status;
        [DataMember]
        public string channel1;
        [DataMember]
        public string description;
        [DataMember]
        public string off_pulse;
        [DataMember]
        public string on_pulse;
        [DataMember]
        public string service;
        [DataMember]
        public string star_io_port_name;
        [DataMember]
        public string star_io_port_setting;
        [DataMember]
        public string status;
        [DataMember]
        public string timeout;
        [DataMember]
        public string version;
        /// <summary>
        /// Same as on POSPrinter: logical device names for this drawer, left null after
        /// deserialization if the key is missing.
        /// </summary>
        [DataMember]
        public List<string> logical_device_list;

        public CashDrawer()
        {
            logical_device_list = new List<string>();
        }
    }
}
