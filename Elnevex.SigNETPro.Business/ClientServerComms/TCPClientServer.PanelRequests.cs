/*
 * Serves a panel-facing Ethernet server with data the server holds about panels. Most methods look
 * up a panel entity by installation ID through the EntityManager singleton, then answer a
 * time-sync query, write out a stored configuration, check a serial number, record that
 * configuration is in sync, or merge or verify configuration files. Public getters hand several of
 * these methods out as EthernetServer delegate types, so the comms layer can call back into this
 * class. Configuration work goes through temporary .cfg and .xml files in a Configurations folder
 * beside the executing assembly, which the controller decompresses and recompresses. Most methods
 * catch every exception and report failure through a false or numeric return instead.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.Encrypt;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Comms = Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    public partial class TCPClientServer
    {
        /// <summary>
        /// Marks the panel as in sync with its configuration, saves it, and on a successful save
        /// sends the panel's XML to all clients twice: first as an Entities command, then as a
        /// Panel command, each from sender "server". Returns false when the installation ID maps to
        /// UID 0, the entity is missing, the save fails, or anything throws. The flag is set on the
        /// object before the save is attempted.
        /// </summary>
        public bool PanelInitiatedConfigurationStatusUpdate(int installationID)
        {
            try
            {
                int entityUid = 0;
                Panel panel = null;
                entityUid = EntityManager.Instance.GetPanelEntityUidByInstallationID(installationID);

                // A UID of 0 from the lookup is the "no panel for this installation" case.
                if (entityUid != 0)
                {
                    XmlParser xmlParser = new XmlParser();
                    panel = (Panel)EntityManager.Instance.GetEntity(entityUid);
                    if (panel == null)
                    {
                        return false;
                    }
                    panel.InSyncWithPanel = true;
                    if (EntityManager.Instance.UpdateEntity(panel) == true)
                    {
                        String xmlChange = xmlParser.GetXmlFromEntity(panel);
                        Command controllerCommand = new Command(CommandType.Entities, IPAddress.Parse("127.0.0.1"), xmlChange, IPAddress.Parse("127.0.0.1"), 0, 0);
                        controllerCommand.SenderName = "server";
                        BroadCastAllCommand(controllerCommand, false);

                        // The XML is rebuilt from the same panel object for the second command
                        // type.
                        xmlChange = xmlParser.GetXmlFromEntity(panel);
                        controllerCommand = new Command(CommandType.Panel, IPAddress.Parse("127.0.0.1"), xmlChange, IPAddress.Parse("127.0.0.1"), 0, 0);
                        controllerCommand.SenderName = "server";
                        BroadCastAllCommand(controllerCommand, false);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Time sync is on only when the panel's own TimeSync flag is set and the class-wide
        /// _timeSyncState string is exactly "1". For example, TimeSync true with _timeSyncState "0"
        /// gives false. A UID of 0, a missing panel, or any exception also gives false. A null
        /// _timeSyncState throws inside the try, so it ends as false too.
        /// </summary>
        public bool GetTimeSyncByInstallationID(int installationID)
        {
            try
            {
                int entityUid = 0;
                Panel panel = null;
                entityUid = EntityManager.Instance.GetPanelEntityUidByInstallationID(installationID);

                if (entityUid != 0)
                {
                    panel = (Panel)EntityManager.Instance.GetEntity(entityUid);
                    if (panel == null)
                    {
                        return false;
                    }

                    return panel.TimeSync && _timeSyncState.Equals("1");
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Hands the time-sync lookup to the server as the delegate type it calls per installation.
        /// </summary>
        public Comms.EthernetServer.GetTimeSyncDelegate GetTimeSyncDelegate()
        {
            return GetTimeSyncByInstallationID;
        }

        /// <summary>
        /// Writes the server's stored configuration for the panel to configFilename. The bytes come
        /// from GetInstallation using the panel's CurrentConfigurationID. Any existing file at that
        /// path is deleted first, so a false return after that step leaves no earlier file there.
        /// Returns true only when the bytes were found and written.
        /// </summary>
        public bool GetConfiguration(int installationID, String configFilename)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(configFilename);
                int entityUid = 0;
                Panel panel = null;
                FileStream fileStream;
                byte[] configBytes = null;

                fileInfo.Delete();
                Console.WriteLine("GETCONFIG THREAD ID: " + threadId);

                entityUid = EntityManager.Instance.GetPanelEntityUidByInstallationID(installationID);
                // The UID is passed on without a zero check; only a null entity is tested below.
                panel = (Panel)EntityManager.Instance.GetEntity(entityUid);
                if (panel != null)
                {
                    configBytes = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);
                    if (configBytes != null)
                    {
                        // FileMode.Create overwrites the path, and the whole configuration is
                        // written in one call.
                        fileStream = new FileStream(configFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        fileStream.Write(configBytes, 0, configBytes.Length);
                        fileStream.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hands out PanelInitiatedConfigurationDownload as the callback the server uses to save a
        /// new configuration.
        /// </summary>
        public Comms.EthernetServer.SaveNewConfigurationDelegate GetPanelInitiatedConfigurationDownloadDelegate()
        {
            return PanelInitiatedConfigurationDownload;
        }

        /// <summary>
        /// A panel's upload request is answered by GetConfiguration, which writes the stored
        /// configuration to the file the server names.
        /// </summary>
        public Comms.EthernetServer.GetConfigurationDelegate GetPanelInitiatedConfigurationUploadDelegate()
        {
            return GetConfiguration;
        }

        /// <summary>
        /// Lets the server report a finished configuration transfer, which marks the panel in sync
        /// and broadcasts it.
        /// </summary>
        public Comms.EthernetServer.SaveConfigurationStatusDelegate SetPanelInitiatedConfigurationStatusDelegate()
        {
            return PanelInitiatedConfigurationStatusUpdate;
        }

        /// <summary>
        /// Used by the server to validate a connecting panel's serial number and to obtain its
        /// decrypted password.
        /// </summary>
        public Comms.EthernetServer.CheckSerialNumberByInstallationID SetCheckSerialNumberByInstallationIDDelegate()
        {
            return CheckSerialNumberByInstallationID;
        }

        /// <summary>
        /// Lets the server merge a configuration received from a panel with the stored one before
        /// sending it back.
        /// </summary>
        public Comms.EthernetServer.MergeConfigFiles GetMergeConfigFilesDelegate()
        {
            return MergeConfigFiles;
        }

        /// <summary>
        /// DateTime.MinValue is treated as "no value" and shown as "Unknown"; any other value uses
        /// the current culture's default format.
        /// </summary>
        private string FormatDateTimeValue(DateTime val)
        {
            try
            {
                if (val == DateTime.MinValue)
                    return "Unknown";
                else
                    return val.ToString();
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.FormatDateTimeValue: exception : " + ex.ToString());
                return "Unknown";
            }
        }

        /// <summary>
        /// Asks the panel for its serial number with "info_sn", reads the reply as hexadecimal, and
        /// compares the decimal string of that number with the stored serial. Returns 0 on a match,
        /// or when no serial is stored yet, in which case the panel's serial is adopted. Returns 2
        /// on a mismatch, an unparseable reply, or an exception. Returns 8 when the reply is not
        /// hex but contains "2021".
        /// </summary>
        int CheckSerialNumber(EthernetClient client, Panel panel)
        {
            try
            {
                String serialNumber = client.SocketSendReceive("info_sn");
                String serialNumberBCD;
                int serialNumberInt = 0;
                try
                {
                    // Up to eight hex digits fit the signed int range: "1A" gives 26, and
                    // "FFFFFFFF" gives -1. Longer replies overflow into the catch below.
                    serialNumberInt = int.Parse(serialNumber, System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    // A null reply fails to parse here and then throws on Contains. That exception
                    // escapes to the outer catch, which returns 2.
                    if (serialNumber.Contains("2021"))
                        return 8;
                    else
                        return 2;
                }
                // The serial is stored and compared in decimal form, so a reply of "1A" is
                // compared as "26".
                serialNumberBCD = serialNumberInt.ToString();

                if (panel.SerialNumber != null && panel.SerialNumber.Length > 0)
                {
                    if (serialNumberBCD.Equals(panel.SerialNumber))
                        return 0;
                    else
                        return 2;
                }
                else
                {
                    // First contact: the serial the panel reports is recorded. A failed save is
                    // only logged, and the check still passes with 0.
                    panel.SerialNumber = serialNumberBCD;
                    if (EntityManager.Instance.UpdateEntity(panel) == false)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumber: failed to save serial number to panel : " + panel.EntityUid);
                    }
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumber: exception : " + ex.ToString());
                return 2;
            }
        }

        /// <summary>
        /// Sends "info_deviceid" and parses the reply as a decimal integer. Returns true only when
        /// it equals the panel's InstallationID. A null reply leaves -1, and the -1 guard means a
        /// panel whose ID is -1 never matches. A non-numeric reply throws, is logged, and gives
        /// false.
        /// </summary>
        Boolean CheckDeviceID(EthernetClient client, Panel panel)
        {
            try
            {
                //send device id check command
                String reply = client.SocketSendReceive("info_deviceid");

                Int32 deviceId = -1;
                if (reply != null)
                {
                    deviceId = Int32.Parse(reply);
                }

                if (panel.InstallationID == deviceId && panel.InstallationID != -1)
                    return true;
                else
                    return false;
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckDeviceID: exception : " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Accepts only a reply that contains "MP1.1" or "MP1.0". A null reply throws on Contains
        /// and ends as false through the catch.
        /// </summary>
        Boolean CheckFirmwareVersion(EthernetClient client, Panel panel)
        {
            try
            {
                //send firmware version check command
                String reply = client.SocketSendReceive("info_firmware_version");

                if (reply.Contains("MP1.1") || reply.Contains("MP1.0"))
                    return true;
                else
                    return false;
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckDeviceID: exception : " + ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Unlike CheckSerialNumber, the serial here is supplied by the caller rather than queried
        /// from the panel. Returns 1 when no panel is found for the numeric installation ID, 2 on a
        /// mismatch, 0 on a match or on first adoption, and 3 on any exception. A non-numeric
        /// installationID is one case that gives 3. The decrypted panel password is appended to the
        /// caller's StringBuilder whenever a panel is found, including on a mismatch.
        /// </summary>
        public int CheckSerialNumberByInstallationID(String installationID, String serialNumber, StringBuilder password)
        {
            try
            {
                int entityUid = 0;
                Panel panel = null;
                Encryption encyption = new Encryption();

                entityUid = EntityManager.Instance.GetPanelUidByInstallationUid((int.Parse(installationID)));

                if (entityUid != 0)
                {
                    panel = (Panel)EntityManager.Instance.GetEntity(entityUid);
                    if (panel == null)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumberByInstallationID: failed to find panel during panel initiated upload for installation ID : " + installationID);
                        return 1;
                    }
                }
                else
                {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumberByInstallationID: failed to find panel during panel initiated upload for installation ID : " + installationID);
                    return 1;
                }

                // The password is appended before the comparison, so a caller also receives it
                // when 2 is returned.
                if (panel.SerialNumber != null && panel.SerialNumber.Length > 0)
                {
                    password.Append(encyption.decryptStr(panel.Password));
                    // The comparison is exact and case-sensitive, and the supplied string is used
                    // as given, with no hex-to-decimal step. A null serialNumber throws here and
                    // gives 3.
                    if (serialNumber.Equals(panel.SerialNumber))
                        return 0;
                    else
                        return 2;
                }
                else
                {
                    // No stored serial yet, so the supplied one is adopted. A failed save is only
                    // logged.
                    panel.SerialNumber = serialNumber;
                    if (EntityManager.Instance.UpdateEntity(panel) == false)
                    {
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumberByInstallationID: failed to save serial number to panel : " + panel.EntityUid);
                    }

                    password.Append(encyption.decryptStr(panel.Password));
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckSerialNumberByInstallationID: exception : " + ex.ToString());
                return 3;
            }
        }

        /// <summary>
        /// Parses fixed-width panel time text: characters 0–1 are the hour, 2–3 the minute, 4–5 the
        /// second, 6–7 the day, 8–9 the month, and 10–13 the year. The input needs at least 14
        /// characters. Short, non-numeric or out-of-range input is logged and returns
        /// DateTime.MaxValue.
        /// </summary>
        static DateTime ConvertPanelTimetoDateTime(String panelTime)
        {

            try
            {
                DateTime convertedTime;

                ushort hour = ushort.Parse(panelTime.Substring(0, 2));
                ushort min = ushort.Parse(panelTime.Substring(2, 2));
                ushort sec = ushort.Parse(panelTime.Substring(4, 2));
                ushort day = ushort.Parse(panelTime.Substring(6, 2));
                ushort month = ushort.Parse(panelTime.Substring(8, 2));
                uint year = uint.Parse(panelTime.Substring(10, 4));

                convertedTime = new DateTime((int)year, (int)month, (int)day, (int)hour, (int)min, (int)sec);

                return convertedTime;
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.ConvertPanelTimetoDateTime: exception : " + ex.ToString());
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Subtracts the ticks of midnight on 1/1/2000 and divides by 10,000,000 ticks per second,
        /// discarding any fraction. For example, one hour after that start gives 36,000,000,000
        /// ticks, which is 3600 seconds. A time before 2000 gives a negative quotient, which the
        /// cast to UInt64 turns into a very large value in an unchecked context. Returns 0 only if
        /// an exception is raised.
        /// </summary>
        UInt64 ConvertDateTimeToSecsSince2000(DateTime dotNetTime) //We will ignore leapseconds and stuff
        {
            try
            {
                DateTime startDate = DateTime.Parse("1/1/2000");
                UInt64 secs2000 = (UInt64)((dotNetTime.Ticks - startDate.Ticks) / 10000000);

                return secs2000;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Combines a configuration received from a panel with the configuration the server has
        /// stored. Both are decompressed to XML. Bit 0 of keep copies the panel's Ethernet settings
        /// (IP, netmask, gateway, DNS, DHCP) into the stored one, and bit 1 copies the
        /// parameter-server address and port. The result is recompressed over outputConfigFile. For
        /// example, keep = 3 copies both groups, and keep = 0 sends the stored configuration with
        /// no changes except recompression. Returns the compression result, or false on any
        /// failure.
        /// </summary>
        public bool MergeConfigFiles(int installationID, string outputConfigFile, string threadId, ushort keep)
        {
            byte[] currentConfig = null;
            Panel panel = null;
            int entityUid = 0;
            FileStream tempOut = null;
            string configOldCfgPath = null;
            string configOldXmlPath = null;
            string configNewCfgPath = null;
            string configNewXmlPath = null;
            string ether_ip = null;
            string ether_netmask = null;
            string ether_gateway = null;
            string ether_dns = null;
            string ether_dhcp = null;
            string param_serveraddress = null;
            string param_serverport = null;
            string fileSuffix = null;
            bool mergeBool = false;
            Comms.externCGlobalFun.typePanel panelType;

            try
            {
                // The tick-count suffix keeps this call's temporary file names apart from other
                // calls for the same installation.
                fileSuffix = DateTime.Now.Ticks.ToString();

                // The folder is resolved from the executing assembly's first module, and the
                // Configurations subfolder must already exist for the writes below.
                configOldCfgPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\Panel" + installationID + fileSuffix + ".cfg";
                configOldXmlPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\Panel" + installationID + fileSuffix + ".xml";

                entityUid = EntityManager.Instance.GetPanelEntityUidByInstallationID(installationID);
                panel = (Panel)EntityManager.Instance.GetEntity(entityUid);
                // Only PANEL_4000 selects the 4000 format; every other PanelType value is handled
                // as the Safe format. A null panel throws here and the method returns false.
                if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                {
                    panelType = Comms.externCGlobalFun.typePanel.typePanel_4000;
                }
                else
                {
                    panelType = Comms.externCGlobalFun.typePanel.typePanel_Safe;
                }

                //decompress config "from panel"
                if (!_sigNETController.DecompressConfigurationFile(outputConfigFile, configOldXmlPath, panelType))
                {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CommandReceived - ViewChanges failed to decompress SPC Safe config file for panel Installation Id: " + installationID);
                    return false;
                }


                // A null result makes the Write below throw, so the method returns false. The
                // cleanup at the end runs only when the try block completes; the early returns and
                // the catch leave the temporary files on disk.
                currentConfig = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);

                configNewCfgPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\spcSafeconfig" + installationID + fileSuffix + ".cfg";
                configNewXmlPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\spcSafeconfig" + installationID + fileSuffix + ".xml";

                //write out cfg file
                tempOut = new FileStream(configNewCfgPath, FileMode.Create, FileAccess.Write);
                tempOut.Write(currentConfig, 0, currentConfig.Length);
                tempOut.Close();

                //decompress config "to panel"
                if (!_sigNETController.DecompressConfigurationFile(configNewCfgPath, configNewXmlPath, panelType))
                {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CommandReceived - ViewChanges failed to decompress SPC Safe config file for panel Installation Id: " + installationID);
                    return false;

                }

                //read xml updating configNew with parameters from configOld if specified by flags
                XMLFileManager configOldXml = new XMLFileManager(configOldXmlPath);
                // All settings to keep are read from the panel's own configuration before the
                // stored one is edited.
                ether_ip = configOldXml.XMLFileReader("CFG", "ID", "ETHER-IP", "VALUE");
                ether_netmask = configOldXml.XMLFileReader("CFG", "ID", "ETHER-NETMASK", "VALUE");
                ether_gateway = configOldXml.XMLFileReader("CFG", "ID", "ETHER-GATEWAY", "VALUE");
                ether_dns = configOldXml.XMLFileReader("CFG", "ID", "ETHER-DNS", "VALUE");
                ether_dhcp = configOldXml.XMLFileReader("CFG", "ID", "ETHER-DHCP", "VALUE");
                param_serveraddress = configOldXml.XMLFileReader("PARAMETER_SERVER", "SERVER_ADDRESS", 0);
                param_serverport = configOldXml.XMLFileReader("PARAMETER_SERVER", "SERVER_PORT", 0);

                XMLFileManager configNewXml = new XMLFileManager(configNewXmlPath);

                // Bit 0 of keep: the panel's network addressing survives the merge, so the
                // returned configuration carries the panel's current addressing.
                if ((keep & 1) > 0)
                {
                    configNewXml.UpdateAttribute("CFG", "ID", "ETHER-IP", "VALUE", ether_ip);
                    configNewXml.UpdateAttribute("CFG", "ID", "ETHER-NETMASK", "VALUE", ether_netmask);
                    configNewXml.UpdateAttribute("CFG", "ID", "ETHER-GATEWAY", "VALUE", ether_gateway);
                    configNewXml.UpdateAttribute("CFG", "ID", "ETHER-DNS", "VALUE", ether_dns);
                    configNewXml.UpdateAttribute("CFG", "ID", "ETHER-DHCP", "VALUE", ether_dhcp);
                }

                // Bit 1 of keep: the panel keeps the server address and port it already uses.
                if ((keep & 2) > 0)
                {
                    configNewXml.UpdateAttribute("PARAMETER_SERVER", "SERVER_ADDRESS", param_serveraddress);
                    configNewXml.UpdateAttribute("PARAMETER_SERVER", "SERVER_PORT", param_serverport);
                }


                //read updated file and recompress it ready to send to panel

                //create a file object.
                FileInfo updatedXml = new FileInfo(configNewXmlPath);

                //create a byte array of file
                byte[] updatedFile = new byte[updatedXml.Length];

                //Open file for reading.
                FileStream xmlReader = new FileStream(configNewXmlPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                xmlReader.Read(updatedFile, 0, updatedFile.Length);
                xmlReader.Close();

                //write file
                if (_sigNETController.CompressConfig(updatedFile, outputConfigFile, panelType))
                {
                    mergeBool = true;
                }
                else
                {
                    mergeBool = false;
                }

                //tidy up "config" files
                FileInfo fileInfo = new FileInfo(configOldXmlPath);
                fileInfo.Delete();
                fileInfo = new FileInfo(configOldCfgPath);
                fileInfo.Delete();
                fileInfo = new FileInfo(configNewXmlPath);
                fileInfo.Delete();
                fileInfo = new FileInfo(configNewCfgPath);
                fileInfo.Delete();
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.MergeConfigFiles: exception : " + ex.ToString());
                return false;
            }

            return mergeBool;
        }




        /// <summary>
        /// Uses the socket passed in, or otherwise connects to the panel's IP and port with its
        /// decrypted password. It then verifies the serial number, sends "download", expects RESULT
        /// ID="0" in the reply, and reads the panel clock with "info_time". It reports ConfigOk
        /// with the panel time in seconds since 2000, or ConfigFailed with "0" when the download
        /// command was sent but a later step failed. Returns true only if every step succeeded.
        /// </summary>
        bool DownloadConfiguration(Panel panel, String outputFilename, Socket socket)
        {
            EthernetClient client = null;
            bool result = true;
            String reply = null;
            bool configSent = false;

            try
            {
                Encryption encyption = new Encryption();

                if (socket != null)
                {
                    client = new EthernetClient(socket);
                }
                else
                {
                    client = new EthernetClient(panel.IPAddress, panel.Port, encyption.decryptStr(panel.Password), _readWait);
                    // A failed connect only sets result to false. Execution continues, but the
                    // checks below short-circuit, so nothing is sent to the panel.
                    if (!client.ConnectIP())
                    {
                        result = false;
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.DownloadConfiguration - failed to connect to panel installation id : " + panel.InstallationID);
                    }
                }

                client.pathAndFile = outputFilename;

                // Because of the && test, "info_sn" is not sent after a failed connect. Any code
                // from CheckSerialNumber other than SerialNumbersMatch blocks the download.
                if (result && CheckSerialNumber(client, panel) == (int)PanelVerificationResult.SerialNumbersMatch)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                if (result)
                {
                    reply = client.SocketSendReceive("download");
                    if (!reply.Contains("RESULT ID=\"0\""))
                    {
                        result = false;
                        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.DownloadConfiguration - failed to upload configuration from panel installation ID: " + panel.InstallationID);
                    }
                    // This is set whether or not the reply showed success, so a rejected download
                    // still receives the ConfigFailed status below. A null reply throws on
                    // Contains instead, and no status is sent.
                    configSent = true;
                }


                if (result)
                {
                    reply = client.SocketSendReceive("info_time");
                }


                if (result)
                {
                    //convert to Secs since 2000 format
                    DateTime dotNetTime = ConvertPanelTimetoDateTime(reply);
                    UInt64 secs2000 = ConvertDateTimeToSecsSince2000(dotNetTime);
                    client.SocketSendReceive_PSComplete(2, (int)TypeProgramStatus.ConfigOk, secs2000.ToString());
                }
                else if (configSent)
                {
                    client.SocketSendReceive_PSComplete(2, (int)TypeProgramStatus.ConfigFailed, "0");
                }

                return result;
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.MergeConfigFiles: exception : " + ex.ToString());
                return false;
            }
            finally
            {
                // a connection opened here is closed here; a socket handed in stays with its owner
                if (socket == null && client != null) client.closeSocket();
            }
        }

        /// <summary>
        /// Deletes the file only if it exists. Any error is logged without detail and swallowed.
        /// </summary>
        void DeleteFileIfExists(String filename)
        {
            try
            {
                FileInfo cfgFile = new FileInfo(filename);
                if (cfgFile.Exists)
                {
                    cfgFile.Delete();
                }
            }
            catch
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "EthernetServer.DeleteFileIfExists\n");
            }
        }

        /// <summary>
        /// Deletes the five per-thread scratch files named from path, a prefix and threadId.
        /// Because path is joined directly to the name, it must end with a separator. A missing
        /// file does not stop the sequence, but an exception skips the remaining deletes.
        /// </summary>
        void FileCleanUp(String path, int threadId)
        {
            try
            {
                FileInfo cfgFile;

                cfgFile = new FileInfo(path + "config_old" + threadId + ".cfg");
                cfgFile.Delete();
                cfgFile = new FileInfo(path + "config_old" + threadId + ".xml");
                cfgFile.Delete();
                cfgFile = new FileInfo(path + "config_new" + threadId + ".cfg");
                cfgFile.Delete();
                cfgFile = new FileInfo(path + "config_new" + threadId + ".xml");
                cfgFile.Delete();
                cfgFile = new FileInfo(path + "vxd" + threadId + ".out");
                cfgFile.Delete();
            }
            catch (System.Exception)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "EthernetServer.FileCleanUp\n");
            }
        }

        /// <summary>
        /// Writes the given configuration bytes to a temporary .cfg file and decompresses it in the
        /// panel's format. It then reads DEVICE-ID and the VARIANT element. Returns 1 if
        /// decompression fails and 3 if the variant is not compatible with the panel type or
        /// anything throws. Otherwise it returns 0 when DEVICE-ID equals the panel's InstallationID
        /// and 2 when DEVICE-ID is missing or differs. The finally block removes both temporary
        /// files on each of these outcomes.
        /// </summary>
        int VerifyConfiguration(byte[] installation, int panelUid)
        {
            String installationConfig = null;
            String configXmlName = null;
            string deviceId = null;
            Panel panel = null;
            FileStream tempOut = null;
            String fileSuffix = null;
            String variant = null;
            Comms.externCGlobalFun.typePanel panelType;

            try
            {
                fileSuffix = DateTime.Now.Ticks.ToString();

                installationConfig = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\PanelVerify" + panelUid + fileSuffix + ".cfg";
                configXmlName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\PanelVerify" + panelUid + fileSuffix + ".xml";

                //write it out to a cfg file
                tempOut = new FileStream(installationConfig, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                tempOut.Write(installation, 0, installation.Length);
                tempOut.Close();

                // A null panel throws on the PanelType read and gives 3.
                panel = (Panel)EntityManager.Instance.GetEntity(panelUid);

                if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                {
                    panelType = Comms.externCGlobalFun.typePanel.typePanel_4000;

                }
                else
                {
                    panelType = Comms.externCGlobalFun.typePanel.typePanel_Safe;

                }


                if (!_sigNETController.DecompressConfigurationFile(installationConfig, configXmlName, panelType))
                {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.CommandReceived - VerifyConfig failed to decompress SPC Safe config file for panel Uid: " + panelUid);
                    return 1;
                }

                XMLFileManager configXml = new XMLFileManager(configXmlName);
                deviceId = configXml.XMLFileReader("CFG", "ID", "DEVICE-ID", "VALUE");
                variant = configXml.XMLFileReader("SIGNET", "VARIANT", 0);

                // Compatibility is checked first, so an incompatible variant returns 3 even when
                // the device ID matches.
                if (!VerifyPanelConfigCompatibility(panel.PanelType, variant))
                {
                    return 3;
                }

                // A non-numeric DEVICE-ID makes int.Parse throw, so it yields 3 rather than 2.
                if (deviceId != null && panel.InstallationID == int.Parse(deviceId))
                {
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
            catch (System.Exception)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "EthernetServer.FileCleanUp\n");
                return 3;
            }
            finally
            {
                // FileInfo.Delete does nothing when no file exists, so this also succeeds when
                // decompression never produced the XML file.
                FileInfo fileInfo = new FileInfo(installationConfig);
                fileInfo.Delete();
                fileInfo = new FileInfo(configXmlName);
                fileInfo.Delete();
            }
        }

    }
}
