/*
 * Gathers each printer queue's settings from per-port XML configuration files and the Windows
 * registry, and writes them as one indented JSON file per queue into a migration folder; it can
 * also mirror the configuration tree into the migration package. ExportQueueSettings drives the
 * flow: for every matching XML file it creates a fresh PrinterQueueSettings and fills it through a
 * fixed sequence of Get* helpers. GetQueueInfo has to run first, because the later driver-settings
 * lookup and the output file name both use the queue name it resolves. That name comes from the
 * XML itself or, failing that, from the folder name, matched against the ports of registered
 * printer queues. An exception that escapes any helper ends that file with a message box, and the
 * loop moves on to the next file.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MigrationAssistant
{
    /// <summary>
    /// Has no fields, so each call works only from its arguments, the registry and the file system,
    /// and one instance can run exports repeatedly.
    /// </summary>
    class ExportDataControl
    {
        /// <summary>
        /// プリンタキューの設定画面情報を出力します。
        /// </summary>
        public void ExportQueueSettings()
        {

            // The folder is created before the loop so each JSON file below can be opened
            // directly. Reruns reuse it, and FileMode.Create overwrites an earlier export of the
            // same queue name.
            String MIGRATION_FOLDER = Util.GetSystemDrive() + @"\Star\futurePRNT\Migration";
            Util.CreateDirectory(MIGRATION_FOLDER);
            //ディレクトリ以下の設定ファイルを列挙する
            var files = Directory.GetFiles(System.Environment.GetEnvironmentVariable("SystemDrive") + @"\ProgramData\MivaDex\TSP100\Configuration\", "default config.xml",
                                            System.IO.SearchOption.AllDirectories);
            // Files are found by exact name in every subfolder, one per port folder. If the
            // configuration directory itself is missing, Directory.GetFiles throws here, outside
            // the per-file handler. No matches simply produce no output.
            foreach (var file in files)
            {
                // A fresh object per file keeps one queue's values out of the next. The helpers
                // write into its nested members (queue_info, configuration, the lists) without
                // null checks, so PrinterQueueSettings must create them itself.
                PrinterQueueSettings serializeStructure = new PrinterQueueSettings();
                // XMLファイルの読み込み
                XmlDocument xmlDoc = new XmlDocument();

                // プリンタキューの設定画面情報を格納する
                try
                {
                    // An unreadable or malformed XML file is reported and skipped like the other
                    // failures below.
                    xmlDoc.Load(file);

                    // GetQueueInfo must come first: it resolves queue_info.name, which
                    // GetPrinterDriverSettings uses in its registry path and which names the JSON
                    // file. It throws when the queue's registry key is missing, so an unresolved
                    // queue produces no JSON at all.
                    GetQueueInfo(xmlDoc, serializeStructure, file);
                    GetConfiguration(xmlDoc, serializeStructure);
                    GetSMCSInformation(xmlDoc, serializeStructure);
                    // The graphic and logo readers swallow their own exceptions. A file lacking
                    // those sections still exports, keeping whatever entries were read before any
                    // failure.
                    GetGraphicData(xmlDoc, serializeStructure);
                    GetLogoSettings(xmlDoc, serializeStructure);
                    GetPrinterDriverSettings(serializeStructure);
                    // GetOPOS derives the port from the same file path that GetQueueName used and
                    // matches it against registered services.
                    GetOPOS(serializeStructure, file);

                    // JSONファイルの作成
                    string jsonFileName = serializeStructure.queue_info.name + ".json";
                    // Opened only after every helper has succeeded, so a helper failure never
                    // creates a JSON file. Two configuration files that resolve to the same queue
                    // name write the same path, and the later one replaces the earlier.
                    FileStream stream = new FileStream(MIGRATION_FOLDER + @"\" + jsonFileName, FileMode.Create);
                    // The third argument of CreateJsonWriter is ownsStream = true, so disposing
                    // the writer at the end of the using block also closes the FileStream. The
                    // remaining arguments turn on indentation with two spaces.
                    DataContractJsonSerializer serial = new DataContractJsonSerializer(serializeStructure.GetType());
                    // 書き込み　インデントを付けて出力
                    using (XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, true, true, "  "))
                    {
                        serial.WriteObject(writer, serializeStructure);
                    }
                }
                catch (Exception)
                {
                    // Catches every exception from loading, the helpers and writing, including
                    // those rethrown by GetQueueInfo. The dialog names the file and blocks until
                    // dismissed, then the loop goes on with the next file.
                    MessageBox.Show("Failed to read printer queue information." + "\n" + "The file that failed to be read:" + "\n" + file);
                    continue;
                }
            }
        }


        /// <summary>
        /// ProgramData下のXMLファイルを移行パッケージへコピーする
        /// </summary>
        public void CopyAllXmlData()
        {
            // Copies the whole configuration tree, subfolders included, into the package location
            // on the same system drive.
            string sourcePath = Util.GetSystemDrive() + @"\ProgramData\MivaDex\TSP100";
            string destinationPath = Util.GetSystemDrive() + @"\Star\futurePRNT\TSP100";
            DirectoryCopy(sourcePath, destinationPath);
        }
        /// <summary>
        /// Copies the files of the current level first, with overwrite, then recurses into each
        /// subfolder with a same-named destination subfolder, so the relative layout is kept.
        /// Destination files with no source counterpart are left as they are.
        /// </summary>
        private void DirectoryCopy(string sourcePath, string destinationPath)
        {
            DirectoryInfo sourceDirectory = Util.CreateDirectory(sourcePath);
            // The destination's attributes are then set to the source's, so flags such as hidden
            // or read-only on a source folder carry over to its copy.
            DirectoryInfo destinationDirectory = Util.CreateDirectory(destinationPath);

            //コピー先のディレクトリの属性をコピー元に合わせる
            destinationDirectory.Attributes = sourceDirectory.Attributes;

            //ファイルのコピー
            foreach (FileInfo fileInfo in sourceDirectory.GetFiles())
            {
                //同じファイルが存在していたら、常に上書きする
                fileInfo.CopyTo(destinationDirectory.FullName + @"\" + fileInfo.Name, true);
            }

            //ディレクトリのコピー（再帰を使用）
            foreach (DirectoryInfo directoryInfo in sourceDirectory.GetDirectories())
            {
                // Recursion depth follows the depth of the source tree.
                DirectoryCopy(directoryInfo.FullName, destinationDirectory.FullName + @"\" + directoryInfo.Name);
            }
        }

        /// <summary>
        /// ポート名（TSP100LAN:[IPアドレス]）からプリンタキュー名を取得します。
        /// </summary>
        /// <param name="portName">ポート名</param>
        /// <returns>プリンタキュー名</returns>
        private string GetQueueNameFromPort(string portName)
        {
            // Scans every printer queue key and returns the first queue that meets two conditions:
            // its Port value equals portName exactly (ordinal, case-sensitive), and its driver is
            // one of nine accepted driver names. Returns null when no queue matches. A missing
            // printers key makes the next call throw NullReferenceException.
            string registryPathPrinters = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
            RegistryKey regKeyPrinters = Registry.LocalMachine.OpenSubKey(registryPathPrinters);

            // キュー情報配列を取得する
            string[] queueNames = regKeyPrinters.GetSubKeyNames();
            // The names are read before the parent key is closed. Each queue key is then opened
            // separately by its full path.
            regKeyPrinters.Close();

            foreach (string queueName in queueNames)
            {
                // ポートを取得する
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPathPrinters + @"\" + queueName);
                // A missing value gives null and fails the check below. A value stored with a
                // non-string type makes the cast throw InvalidCastException.
                string port = (string)regKey.GetValue("Port");
                string printerDriver = (string)regKey.GetValue("Printer Driver");
                regKey.Close();

                // ポートが一致する場合
                if ((port != null) && (printerDriver != null) && port.Equals(portName))
                {
                    // TSP100ドライバ以外は除外する
                    if (printerDriver.Equals("Star TSP100 Cutter (TSP143)")
                        || printerDriver.Equals("Star TSP100 Tear Bar (TSP113)")
                        || printerDriver.Equals("Star TSP143GT Cutter")
                        || printerDriver.Equals("Star TSP113GT Tear Bar")
                        || printerDriver.Equals("Star TSP143LAN Cutter")
                        || printerDriver.Equals("Star TSP113LAN Tear Bar")
                        || printerDriver.Equals("Star TSP143IIIW Cutter")
                        || printerDriver.Equals("Star TSP143IIILAN Cutter")
                        || printerDriver.Equals("Star TSP143IIIBI Cutter")
                        )
                    {
                        // If several queues share the port and have an accepted driver, the first
                        // one in subkey enumeration order wins.
                        return queueName;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// キュー名を取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetQueueName(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings, string file)
        {
            // TSP100IVのプリンタキュー名を取得する
            if (xmlDoc.SelectSingleNode("configuration/UserInterface/setting") != null)
            {
                // The XML entry takes priority over the folder name. An empty setting element
                // still returns here, with an empty name, and skips the fallback.
                string queueName = xmlDoc.SelectSingleNode("configuration/UserInterface/setting").InnerText;
                if (queueName != null)
                {
                    printerQueueSettings.queue_info.name = queueName;
                    return;
                }
            }

            // Extracts the name of the folder holding the file: "C:\Data\PortA\default config.xml"
            // becomes "C:\Data\PortA" here and "PortA" on the next line.
            string folderName = file.Substring(0, file.LastIndexOf('\\'));
            folderName = folderName.Substring(folderName.LastIndexOf('\\') + 1, folderName.Length - folderName.LastIndexOf('\\') - 1);

            // LANの場合
            if (folderName.IndexOf("TSP100LAN") >= 0)
            {
                // The folder name itself is compared with each queue's Port value, so it must be
                // spelled exactly like that value.
                printerQueueSettings.queue_info.name = GetQueueNameFromPort(folderName);
            }
            // Bluetoothの場合
            else if (folderName.IndexOf("BT_COM") >= 0)
            {
                // Drops the first three characters and appends a colon: a folder named "BT_COM6"
                // gives the port "COM6:".
                string portName = folderName.Substring(3, folderName.Length - 3) + ":";
                printerQueueSettings.queue_info.name = GetQueueNameFromPort(portName);
            }
            // USBの場合
            else
            {
                // Any folder without the LAN or Bluetooth marker is handled as USB. That lookup
                // returns an empty string rather than null when nothing matches.
                printerQueueSettings.queue_info.name = GetQueueNameUSB(folderName);
            }
        }

        /// <summary>
        /// Works in four steps. It finds the USB device instance whose key name occurs in the
        /// folder name and reads that instance's ParentIdPrefix. It then looks for print-device
        /// instances whose names contain that prefix. Finally it resolves the queue from the port
        /// taken from the instance name. A missing fixed device key makes OpenSubKey return null
        /// and the enumeration below throw, which aborts the file's export.
        /// </summary>
        private string GetQueueNameUSB(string folderName)
        {
            string registryPathVid = @"SYSTEM\CurrentControlSet\Enum\USB\VID_0519&PID_0003";
            string registryPathUsbprint = @"SYSTEM\CurrentControlSet\Enum\USBPRINT";

            // Returned unchanged when no instance matches.
            string parentIdPrefix = "";
            string portName = "";
            string queueName = "";

            // VID_0519&PID_0003を取得する
            RegistryKey regKeyVid = Registry.LocalMachine.OpenSubKey(registryPathVid);
            foreach (string deviceVid in regKeyVid.GetSubKeyNames())
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPathVid + @"\" + deviceVid);
                // A substring test: the device instance name only has to appear somewhere in the
                // folder name.
                if (folderName.IndexOf(deviceVid) >= 0)
                {
                    // ParentIdPrefixを取得する
                    parentIdPrefix = (string)regKey.GetValue("ParentIdPrefix");
                    if (parentIdPrefix == null)
                    {
                        continue;
                    }

                    // ポート名を取得する
                    RegistryKey regKeyUsbprint = Registry.LocalMachine.OpenSubKey(registryPathUsbprint);
                    foreach (string printerName in regKeyUsbprint.GetSubKeyNames())
                    {
                        RegistryKey regKeyPort = Registry.LocalMachine.OpenSubKey(registryPathUsbprint + @"\" + printerName);
                        foreach (string queueNumber in regKeyPort.GetSubKeyNames())
                        {
                            if (queueNumber.IndexOf(parentIdPrefix) >= 0)
                            {
                                // The port is the part after the last '&': an instance named
                                // "7&abc&0&USB001" gives "USB001".
                                portName = queueNumber.Substring(queueNumber.LastIndexOf('&') + 1, queueNumber.Length - queueNumber.LastIndexOf('&') - 1);
                                // Every match overwrites queueName, so the last match in
                                // enumeration order decides the result, including a null from a
                                // failed lookup.
                                queueName = GetQueueNameFromPort(portName);
                            }
                        }
                        regKeyPort.Close();
                    }
                    regKeyUsbprint.Close();
                }
                regKey.Close();
            }
            regKeyVid.Close();
            return queueName;
        }

        /// <summary>
        /// Queue Infoを取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetQueueInfo(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings, string file)
        {
            // registryPath and valueName are reassigned before each lookup, so each catch can
            // report exactly which registry entry was missing.
            string registryPath;
            string valueName;

            // Queue Nameを取得する
            GetQueueName(xmlDoc, printerQueueSettings, file);

            // ポート、I/F・・・LAN then LAN, COM port then Bluetooth, USB then USB
            registryPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerQueueSettings.queue_info.name;
            // Two cases end up here. A missing queue key makes OpenSubKey return null, and a
            // missing Port value makes IdentifyInterfaceType dereference null. Either
            // NullReferenceException becomes an Exception naming the path and value, which
            // ExportQueueSettings reports.
            valueName = "Port";
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPath);
                string port = (string)regKey.GetValue(valueName);
                printerQueueSettings.queue_info.port = port;
                string interface_type = IdentifyInterfaceType(port);
                printerQueueSettings.queue_info.interface_type = interface_type;
                regKey.Close();
            }
            catch (NullReferenceException)
            {
                throw new Exception("レジストリ［" + registryPath + @"］の［" + valueName + "］がありません！");
            }

            // Model
            registryPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerQueueSettings.queue_info.name + @"\PrinterDriverData";
            // Here only a missing key throws. If the key exists but the value does not, null is
            // stored and the export continues. The same holds for HardwareID below.
            valueName = "Model";
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPath);
                string model = (string)regKey.GetValue(valueName);
                printerQueueSettings.queue_info.model = model;
                regKey.Close();
            }
            catch (NullReferenceException)
            {
                throw new Exception("レジストリ［" + registryPath + @"］の［" + valueName + "］がありません！");
            }

            // Hardware ID
            registryPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerQueueSettings.queue_info.name + @"\PnPData";
            valueName = "HardwareID";
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPath);
                string hardwareId = (string)regKey.GetValue(valueName);
                printerQueueSettings.queue_info.hardware_id = hardwareId;
                regKey.Close();
            }
            catch (NullReferenceException)
            {
                throw new Exception("レジストリ［" + registryPath + @"］の［" + valueName + "］がありません！");
            }

            // Set Default or not
            // デバイスの値'Star TSP100 Cutter (TSP143)','winspool', 'Ne00:'から'Star TSP100 Cutter (TSP143)'を切り出してプリンタキュー名と比較
            registryPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows";
            // Device holds the default printer as comma-separated text. For example, "Queue
            // A,winspool,Ne00:" is cut to "Queue A" and compared ordinally with the queue name.
            // Text without a comma makes Substring throw ArgumentOutOfRangeException, which this
            // catch does not handle but ExportQueueSettings does.
            valueName = "Device";
            try
            {
                // Read from HKEY_CURRENT_USER, so default_printer reflects the account that runs
                // the export.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(registryPath);
                string queueName = (string)regKey.GetValue(valueName);
                queueName = queueName.Substring(0, queueName.IndexOf(","));
                // デフォルトプリンタキューの場合
                if (printerQueueSettings.queue_info.name.Equals(queueName))
                {
                    printerQueueSettings.queue_info.default_printer = true;
                }
                // デフォルトプリンタキューでない場合
                else
                {
                    printerQueueSettings.queue_info.default_printer = false;
                }
                regKey.Close();
            }
            catch (NullReferenceException)
            {
                throw new Exception("レジストリ［" + registryPath + @"］の［" + valueName + "］がありません！");
            }
        }

        /// <summary>
        /// ポートからインターフェース情報を取得します。
        /// </summary>
        /// <param name="portName">ポート</param>
        /// <returns>インターフェース情報</returns>
        private string IdentifyInterfaceType(string portName)
        {
            // USBの場合、'USB010'等が入っている
            if (portName.IndexOf("USB") >= 0)
            {
                // The tests run in this order, so a port containing both "USB" and "COM" is
                // reported as USB. A port matching none yields null. A null port throws
                // NullReferenceException, which GetQueueInfo converts.
                return "USB";
            }
            // LANの場合、'TSP100LAN:[IPアドレス]'が入っている
            else if (portName.IndexOf("TSP100LAN") >= 0)
            {
                return "LAN";
            }
            // Bluetoothの場合、'COM6:'の様にCOM文字列が入っている
            else if (portName.IndexOf("COM") >= 0)
            {
                return "Bluetooth";
            }

            return null;
        }

        /// <summary>
        /// Configurationを取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetConfiguration(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings)
        {

            // Each setting element's first attribute names the setting, and its text is the value.
            // Unknown names are ignored and a repeated name keeps its last value. A missing
            // section selects no nodes and leaves the defaults. A child without attributes throws
            // and aborts the whole file.
            foreach (XmlNode node1 in xmlDoc.SelectNodes(@"configuration/StarLineModeSE/Defaults/setting"))
            {
                string parentSettingTitle = node1.Attributes[0].InnerText;
                string value = node1.InnerText;

                switch (parentSettingTitle)
                {
                    case "Zero Style":
                        printerQueueSettings.configuration.zero_style = value;
                        break;
                    case "International Character Set":
                        printerQueueSettings.configuration.international_character_set = value;
                        break;
                    case "Code Page":
                        printerQueueSettings.configuration.code_page = value;
                        break;
                    case "Character Set Encoding":
                        printerQueueSettings.configuration.character_set_encoding = value;
                        break;
                    case "Double Byte Character Set":
                        printerQueueSettings.configuration.double_byte_character_set = value;
                        break;
                    case "Line Spacing":
                        printerQueueSettings.configuration.line_spacing = value;
                        break;
                    case "Print Density":
                        printerQueueSettings.configuration.print_density = value;
                        break;
                    case "Print Speed":
                        printerQueueSettings.configuration.print_speed = value;
                        break;
                    case "Printable Width":
                        printerQueueSettings.configuration.printable_width = value;
                        break;
                    case "ETBSetting":
                        printerQueueSettings.configuration.etb_setting = value;
                        break;
                }
            }

            // Optional Function
            foreach (XmlNode node2 in xmlDoc.SelectNodes(@"configuration/CompGAF/setting"))
            {
                string parentSettingTitle = node2.Attributes[0].InnerText;
                string value = node2.InnerText;

                if (parentSettingTitle == "CompressibilityH")
                {
                    // int.Parse throws FormatException on non-numeric text, which aborts this
                    // file's export in ExportQueueSettings.
                    printerQueueSettings.configuration.compressibility_h = int.Parse(value);
                }
            }

            // StarTSPTC
            foreach (XmlNode node3 in xmlDoc.SelectNodes(@"configuration/StarTSPTC/setting"))
            {
                string parentSettingTitle = node3.Attributes[0].InnerText;
                string value = node3.InnerText;

                if (parentSettingTitle == "CompressV")
                {
                    // The vertical value comes from a different section than the horizontal one
                    // above and is parsed the same way.
                    printerQueueSettings.configuration.compressibility_v = int.Parse(value);
                }
            }

            // Optional Function
            foreach (XmlNode node3 in xmlDoc.SelectNodes(@"configuration/WallMountGAF/setting"))
            {
                string parentSettingTitle = node3.Attributes[0].InnerText;
                string value = node3.InnerText;

                if (parentSettingTitle.Equals("Enable Filter"))
                {
                    // The text of the Enable Filter setting is stored unchanged as
                    // reverse_printing.
                    printerQueueSettings.configuration.reverse_printing = value;
                }
            }

        }

        /// <summary>
        /// SMCS Informationを取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetSMCSInformation(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings)
        {

            // Uses the same name-attribute and text mapping over the SCS section. MicroReceipt and
            // QRCodeSize are parsed as integers, so non-numeric text there aborts the file. Every
            // other entry, Key and Password included, is copied verbatim into the JSON.
            foreach (XmlNode node1 in xmlDoc.SelectNodes(@"configuration/SCS/setting"))
            {
                string parentSettingTitle = node1.Attributes[0].InnerText;
                string value = node1.InnerText;

                switch (parentSettingTitle)
                {
                    case "DeviceId":
                        printerQueueSettings.smcs_information.device_id = value;
                        break;
                    case "DeviceName":
                        printerQueueSettings.smcs_information.device_name = value;
                        break;
                    case "DeviceSession":
                        printerQueueSettings.smcs_information.device_session = value;
                        break;
                    case "Emulation":
                        printerQueueSettings.smcs_information.emulation = value;
                        break;
                    case "Enable ALLReceipts":
                        printerQueueSettings.smcs_information.enable_allreceipts = value;
                        break;
                    case "Key":
                        printerQueueSettings.smcs_information.key = value;
                        break;
                    case "MicroReceipt":
                        printerQueueSettings.smcs_information.micro_receipt = int.Parse(value);
                        break;
                    case "Password":
                        printerQueueSettings.smcs_information.password = value;
                        break;
                    case "Path":
                        printerQueueSettings.smcs_information.path = value;
                        break;
                    case "QRCodeSize":
                        printerQueueSettings.smcs_information.qr_code_size = int.Parse(value);
                        break;
                    case "RetailerId":
                        printerQueueSettings.smcs_information.retailer_id = value;
                        break;
                    case "RetailerName":
                        printerQueueSettings.smcs_information.retailer_name = value;
                        break;
                    case "RetailerSession":
                        printerQueueSettings.smcs_information.retailer_session = value;
                        break;
                    case "UserName":
                        printerQueueSettings.smcs_information.user_name = value;
                        break;
                }
            }
        }

        /// <summary>
        /// 保存しているグラフィック情報を取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetGraphicData(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings)
        {

            try
            {
                // If the Images section is absent, SelectSingleNode returns null and the loop
                // throws. The empty catch below swallows that and any parse failure, keeping
                // graphics already added and dropping the rest.
                foreach (XmlNode node1 in xmlDoc.SelectSingleNode(@"configuration/Images").ChildNodes)
                {
                    XmlNodeList childNodes = node1.ChildNodes;

                    // One object per image element, filled from its child settings.
                    GraphicData graphicData = new GraphicData();

                    foreach (XmlNode node2 in childNodes)
                    {
                        string settingTitle = node2.Attributes[0].InnerText;
                        string value = node2.InnerText;

                        switch (settingTitle)
                        {
                            case "Black Data":
                                graphicData.black_data = value;
                                break;
                            case "Height":
                                graphicData.height = int.Parse(value);
                                break;
                            case "Width":
                                graphicData.width = int.Parse(value);
                                break;
                            case "Name":
                                graphicData.name = value;
                                break;
                        }
                    }

                    // Images without Black Data are left out; Logo.RestoreLogo decodes that field
                    // for every listed graphic.
                    if (graphicData.black_data != null)
                    {
                        printerQueueSettings.graphic_data_list.Add(graphicData);
                    }
                }
            }
            catch
            {
                // グラフィック情報が無い場合は何もしない
            }


        }

        /// <summary>
        /// ロゴ情報を取得します。
        /// </summary>
        /// <param name="xmlDoc">XMLファイル</param>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetLogoSettings(XmlDocument xmlDoc, PrinterQueueSettings printerQueueSettings)
        {

            try
            {
                // A missing AddImageGAF section throws here, and the catch leaves logo_settings as
                // it was.
                XmlNodeList childNodes = xmlDoc.SelectSingleNode(@"configuration/AddImageGAF").ChildNodes;
                // nameRegex also matches alignment titles such as "Image 3 Alignment", which is
                // why the switch tests for "Alignment" before trying it.
                var nameRegex = new System.Text.RegularExpressions.Regex(@"Image (\d+)");
                var alignmentRegex = new System.Text.RegularExpressions.Regex(@"Image (\d+) Alignment");

                // StartDoc、EndDoc
                foreach (XmlNode node1 in childNodes)
                {
                    // Only Bottom and Top children are read. The two branches are identical except
                    // for the fields and the list they fill.
                    if (node1.Name.Equals("Bottom"))
                    {
                        // 順序が番号順になっていないため下記処理を行う
                        XmlNodeList childNodes2 = node1.ChildNodes;
                        // Slots are sized by the total child count, not by the number of images,
                        // and image numbers are used 1-based. For example, children Cycle Number,
                        // Print Mode, Image 1, Image 1 Alignment and Image 2 give five slots, and
                        // "Image 2" lands in name[1]. Number 0, or any number above the child
                        // count, throws IndexOutOfRangeException, ending logo parsing through the
                        // catch.
                        string[] name = new string[childNodes2.Count];
                        string[] alignment = new string[childNodes2.Count];
                        foreach (XmlNode node2 in childNodes2)
                        {
                            string settingTitle = node2.Attributes[0].InnerText;
                            string value = node2.InnerText;

                            switch (settingTitle)
                            {
                                case "Cycle Number":
                                    printerQueueSettings.logo_settings.cycle_number_bottom = int.Parse(value);
                                    break;
                                case "Print Mode":
                                    printerQueueSettings.logo_settings.print_mode_bottom = value;
                                    break;
                                default:
                                    if (settingTitle.IndexOf("Alignment") >= 0)
                                    {
                                        var match = alignmentRegex.Match(settingTitle);
                                        if (match.Success)
                                        {
                                            var matchStr = match.Groups[1].ToString();
                                            // For "Image 2 Alignment" the group is "2", so the
                                            // value goes to alignment[1], pairing with name[1].
                                            alignment[int.Parse(matchStr) - 1] = value;
                                        }
                                    }
                                    else
                                    {
                                        var match = nameRegex.Match(settingTitle);
                                        if (match.Success)
                                        {
                                            var matchStr = match.Groups[1].ToString();
                                            name[int.Parse(matchStr) - 1] = value;
                                        }
                                    }
                                    break;
                            }
                        }

                        // Walking the slots in index order puts the images in numeric order
                        // whatever their XML order. Empty slots are skipped, and an image without
                        // an alignment entry gets a null alignment.
                        for (int i = 0; i < name.Length; i++)
                        {
                            if (name[i] != null)
                            { 
                                ImageSettings imageSettings = new ImageSettings();
                                imageSettings.name = name[i];
                                imageSettings.alignment = alignment[i];
                                printerQueueSettings.logo_settings.bottom_image_list.Add(imageSettings);
                            }
                        }
                    }
                    else if (node1.Name.Equals("Top"))
                    {
                        // 順序が番号順になっていないため下記処理を行う
                        XmlNodeList childNodes2 = node1.ChildNodes;
                        // Same steps as the Bottom branch, writing cycle_number_top,
                        // print_mode_top and top_image_list.
                        string[] name = new string[childNodes2.Count];
                        string[] alignment = new string[childNodes2.Count];
                        foreach (XmlNode node2 in childNodes2)
                        {
                            string settingTitle = node2.Attributes[0].InnerText;
                            string value = node2.InnerText;

                            switch (settingTitle)
                            {
                                case "Cycle Number":
                                    printerQueueSettings.logo_settings.cycle_number_top = int.Parse(value);
                                    break;
                                case "Print Mode":
                                    printerQueueSettings.logo_settings.print_mode_top = value;
                                    break;
                                default:
                                    if (settingTitle.IndexOf("Alignment") >= 0)
                                    {
                                        var match = alignmentRegex.Match(settingTitle);
                                        if (match.Success)
                                        {
                                            var matchStr = match.Groups[1].ToString();
                                            alignment[int.Parse(matchStr) - 1] = value;
                                        }
                                    }
                                    else
                                    {
                                        var match = nameRegex.Match(settingTitle);
                                        if (match.Success)
                                        {
                                            var matchStr = match.Groups[1].ToString();
                                            name[int.Parse(matchStr) - 1] = value;
                                        }
                                    }
                                    break;
                            }
                        }

                        for (int i = 0; i < name.Length; i++)
                        {
                            if (name[i] != null)
                            {
                                ImageSettings imageSettings = new ImageSettings();
                                imageSettings.name = name[i];
                                imageSettings.alignment = alignment[i];
                                printerQueueSettings.logo_settings.top_image_list.Add(imageSettings);
                            }
                        }
                    }
                } 
            }
            catch
            {
                // ロゴ情報が無い場合は何もしない
            }
        }

        /// <summary>
        /// プリンタドライバの設定情報を格納します。
        /// </summary>
        /// <param name="printerQueueSettings">プリンタキュー情報</param>
        private void GetPrinterDriverSettings(PrinterQueueSettings printerQueueSettings)
        {
            // FeatureKeywordを取得する
            byte[] featureKeyword;
            // Stays empty if the registry key is missing, in which case no driver settings are
            // exported.
            List<byte[]> byteDataList1 = new List<byte[]>();
            // FeatureKeyword is binary text: records end with LF, and each record holds a name and
            // a value, each ended by NUL. The two passes below split on these in turn.
            byte delimiter1 = (byte)10; // 改行（LF）
            string registryPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerQueueSettings.queue_info.name + @"\PrinterDriverData";
            string valueName = "FeatureKeyword";

            try
            {
                // A missing key throws NullReferenceException, which is only logged to the
                // console. A key without this value passes null to the splitter, where
                // Array.IndexOf throws ArgumentNullException. That is not caught here, so the
                // file's export is aborted.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(registryPath);
                featureKeyword = (byte[])regKey.GetValue(valueName);
                byteDataList1 = GetByteDataListFromByteArray(featureKeyword, delimiter1);

                regKey.Close();
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("レジストリ［" + registryPath + @"］の［" + valueName + "］がありません！");
            }

            // FeatureSettingを取得する
            List<byte[]> byteDataList2 = new List<byte[]>();
            byte delimiter2 = (byte)0; // ヌル文字
            foreach (byte[] byteData in byteDataList1)
            {
                // The record must yield at least two NUL-ended parts: "A\0B\0" gives ["A","B"],
                // but "A\0B" gives only ["A"], and indexing [1] throws, aborting the file. Bytes
                // are decoded as ASCII, names are matched case-sensitively, and unknown names are
                // ignored.
                byteDataList2 = GetByteDataListFromByteArray(byteData, delimiter2);
                string settingName = Encoding.ASCII.GetString(byteDataList2[0]);
                string settingValue = Encoding.ASCII.GetString(byteDataList2[1]);

                switch (settingName)
                {
                    case "PaperType":
                        printerQueueSettings.printer_driver_settings.papar_type = settingValue;
                        break;
                    case "PageCutType":
                        printerQueueSettings.printer_driver_settings.page_cut_type = settingValue;
                        break;
                    case "DocCutType":
                        printerQueueSettings.printer_driver_settings.doc_cut_type = settingValue;
                        break;
                    case "PeripheralUnitType":
                        printerQueueSettings.printer_driver_settings.peripheral_unit_type = settingValue;
                        break;
                    case "PeripheralUnit1Print":
                        printerQueueSettings.printer_driver_settings.peripheral_unit1_print = settingValue;
                        break;
                    case "PeripheralUnit2Print":
                        printerQueueSettings.printer_driver_settings.peripheral_unit2_print = settingValue;
                        break;
                    case "CashDrawer1PulseWidth":
                        printerQueueSettings.printer_driver_settings.cash_drawer1_pulse_width = settingValue;
                        break;
                    case "Buzzer1OnTime":
                        printerQueueSettings.printer_driver_settings.buzzer1_on_time = settingValue;
                        break;
                    case "Buzzer1OffTime":
                        printerQueueSettings.printer_driver_settings.buzzer1_off_time = settingValue;
                        break;
                    case "Buzzer1RepeatPrint":
                        printerQueueSettings.printer_driver_settings.buzzer1_repeat_print = settingValue;
                        break;
                    case "Buzzer2OnTime":
                        printerQueueSettings.printer_driver_settings.buzzer2_on_time = settingValue;
                        break;
                    case "Buzzer2OffTime":
                        printerQueueSettings.printer_driver_settings.buzzer2_off_time = settingValue;
                        break;
                    case "Buzzer2RepeatPrint":
                        printerQueueSettings.printer_driver_settings.buzzer2_repeat_print = settingValue;
                        break;
                }
            }
        }

        /// <summary>
        /// byte配列から指定したbyteごとの配列に分割します。
        /// </summary>
        /// <param name="byteArray">byte配列</param>
        /// <param name="delimiter">区切り文字</param>
        /// <returns>分割後byte配列リスト</returns>
        private List<byte[]> GetByteDataListFromByteArray(byte[] byteArray, byte delimiter)
        {
            // Returns only segments that end with the delimiter: {1,2,0,3,0,4} split on 0 gives
            // {1,2} and {3}, and the trailing 4 is dropped. Adjacent delimiters produce empty
            // arrays, and an input without the delimiter gives an empty list. A null array throws
            // ArgumentNullException from Array.IndexOf.
            List<byte[]> byteDataList = new List<byte[]>();
            int currentIndex = 0;
            int index = 0;

            while (true)
            {
                index = Array.IndexOf(byteArray, delimiter, currentIndex);
                if (index == -1)
                {
                    break;
                }

                // Copies the half-open range from currentIndex up to the delimiter; the search
                // then resumes just past it.
                byteDataList.Add(byteArray.Skip(currentIndex).Take(index - currentIndex).ToArray());
                currentIndex = index + 1;
            }

            return byteDataList;
        }

        private void GetOPOS(PrinterQueueSettings printerQueueSettings, string file)
        {
            // ディレクトリ名からポート名を取得する
            string folderName = file.Substring(0, file.LastIndexOf('\\'));
            // Same folder-name extraction as in GetQueueName: the last directory of the file's
            // path.
            folderName = folderName.Substring(folderName.LastIndexOf('\\') + 1, folderName.Length - folderName.LastIndexOf('\\') - 1);
            // ディレクトリ名の最初にSN　がある場合、　を削除する
            if (folderName.IndexOf("SN ") >= 0)
            {
                // Removes the first three characters whenever "SN " appears in the name; for
                // example, "SN COM6" becomes "COM6".
                folderName = folderName.Substring(3, folderName.Length - 3);
            }
            
            // The resulting name is matched exactly against the port-name value of each registered
            // printer and cash drawer service.
            printerQueueSettings.opos.pos_printer_list = GetPOSPrinterList(folderName);
            printerQueueSettings.opos.cash_drawer_list = GetCashDrawerList(folderName);
        }

        private List<POSPrinter> GetPOSPrinterList(string folderName)
        {
            string registryPath = "";
            // On 64-bit Windows the path goes through WOW6432Node, the 32-bit view of SOFTWARE.
            if (Environment.Is64BitOperatingSystem)
            {
                registryPath = @"SOFTWARE\WOW6432Node\OLEforRetail\ServiceOPOS\POSPrinter";
            }
            else
            {
                registryPath = @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter";
            }

            List<POSPrinter> posPrinterList = new List<POSPrinter>();
            // Any NullReferenceException, whether from a missing base key or a missing device
            // subkey, is logged, and the list gathered so far is returned. A missing service
            // registration therefore yields an empty list rather than an error.
            try
            {
                // I/F名前の配列を取得
                RegistryKey regKeyIFName = Registry.LocalMachine.OpenSubKey(registryPath);
                foreach (string interfaceName in regKeyIFName.GetSubKeyNames())
                {
                    // ポートを取得
                    RegistryKey regKeyPort = Registry.LocalMachine.OpenSubKey(registryPath + @"\" + interfaceName);
                    // The match is exact and case-sensitive. A device without the port value has a
                    // null port and never matches.
                    string port = (string)regKeyPort.GetValue("StarIOPort.Name");
                    
                    // ディレクトリ名とポート名が一致する場合
                    if (folderName.Equals(port))
                    {
                        POSPrinter posPrinter = new POSPrinter();
                        posPrinter.name = interfaceName;
                        posPrinter.compatible_180 = (string)regKeyPort.GetValue("Compatible180");
                        // An empty value name reads the key's default value.
                        posPrinter.default_value = (string)regKeyPort.GetValue("");
                        posPrinter.description = (string)regKeyPort.GetValue("Description");
                        posPrinter.device_class = (string)regKeyPort.GetValue("DeviceClass");
                        posPrinter.do_checked_block = (string)regKeyPort.GetValue("DoCheckedBlock");
                        posPrinter.rec_line_width = (string)regKeyPort.GetValue("RecLineWidth");
                        posPrinter.service = (string)regKeyPort.GetValue("Service");
                        posPrinter.star_io_port_name = port;
                        posPrinter.star_io_port_setting = (string)regKeyPort.GetValue("StarIOPort.Setting");
                        posPrinter.timeout = (string)regKeyPort.GetValue("Timeout");
                        posPrinter.version = (string)regKeyPort.GetValue("Version");

                        // 論理デバイス名を取得する
                        foreach (string logicalDeviceName in regKeyIFName.GetValueNames())
                        {
                            // Logical device names are value names on the base key whose data
                            // equals this device's subkey name, so several names can point to one
                            // device. A non-string value makes the cast throw, which is not caught
                            // here.
                            string valueOfLogicalDeviceName = (string)regKeyIFName.GetValue(logicalDeviceName);
                            if (interfaceName.Equals(valueOfLogicalDeviceName))
                            {
                                posPrinter.logical_device_list.Add(logicalDeviceName);
                            }
                        }

                        posPrinterList.Add(posPrinter);
                    }
                    regKeyPort.Close();
                }
                regKeyIFName.Close();
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("レジストリ［" + registryPath + @"］の［］がありません！");
            }

            return posPrinterList;
        }

        private List<CashDrawer> GetCashDrawerList(string folderName)
        {
            string registryPath = "";
            if (Environment.Is64BitOperatingSystem)
            {
                // Same layout and 32-bit view selection as for POS printers, under the cash drawer
                // key.
                registryPath = @"SOFTWARE\WOW6432Node\OLEforRetail\ServiceOPOS\CashDrawer";
            }
            else
            {
                registryPath = @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer";
            }

            List<CashDrawer> cashDrawerList = new List<CashDrawer>();
            try
            {
                // I/F名前の配列を取得
                RegistryKey regKeyIFName = Registry.LocalMachine.OpenSubKey(registryPath);
                foreach (string interfaceName in regKeyIFName.GetSubKeyNames())
                {
                    // ポートを取得
                    RegistryKey regKeyPort = Registry.LocalMachine.OpenSubKey(registryPath + @"\" + interfaceName);
                    // Matching, field copying and error handling mirror GetPOSPrinterList; only
                    // the set of values read differs.
                    string port = (string)regKeyPort.GetValue("StarIOPort.Name");

                    // ディレクトリ名とポート名が一致する場合
                    if (folderName.Equals(port))
                    {
                        CashDrawer cashDrawer = new CashDrawer();
                        cashDrawer.name = interfaceName;
                        cashDrawer.active = (string)regKeyPort.GetValue("Active");
                        cashDrawer.cap_status = (string)regKeyPort.GetValue("CapStatus");
                        cashDrawer.channel1 = (string)regKeyPort.GetValue("Channel1");
                        cashDrawer.default_value = (string)regKeyPort.GetValue("");
                        cashDrawer.description = (string)regKeyPort.GetValue("Description");
                        cashDrawer.off_pulse = (string)regKeyPort.GetValue("OffPulse");
                        cashDrawer.on_pulse = (string)regKeyPort.GetValue("OnPulse");
                        cashDrawer.service = (string)regKeyPort.GetValue("Service");
                        cashDrawer.star_io_port_name = port;
                        cashDrawer.star_io_port_setting = (string)regKeyPort.GetValue("StarIOPort.Setting");
                        cashDrawer.status = (string)regKeyPort.GetValue("Status");
                        cashDrawer.timeout = (string)regKeyPort.GetValue("Timeout");
                        cashDrawer.version = (string)regKeyPort.GetValue("Version");

                        // 論理デバイス名を取得する
                        foreach (string logicalDeviceName in regKeyIFName.GetValueNames())
                        {
                            // Same reverse lookup of logical device names as for printers.
                            string valueOfLogicalDeviceName = (string)regKeyIFName.GetValue(logicalDeviceName);
                            if (interfaceName.Equals(valueOfLogicalDeviceName))
                            {
                                cashDrawer.logical_device_list.Add(logicalDeviceName);
                            }
                        }
                        cashDrawerList.Add(cashDrawer);
                    }
                    regKeyPort.Close();
                }
                regKeyIFName.Close();
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("レジストリ［" + registryPath + @"］の［］がありません！");
            }

            return cashDrawerList;
        }
    }
}
