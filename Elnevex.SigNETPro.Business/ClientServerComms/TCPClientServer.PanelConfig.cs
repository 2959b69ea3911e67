/*
 * Builds and exchanges panel configuration files for the TCP server. MergeConfiguration and
 * AttachDefaultConfigToPanel follow one pattern: a compressed .cfg is decompressed by
 * _sigNETController into XML in the Configurations folder beside the executing assembly.
 * Attributes are then rewritten through XMLFileManager, the XML is compressed again, and the
 * compressed bytes are returned, with the temporary files deleted in finally.
 * DownloadConfiguration connects to an Ethernet panel, checks its serial number and device ID, and
 * pulls its configuration. It saves that configuration through EntityManager, reports the outcome
 * to the panel, the requesting client and other clients, and returns false rather than throwing.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using Elnevex.SigNETPro.TechnicalServices.Encrypt;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;

namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    public partial class TCPClientServer
    {
        /// <summary>
        /// Writes the panel's InstallationID into received compressed installation data and returns
        /// the recompressed bytes. It returns null if decompression, the attribute update or
        /// compression fails, or if any exception is thrown. The panel type chooses the codec:
        /// PANEL_4000 uses typePanel_4000 and every other type uses typePanel_Safe, both for
        /// decompression and for the later compression.
        /// </summary>
        private byte[] MergeConfiguration(byte[] installation, int panelUid)
        {

            string newCfgPath = null;
            string installationDataPath = null;

            Panel panel = null;
            FileStream config = null;

            string fileSuffix;
            byte[] mergedConfig = null;

            try
            {
                // Ticks give each call its own temp names; with panelUid 12 and ticks 5 the files
                // are PanelVerify125.cfg and PanelVerify125.xml, sharing one stem so finally can
                // delete both.
                fileSuffix = DateTime.Now.Ticks.ToString();

                //installation data compress path
                newCfgPath = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                    "\\Configurations\\PanelVerify" + panelUid + fileSuffix + ".cfg";

                //installation data decompress path
                installationDataPath = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                    "\\Configurations\\PanelVerify" + panelUid + fileSuffix + ".xml";

                // store the received installation data to file
                config = new FileStream(newCfgPath, FileMode.Create, FileAccess.Write);
                // The received bytes must be on disk first, because DecompressConfigurationFile
                // takes a source path and a target path rather than an array.
                config.Write(installation, 0, installation.Length);
                config.Close();

                //get panel entity.
                panel = (Panel)EntityManager.Instance.GetEntity(panelUid);

                externCGlobalFun.typePanel panelType;
                if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                {
                    panelType = externCGlobalFun.typePanel.typePanel_4000;
                }
                else
                {
                    panelType = externCGlobalFun.typePanel.typePanel_Safe;
                }

                //decompress installation data file
                if (!_sigNETController.DecompressConfigurationFile(newCfgPath, installationDataPath, panelType))
                {
                    // A failed decompression returns null before the attribute update; finally
                    // still runs and deletes whatever temp files exist.
                    LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                        "TCPClientServer.CommandReceived - MergeConfig failed to decompress SPC Safe config file for panel Uid: " + panelUid);
                    return null;
                }



                XMLFileManager parser = new XMLFileManager(installationDataPath);
                parser.XMLFileReader("CFG", "ID", "DEVICE-ID", "VALUE");



                //installation ID.

                if (panel != null)
                {
                    //update xml file with installation ID
                    XMLFileManager xmlManager = new XMLFileManager(installationDataPath);
                    // Sets the VALUE of the CFG/ID/DEVICE-ID entry to the panel's InstallationID;
                    // if this update fails, the method returns null and no merged bytes are
                    // produced.
                    if (!xmlManager.UpdateAttribute("CFG", "ID", "DEVICE-ID", "VALUE", panel.InstallationID.ToString()))
                    {
                        return null;
                    }

                    //read the updated config file
                    config = new FileStream(installationDataPath, FileMode.Open, FileAccess.Read);
                    // The edited XML is read back as a byte array because CompressConfig takes
                    // bytes and writes its compressed output to a path.
                    FileInfo info = new FileInfo(installationDataPath);
                    mergedConfig = new byte[info.Length];
                    config.Read(mergedConfig, 0, mergedConfig.Length);
                    config.Close();

                    //compress merged installation data file
                    if (_sigNETController.CompressConfig(mergedConfig, newCfgPath, panelType))
                    {
                        // The array is resized from the file length after compression, so the
                        // returned bytes are the compressed output at newCfgPath, the same path
                        // the received data was first written to, not the XML.
                        info = new FileInfo(newCfgPath);
                        mergedConfig = new byte[info.Length];
                        config = new FileStream(newCfgPath, FileMode.Open, FileAccess.Read);
                        config.Read(mergedConfig, 0, mergedConfig.Length);
                        config.Close();
                        return mergedConfig;
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                    "TCPClientServer.CommandReceived - MergeConfig failed " + ex.ToString());
                // Any exception is logged with its full text and turned into a null result, so
                // callers only need to test for null.
                return null;
            }
            finally
            {
                // Deletes both temp files once the return value is chosen, on success and on
                // failure alike; FileInfo.Delete does nothing for a file that was never created,
                // e.g. the XML when decompression failed.
                FileInfo info = new FileInfo(newCfgPath);
                info.Delete();
                info = new FileInfo(installationDataPath);
                info.Delete();

            }
        }

        /// <summary>
        /// Builds a configuration for a panel from the default template for its type, sets its
        /// variant, firmware version and InstallationID, and returns the compressed bytes. It
        /// returns null when the panel is not found, when decompression or compression fails, or
        /// when an exception is thrown. Failed attribute updates are only logged, so the result can
        /// still carry the template's values for those attributes.
        /// </summary>
        public byte[] AttachDefaultConfigToPanel(int panelUid)
        {

            string cfgPath = null;
            string installationDataPath = null;
            string updatedCfgPath = null;
            string variant = null;

            Panel panel;
            byte[] panelUpdatedCFGArray;
            externCGlobalFun.typePanel panelType;


            try
            {

                panel = (Panel)EntityManager.Instance.GetEntity(panelUid);

                if (panel != null)
                {
                    // The temp names built below join thread id and ticks with no separator, e.g.
                    // thread 7 at ticks 900 gives DefaultSPC7900.xml and DefaultSPC7900.cfg. Each
                    // name reads DateTime.Now on its own, so the ticks in the two names can
                    // differ.
                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "AttachDefaultConfigToPanel got panel Uid: " + panelUid);
                    // PANEL_4000 gets the Default 4000.cfg template and the typePanel_4000 codec,
                    // while every other type gets Default SPC.cfg and typePanel_Safe. Edits go
                    // only to the decompressed temp XML and are not written back to cfgPath by
                    // this method.
                    if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                    {
                        panelType = externCGlobalFun.typePanel.typePanel_4000;
                        cfgPath = Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                            "\\Configurations\\Default 4000.cfg";
                    }
                    else
                    {
                        panelType = externCGlobalFun.typePanel.typePanel_Safe;
                        cfgPath = Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                            "\\Configurations\\Default SPC.cfg";
                    }

                    //installation data decompress path
                    installationDataPath =
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\DefaultSPC" + Thread.CurrentThread.ManagedThreadId + DateTime.Now.Ticks + ".xml";
                    //installation data compress path
                    updatedCfgPath =
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                        "\\Configurations\\DefaultSPC" + Thread.CurrentThread.ManagedThreadId + DateTime.Now.Ticks + ".cfg";



                    //decompress installation data file
                    if (!_sigNETController.DecompressConfigurationFile(cfgPath, installationDataPath, panelType))
                    {
                        LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                            "TCPClientServer.AttachDefaultConfigToPanel - failed to decompress SPC Safe config file for panel Id: " + panelUid);
                        return null;
                    }

                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                        "AttachDefaultConfigToPanel got decompress: " + panelUid);

                    // One XMLFileManager on the temp XML serves all three updates below; the bytes
                    // compressed later are read from installationDataPath, not taken from the
                    // parser.
                    XMLFileManager parser = new XMLFileManager(installationDataPath);

                    //update config variant
                    switch (panel.PanelType)
                    {
                        // Maps each panel type to the VARIANT string, with PANEL_4000 mapped to
                        // S4000. A type not listed leaves variant null, so the template's variant
                        // is kept and only a log line records it. VerifyPanelConfigCompatibility
                        // accepts exactly these pairs.
                        case (int)SigNETPanelType.PANEL_4200:
                            variant = "4200";
                            break;
                        case (int)SigNETPanelType.PANEL_4300:
                            variant = "4300";
                            break;
                        case (int)SigNETPanelType.PANEL_200:
                            variant = "200";
                            break;
                        case (int)SigNETPanelType.PANEL_220:
                            variant = "220";
                            break;
                        case (int)SigNETPanelType.PANEL_300:
                            variant = "300";
                            break;
                        case (int)SigNETPanelType.PANEL_4000:
                            variant = "S4000";
                            break;
                    }

                    if (variant != null)
                    {
                        bool sucess = parser.UpdateAttribute("SIGNET", "VARIANT", variant);
                        if (!sucess)
                            LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                                "AttachDefaultConfigToPanel xml update of config variant failed: " + panelUid);
                        LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "AttachDefaultConfigToPanel set panel variant: " + panelUid);
                    }
                    else
                    {
                        LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                           "AttachDefaultConfigToPanel failed to set panel variant: " + panelUid);
                    }

                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                        "AttachDefaultConfigToPanel about to xml update config : " + panelUid);
                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                        "AttachDefaultConfigToPanel variant: " + variant);
                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                        "AttachDefaultConfigToPanel FirmwareVersion: " + panel.FirmwareVersion);


                    //update panel version
                    bool result = parser.UpdateAttribute("SIGNET", "VERSION", EntityManager.Instance.GetLongPanelVersion(panel.FirmwareVersion));

                    // The VERSION attribute gets the long form of the panel's FirmwareVersion from
                    // EntityManager.GetLongPanelVersion; like the variant update, a failure here
                    // is logged and processing continues.
                    if (!result)
                    {
                        LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                            "AttachDefaultConfigToPanel xml update of config f/w version failed: " + panelUid);
                    }

                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "AttachDefaultConfigToPanel InstallationID: " + panel.InstallationID);


                    //update device id
                    result = parser.UpdateAttribute("CFG", "ID", "DEVICE-ID", "VALUE", panel.InstallationID.ToString());
                    // Writes the same CFG/ID/DEVICE-ID VALUE as MergeConfiguration does, but a
                    // failure here only logs and does not stop the build.
                    if (!result)
                    {
                        LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                            "AttachDefaultConfigToPanel xml update of config device id failed: " + panelUid);
                    }

                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2,
                        "AttachDefaultConfigToPanel about to xml update of config COMPLETE: " + panelUid);

                    //read the updated config file with id
                    FileStream config = new FileStream(installationDataPath, FileMode.Open, FileAccess.Read);
                    // Reads the fully edited XML into memory so it can be handed to CompressConfig
                    // as an array.
                    FileInfo info = new FileInfo(installationDataPath);
                    panelUpdatedCFGArray = new byte[info.Length];
                    config.Read(panelUpdatedCFGArray, 0, panelUpdatedCFGArray.Length);
                    config.Close();



                    //compress data */
                    if (_sigNETController.CompressConfig(panelUpdatedCFGArray, updatedCfgPath, panelType))
                    {
                        // On successful compression the array is refilled from updatedCfgPath, so
                        // callers receive compressed bytes; on failure control falls through to
                        // the null return.
                        info = new FileInfo(updatedCfgPath);
                        panelUpdatedCFGArray = new byte[info.Length];
                        config = new FileStream(updatedCfgPath, FileMode.Open, FileAccess.Read);
                        config.Read(panelUpdatedCFGArray, 0, panelUpdatedCFGArray.Length);
                        config.Close();

                        return panelUpdatedCFGArray;
                    }
                    else
                    {
                        LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "Failed to compress updated config  for panel: " + panelUid);
                    }

                }
                else
                {
                    //error getting panel entity
                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "No entity found for panel Uid: " + panelUid);
                }

                // Reached when the panel entity is missing or compression failed.
                return null;
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                    "TCPClientServer.AttachDefaultConfigToPanel failed " + ex.ToString());
                return null;
            }
            finally
            {
                // updatedCfgPath, set together with installationDataPath, stays null when the panel
                // is not found or an exception occurs before it is set.
                if (updatedCfgPath != null)
                {
                    FileInfo info = new FileInfo(updatedCfgPath);
                    info.Delete();
                    info = new FileInfo(installationDataPath);
                    info.Delete();
                }
            }
        }

        /// <summary>
        /// Pulls the configuration currently held by an Ethernet panel, saves it as the panel's
        /// runtime configuration and tells the requester the result. It returns true only if every
        /// step succeeds, including StoreConfigChanges. A non-null existingIpConnection is reused
        /// instead of opening a new connection.
        /// </summary>
        private bool DownloadConfiguration(int panelUid, int userId, Command origCommand,
            EthernetClient existingIpConnection)
        {
            byte[] savedConfig = null;
            // Carries the outcome from stage to stage; each later stage runs only while it is
            // still true.
            bool sucessFull = true;

            EthernetClient ipConnection = null;
            FileStream config;


            Panel panel = null;
            MediumType panelMedium;
            // Sent in the failure reply, so a client can tell a connection failure (false:False)
            // from a failure after connecting (false:True).
            bool panelConnected = false;
            string panelUploadTime = null;
            // Holds the panel's reported time once converted; it stays MaxValue on paths that
            // never reach the conversion.
            DateTime initialUploadedConfigTime = DateTime.MaxValue;
            bool configSent = false;

            string eventLogoPath = null;
            // 1 marks a reused connection and 2 a new one; the value is passed to each
            // SocketSendReceive_PSComplete call so the panel status is sent in the way that suits
            // the connection.
            int SPCSafeConnectionType = 0;

            try
            {
                try
                {
                    // threadId is a field, not a local; the value stored here is the one
                    // FileCleanUp receives at the end.
                    threadId = Thread.CurrentThread.ManagedThreadId;
                    eventLogoPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\";

                    panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                    // Only MediumType.Ethernet is handled; any other medium throws, which the
                    // inner catch turns into a failure reply.
                    panelMedium = CheckMedium(panel);

                    if (panelMedium == MediumType.Ethernet)
                    {
                        #region ip_connection

                        Encryption encrypt = new Encryption();

                        //reopen existing immediatley after upgrade
                        //since new port would be open for file transfer

                        if (existingIpConnection != null)
                        {
                            //connect the slave as it is still connected
                            ipConnection = existingIpConnection;
                            SPCSafeConnectionType = 1;
                        }
                        else
                        {
                            SPCSafeConnectionType = 2;//new connection needed
                            //first just calls login, need to check for port
                            ipConnection = new EthernetClient(panel.IPAddress, panel.Port, encrypt.decryptStr(panel.Password), _readWait);

                            // A failed connect clears sucessFull but does not leave the branch, so
                            // pathAndFile is still set and the serial, device and download steps
                            // are skipped by their guards.
                            if (!ipConnection.ConnectIP())
                            {

                                sucessFull = false;

                                LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                                "TCPClientServer.DownloadConfiguration - failed to connect to panel installation id : " +
                                    panel.InstallationID);
                            }
                        }

                        // A per-call download path from InstallationID plus ticks; the panel's
                        // configuration is later read from this path, and the file is removed by
                        // DeleteFileIfExists at the end.
                        ipConnection.pathAndFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                            "\\Configurations\\download" + panel.InstallationID+System.DateTime.Now.Ticks + ".cfg";

                        if (sucessFull)
                        {
                            panelConnected = true;
                        }
                        // The && short-circuit means CheckSerialNumber runs only after a good
                        // connection, and CheckDeviceID only after the serial numbers match; any
                        // failed check leaves sucessFull false.
                        if (sucessFull && CheckSerialNumber(ipConnection, panel) == (int)PanelVerificationResult.SerialNumbersMatch)
                        {
                            sucessFull = true;
                        }
                        else
                        {
                            sucessFull = false;
                        }
                        if (sucessFull && CheckDeviceID(ipConnection, panel) == true)
                        {
                            sucessFull = true;
                        }
                        else
                        {
                            sucessFull = false;
                        }


                        if (sucessFull)
                        {
                            //Get the Panels config file
                            string download = ipConnection.SocketSendReceive("download");
                            
                            // A reply without RESULT ID="0" triggers one more download request,
                            // and only a second reply of exactly "false" marks the download as
                            // failed.
                            if (!download.Contains("RESULT ID=\"0\"") &&  ipConnection.SocketSendReceive("download") == "false")
                            {
                                sucessFull = false;
                                LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1, "TCPClientServer.DownloadConfiguration - failed to upload configuration from panel installation ID: " + panel.InstallationID);
                            }
                            // Once a download was attempted, a later failure sends ConfigFailed to
                            // the panel in the configSent branch below.
                            configSent = true;
                        }

                        //Get the Panels time
                        if (sucessFull)
                        {
                            // The panel's own clock reading is kept to timestamp the saved
                            // configuration.
                            panelUploadTime = ipConnection.SocketSendReceive("info_time");
                        }
                        #endregion
                    }
                    else
                    {
                        // The inner catch logs this; configSent is still false, so the panel
                        // receives no ConfigFailed status.
                        throw new Exception("No IP or modem route specified for panel");
                    }

                    if (sucessFull)
                    {
                        //get the file sent by panel and store to db

                        initialUploadedConfigTime = DateTime.MaxValue;
                        // The converted time is used both for the saved installation record and,
                        // as seconds since 2000, in the ConfigOk status sent to the panel.
                        initialUploadedConfigTime = ConvertPanelTimetoDateTime(panelUploadTime);

                        FileInfo info = new FileInfo(ipConnection.pathAndFile);
                        savedConfig = new byte[info.Length];
                        config = new FileStream(ipConnection.pathAndFile, FileMode.Open, FileAccess.Read);
                        config.Read(savedConfig, 0, savedConfig.Length);
                        config.Close();

                        // Saved as ConfigType.RuntimeConfig; if the save fails, the panel is told
                        // ConfigFailed with "0" in place of a time and the method goes on to the
                        // failure reply.
                        if (!EntityManager.Instance.SaveNewInstallation(panelUid, savedConfig, (int)ConfigType.RuntimeConfig,
                            initialUploadedConfigTime))
                        {
                            LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                                "TCPClientServer.DownloadConfiguration - failed to save new config to d/b: for panel installation ID: " +
                                panel.InstallationID, userId.ToString());

                            ipConnection.SocketSendReceive_PSComplete(SPCSafeConnectionType, (int)TypeProgramStatus.ConfigFailed, "0");
                            sucessFull = false;
                        }
                        else
                        {
                            UInt64 secsSince2000 = ConvertDateTimeToSecsSince2000(initialUploadedConfigTime);
                            ipConnection.SocketSendReceive_PSComplete(SPCSafeConnectionType, (int)TypeProgramStatus.ConfigOk, secsSince2000.ToString());
                        }
                    }
                    else if (configSent)
                    {
                        ipConnection.SocketSendReceive_PSComplete(SPCSafeConnectionType, (int)TypeProgramStatus.ConfigFailed, "0");
                    }
                }
                catch (Exception ex)
                {
                    sucessFull = false;
                    LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                       "TCPClientServer.DownloadConfiguration - error : " + ex.ToString(), userId.ToString());
                }

                //com in sync with panel, mark panel as in sync//
                if (sucessFull)
                {
                    // The StoreConfigChanges result becomes the return value. InSyncWithPanel is
                    // set on the in-memory panel in every case, and the panel is persisted here
                    // with UpdateEntity only when that call failed.
                    sucessFull = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, savedConfig, true, initialUploadedConfigTime);
                   
                    panel.InSyncWithPanel = true;

                    if (!sucessFull)//as call above will update sync status.
                    {
                        if (!EntityManager.Instance.UpdateEntity(panel))
                        {
                            LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                            "TCPClientServer.DownloadConfiguration: unable mark panel as no now in sync for panel installation ID: " +
                                panel.InstallationID, userId.ToString());
                        }
                    }

                    // Replies only to the requester, with true, the panel's CurrentConfigurationID
                    // and hide, e.g. true:42:hide.
                    Command cmdConfigID = new Command(CommandType.DownloadConfiguration,
                        origCommand.SenderIP,
                        "true" + ":" + panel.CurrentConfigurationID + ":" + "hide",
                        origCommand.SenderIP,
                        origCommand.SenderPort, 0);

                    //send to source to let them know the new current config id
                    cmdConfigID.SenderName = "server";
                    SendCommandToTarget(cmdConfigID);

                    //broadcast for lists as they may be viewing
                    //panel in panels window and would not receive
                    //notification

                    XmlParser parser = new XmlParser();

                    string entityXml = parser.GetXmlFromEntity((Entity.Entity)panel);
                    //broadcast to alert clientes the config id has changed
                    Command cmdEntity = new Command(CommandType.Entities, origCommand.SenderIP, entityXml,
                        origCommand.SenderIP, origCommand.SenderPort, 0);
                    cmdEntity.SenderName = "server";
                    // The panel is broadcast twice, as an Entities command and as a Panel command,
                    // so clients listening for either type see the new configuration id.
                    BroadCastCommand(cmdEntity, false);

                    entityXml = parser.GetXmlFromEntity(panel);

                    Command cmdPanel = new Command(CommandType.Panel, origCommand.SenderIP, entityXml,
                        origCommand.SenderIP, origCommand.SenderPort, 0);
                    cmdPanel.SenderName = "server";
                    BroadCastCommand(cmdPanel, false);

                    LogManager.Instance.log(abLogger.typeLog.LOGONLY, 2, "Sucessfully download of configuration to panel, installation ID : " + panel.InstallationID, origCommand.UserId.ToString());
                }
                else
                {
                    //send back fail response
                    Command cmdConfigID = new Command(CommandType.DownloadConfiguration,
                        origCommand.SenderIP, "false" + ":" + panelConnected,
                        origCommand.SenderIP, origCommand.SenderPort, 0);
                    cmdConfigID.SenderName = "server";
                    SendCommandToTarget(cmdConfigID);
                    // The failure reply goes only to the requester; no broadcast is made, so other
                    // clients keep their current view of the panel.
                    LogManager.Instance.log(abLogger.typeLog.LOGFILE, 2, "Failed download of configuration to panel, installation ID : " + panel.InstallationID, origCommand.UserId.ToString());
                }

                // Cleanup runs after the reply on both success and failure: it deletes the
                // downloaded .cfg, then calls FileCleanUp with the Configurations folder and
                // threadId.
                if (ipConnection != null)
                {
                    DeleteFileIfExists(ipConnection.pathAndFile);
                }
                FileCleanUp(eventLogoPath, threadId);

                return sucessFull;
            }
            catch (Exception ex)
            {
                // The outer catch covers exceptions from the reply, broadcast and cleanup code. It
                // replies false:0 and removes only the download file.
                LogManager.Instance.log(abLogger.typeLog.LOGFILE, 1,
                   "TCPClientServer.DownloadConfiguration - error : " + ex.ToString(), origCommand.UserId.ToString());

                //send back fail response
                Command cmdConfigID = new Command(CommandType.DownloadConfiguration,
                    origCommand.SenderIP, "false:0",
                   origCommand.SenderIP, origCommand.SenderPort, 0);
                cmdConfigID.SenderName = "server";
                SendCommandToTarget(cmdConfigID);

                if (ipConnection != null)
                {
                    DeleteFileIfExists(ipConnection.pathAndFile);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the last address DNS lists for this host as text. If the lookup throws, or the
        /// list is empty and the index goes out of range, the catch returns 127.0.0.1.
        /// </summary>
        private string getIP()
        {
            try
            {
                //Dns returns different results depending on implementation
                string strHostName = System.Net.Dns.GetHostName();
                System.Net.IPHostEntry iphostentry = System.Net.Dns.GetHostEntry(strHostName);
                System.Net.IPAddress[] ipaddress = iphostentry.AddressList;
                return ipaddress[ipaddress.Length - 1].ToString();

            }
            catch (Exception ex)
            {
                TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.LOGFILE, 1, "ParameterServerClient.getIP " + ex.ToString());
                return "127.0.0.1";
            }
        }

        public bool SmatrAttributeComparison(string element, string attribute, string oldValue, string newValue)
        {
           
                return true;            
        }
           

            /// <summary>
            /// Checks that a configuration's variant string matches the panel type, e.g. PANEL_4000
            /// with S4000 is true, PANEL_4000 with 4000 is false, and any unlisted type is false.
            /// The match is case-sensitive, and a null variant throws inside the try, so the result
            /// is false.
            /// </summary>
            private bool VerifyPanelConfigCompatibility(int panelType, string variant)
        {
            try
            {
                switch (panelType)
                {
                    case (int)SigNETPanelType.PANEL_4000:
                        if (variant.Equals("S4000"))
                            return true;
                        else
                            return false;
                    case (int)SigNETPanelType.PANEL_4200:
                        if (variant.Equals("4200"))
                            return true;
                        else
                            return false;
                    case (int)SigNETPanelType.PANEL_4300:
                        if (variant.Equals("4300"))
                            return true;
                        else
                            return false;
                    case (int)SigNETPanelType.PANEL_200:
                        if (variant.Equals("200"))
                            return true;
                        else
                            return false;
                    case (int)SigNETPanelType.PANEL_220:
                        if (variant.Equals("220"))
                            return true;
                        else
                            return false;
                    case (int)SigNETPanelType.PANEL_300:
                        if (variant.Equals("300"))
                            return true;
                        else
                            return false;
                    default:
                        return false;

                }
            }
            catch (Exception ex)
            {
                TechnicalServices.LogManager.LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.LOGFILE, 1, "ParameterServerClient.VerifyPanelConfigCompatibility " + ex.ToString());
                return false;
            }
        }
    }
}
