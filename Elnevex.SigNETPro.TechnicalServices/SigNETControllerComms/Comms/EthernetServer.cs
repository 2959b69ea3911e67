/*
 * Runs a TCP listener that accepts connections started by controllers and drives each one through
 * a request and reply exchange. Each accepted socket gets a SocketPacket session that starts in
 * pending mode. The first message picks one flow: collecting remote maintenance reports, uploading
 * a configuration (optionally merged with the panel's current one), downloading the panel's
 * configuration, or a serial-number test. Every message passes through per-session RC4 ciphers,
 * and sendData stores the command word so that OnDataReceived knows how to read the next reply.
 * Results go to the host through the constructor's delegates or AccessManage, and each handler
 * either re-arms a receive or closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Data;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
	public class EthernetServer : externCGlobalFun
	{
        /// <summary>
        /// Called in OPERATION 1 requests with the panel id and the path of the configuration file
        /// to produce. True lets the upload command go out with the real password. False makes the
        /// server answer ps_complete type 2 with result 3.
        /// </summary>
        public delegate bool GetConfigurationDelegate(int installationID, string threadID);
        /// <summary>
        /// Checks a panel's installation id against its serial number. 0 means a match, and the
        /// password written into the StringBuilder is then used to frame later commands. Any other
        /// value is forwarded unchanged as the result field of a ps_complete reply.
        /// </summary>
        public delegate int CheckSerialNumberByInstallationID(string installationID, string serialNumber, StringBuilder password);
        /// <summary>
        /// Receives the panel id, the path of a configuration just read back from the panel, and
        /// the CFGTIME text from its info reply. False turns into ps_complete result 3; true lets
        /// the success ps_complete carry the config time.
        /// </summary>
        public delegate bool SaveNewConfigurationDelegate(int panelUid, string filename, string panelTime);
        /// <summary>
        /// Invoked only when an upload reply contains upload OK, once for a plain upload and once
        /// for a merged upload. Its return value is not inspected, and the sequence continues with
        /// info_time either way.
        /// </summary>
        public delegate bool SaveConfigurationStatusDelegate(int panelUid);
        /// <summary>
        /// Consulted after a successful info_time reply in the upload and merge flows. True inserts
        /// a settime step before the final read-back download; false goes straight to download.
        /// </summary>
        public delegate bool GetTimeSyncDelegate(int installationID);
        /// <summary>
        /// Used in keep mode with the downloaded file's path as its output file, the calling thread
        /// id as text and the KEEP value. The upload that follows reads that same path, so the
        /// merged result must end up there. False ends the session with ps_complete type 1, result
        /// 3.
        /// </summary>
        public delegate bool MergeConfigFiles(int installationID, string outputConfigFile, string threadId, ushort keep);

        /// <summary>
        /// Backlog passed to Listen. Connections still waiting to be accepted beyond this count may
        /// be refused by the operating system.
        /// </summary>
        private const int MAX_INCOMING_CONNECTION = 5;
		/// <summary>
		/// Only Port is used when binding in startListening. The address held here is logged, but
		/// the socket binds to every local IPv4 interface.
		/// </summary>
		private ConnectElement connectionData;
        private Socket server;
        /// <summary>
        /// Set by startListening once an accept is pending, and cleared by endListening or by a
        /// failed start; read through listeningOn.
        /// </summary>
        private bool listeningOn_;
        private bool _serialNumberCheckMode = false;
        /// <summary>
        /// Text read from config.xml and appended to every rm_report command, so a value of 10
        /// sends rm_report 10. It keeps the default 0 when the read throws before the assignment.
        /// </summary>
        private string nReportLog = "0";

        /// <summary>
        /// Host callbacks, all six stored only by the first constructor. With the other
        /// constructors they stay null, and only the serial-number check is tested for null before
        /// it is called.
        /// </summary>
        private SaveNewConfigurationDelegate _saveNewConfigurationDelegate;
        private GetConfigurationDelegate _getConfigurationDelegate;
        private SaveConfigurationStatusDelegate _saveConfigurationStatusDelegate;
        private CheckSerialNumberByInstallationID _checkSerialNumberByInstallationID;
        private GetTimeSyncDelegate _getTimeSyncDelegate;
        private MergeConfigFiles _mergeConfigFilesDelegate;

        /// <summary>
        /// Reports whether startListening last succeeded in posting an accept and endListening has
        /// not run since.
        /// </summary>
        public bool listeningOn
        {
            get
            {
                return listeningOn_;
            }
        }

        /// <summary>
        /// Reads listener settings from config.xml beside the executing assembly and the advertised
        /// address from business.xml. It stores the host callbacks and, when enabled, starts
        /// accepting at once. Any exception, for example a non-numeric listen_port, is logged and
        /// swallowed, so the object is still built but with later fields unset and not listening.
        /// </summary>
        public EthernetServer(SaveNewConfigurationDelegate saveNewConfigurationDelegate, GetConfigurationDelegate getConfigurationDelegate, SaveConfigurationStatusDelegate saveConfigurationStatusDelegate, CheckSerialNumberByInstallationID checkSerialNumberByInstallationID, GetTimeSyncDelegate getTimeSyncDelegate, MergeConfigFiles mergeConfigFilesDelegate)
        {
            XMLFileManager configXML = null;
            try
            {
                // Directory of the first module of the executing assembly, so the XML files are
                // found beside the binary whatever the process working directory is.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                configXML = new XMLFileManager(Path.Combine(path, ".\\config.xml"));

                //aggiorno variabile temporeport
                nReportLog = configXML.XMLFileReader("SERVER_CONFIG", "no_events_report", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: report n: " + nReportLog + "\n");

                //leggo in_enabled
                string in_enabled = configXML.XMLFileReader("IP", "in_enabled", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: in_enabled: " + in_enabled + "\n");

                string listen_port = configXML.XMLFileReader("IP", "listen_port", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: listen_port: " + listen_port + "\n");

                string ipadd = null;
                
                //leggo file di configurazione
                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                configXML = new XMLFileManager(Path.Combine(path, ".\\business.xml"));
                
                try
                {
                    // When business.xml has no readable SERVER ip, the catch falls back to the
                    // local host lookup. The value only feeds ConnectElement and the log; it does
                    // not choose the bind address.
                    ipadd = configXML.XMLFileReader("SERVER", "ip", 0);
                }
                catch (System.Exception)
                {
                    ipadd = getLocalHostIPAdd().ToString();
                }
                
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: ipAdd:" + ipadd + "\n");

                // int.Parse throws on an empty or non-numeric listen_port. That jumps to the outer
                // catch before any delegate is stored and before listening starts.
                connectionData = new ConnectElement(ipadd, int.Parse(listen_port), "");
                _saveNewConfigurationDelegate = saveNewConfigurationDelegate;
                _getConfigurationDelegate = getConfigurationDelegate;
                _saveConfigurationStatusDelegate = saveConfigurationStatusDelegate;
                _checkSerialNumberByInstallationID = checkSerialNumberByInstallationID;
                _getTimeSyncDelegate = getTimeSyncDelegate;
                _mergeConfigFilesDelegate = mergeConfigFilesDelegate;
                // Only the exact text 1 enables listening. Any other value, including an empty
                // string, leaves the server built but idle until startListening is called.
                if (in_enabled == "1")
                {
                    startListening();
                }
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.EthernetServer: " + e.Message + "\n");
                Console.WriteLine(e.Message);
            }
            finally
            {
                // Runs whether construction succeeded or not. The null check covers a failure
                // before the first XMLFileManager was created.
                if (configXML != null)
                    configXML.removeAll();
            }
        }

        /// <summary>
        /// Builds a server around an explicit address, port and password without reading the IP
        /// section and without listening. Only no_events_report is taken from config.xml, and the
        /// host callbacks stay null.
        /// </summary>
        public EthernetServer(string seAddress, int sePort, string sePassword)
        {
            XMLFileManager configXML = null;
            try
            {
                // Assigned before config.xml is opened, so the connection data is kept even when
                // that file cannot be read.
                connectionData = new ConnectElement(seAddress, sePort, sePassword);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: seAddress:" + seAddress + "\n");
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: sePort" + sePort.ToString() + "\n");
                //aggiorno variabile temporeport
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                configXML = new XMLFileManager(Path.Combine(path, ".\\config.xml"));

                //aggiorno variabile temporeport
                nReportLog = configXML.XMLFileReader("SERVER_CONFIG", "no_events_report", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: report n: " + nReportLog + "\n");
            }
            catch (Exception ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.ethernetServer: " + ex.Message + "\n");
                Console.WriteLine(ex.Message);
            }

            finally
            {
                if (configXML != null)
                {
                    configXML.removeAll();
                }
            }
        }

        /// <summary>
        /// Follows the same settings path as the first constructor, except that the address always
        /// comes from the local host lookup and no host callbacks are stored.
        /// </summary>
        public EthernetServer()
        {
            XMLFileManager configXML = null;
            try
            {
                //aggiorno variabile temporeport
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                configXML = new XMLFileManager(Path.Combine(path, ".\\config.xml"));

                //aggiorno variabile temporeport
                nReportLog = configXML.XMLFileReader("SERVER_CONFIG", "no_events_report", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: report n: " + nReportLog + "\n");

                //leggo in_enabled
                string in_enabled = configXML.XMLFileReader("IP", "in_enabled", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: in_enabled: " + in_enabled + "\n");

                string listen_port = configXML.XMLFileReader("IP", "listen_port", 0);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: listen_port: " + listen_port + "\n");

                // Get host name
                string ipadd = getLocalHostIPAdd().ToString();
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: ipAdd:" + ipadd + "\n");

                connectionData = new ConnectElement(ipadd, int.Parse(listen_port), "");

                if (in_enabled == "1")
                {
                    startListening();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.EthernetServer: " + ex.Message + "\n");
                Console.WriteLine(ex.Message);
            }
            finally
            {
                if (configXML != null)
                    configXML.removeAll();
            }
        }


        /// <summary>
        /// Resolves this machine's host name and returns the last address in the resolver's list.
        /// Which entry that is depends on the resolver's order, and it may be an IPv6 address. An
        /// empty list throws IndexOutOfRangeException, which the constructors catch and log.
        /// </summary>
        private IPAddress getLocalHostIPAdd()
        {
            string strHostName = System.Net.Dns.GetHostName();
            IPAddress[] addresslist = System.Net.Dns.GetHostAddresses(strHostName);
            return addresslist[addresslist.Length - 1];
        }
        ~EthernetServer()
        {

        }

        /// <summary>
        /// Creates and binds the listening socket only on the first call or after endListening has
        /// cleared it. Each call then posts one BeginAccept, and OnClientConnect keeps the accept
        /// loop going. Returns true once an accept is pending. Returns false, with listeningOn
        /// cleared, when binding or listening fails, for instance because the port is in use.
        /// </summary>
        public bool startListening()
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer: Start Listening");
                if (server == null)
                {
                    server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // IPAddress.Any accepts connections on every IPv4 interface, so the address in
                    // connectionData plays no part in binding.
                    IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, connectionData.Port);
                    server.Bind(localEndPoint);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: Start Listening:" + connectionData.Port.ToString() + "\n");
                    server.Listen(MAX_INCOMING_CONNECTION);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: Start Listening: Listening status\n");
                }
                // The listening socket is passed as state, although OnClientConnect reads the
                // server field directly.
                server.BeginAccept(new AsyncCallback(OnClientConnect), server);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: Start Listening: Listening BeginAccept\n");
                listeningOn_ = true;
                return true;
            }
            catch (SocketException se)
            {
                Console.WriteLine("Unable to connect to server. \n" + se.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.startListening: Unable to connect to server. \n" + se.Message);
                listeningOn_ = false;
                return false;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer.StartListening:" + e.Message);
                Console.WriteLine(e.Message);
                listeningOn_ = false;
                return false;
            }
        }
        #region Servizi



        /// <summary>
        /// Completes one accept and re-arms the next accept first, so other controllers can connect
        /// while this one is served. It then starts a pending-mode receive on the new socket. When
        /// the listening socket has been closed or cleared, the exception from EndAccept or
        /// BeginAccept is logged and no further accept is posted, which ends the loop.
        /// </summary>
        private void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnClientConnect\n");
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                Console.WriteLine("OnClientConnect thread id: " + threadId);
                System.Threading.Thread currentThread = System.Threading.Thread.CurrentThread;
                Console.WriteLine("ConnectCallback Thread State:" + currentThread.ThreadState);

                Console.WriteLine("A Thread ID: " + AppDomain.GetCurrentThreadId());

                Socket newsock = null;
                try
                {
                    // If EndAccept throws, the inner catch only logs it, and execution continues
                    // with newsock still null.
                    newsock = server.EndAccept(asyn);
                }
                catch (Exception e)
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer: OnClientConnection: EndAccept: Unable to accept the IP." + e.Message);
                }

                //Waits for another CLIENT to connect
                server.BeginAccept(new AsyncCallback(OnClientConnect), null);
                //Waits for data from the connected clients
                WaitForData(newsock, "");


            }
            catch (ObjectDisposedException)
            {
                System.Diagnostics.Debugger.Log(0, "1", "\n OnClientConnection: Socket has been closed\n");
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "\n EthernetServer.OnClientConnection: Socket has been closed\n");
            }
            catch (SocketException se)
            {
                Console.WriteLine("Unable to connect to server. \n" + se.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.OnClientConnection: Unable to connect to server. \n" + se.Message);

            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to connect to server. \n" + e.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.OnClientConnection: Unable to connect to server. \n" + e.Message);
            }
        }

        /// <summary>
        /// Re-arms reception for an ongoing session after a handled message. A new SocketPacket
        /// built from spk receives the bytes and becomes the callback state, so the next
        /// OnDataReceived sees whatever session fields that constructor carries over. The receive
        /// itself is posted on spk's socket.
        /// </summary>
        private void WaitForData(SocketPacket spk)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: WaitForData\n");

            SocketPacket theSocPkt = new SocketPacket(spk);

            // Receives into the new packet's own buffer, so the handler that just ran can no
            // longer see its bytes overwritten.
            spk.m_currentSocket.BeginReceive(theSocPkt.dataBufferRec, 0, theSocPkt.dataBufferRec.Length, SocketFlags.None,
                                            new AsyncCallback(OnDataReceived), theSocPkt);
        }
        /// <summary>
        /// Starts a fresh session for a newly accepted socket. The packet begins in pending mode
        /// with the given command, which is empty when called from OnClientConnect, so the first
        /// message is treated as the panel's opening request.
        /// </summary>
        private void WaitForData(Socket soc, string command)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: WaitForData\n");
            Console.WriteLine("AAAA Thread ID: " + AppDomain.GetCurrentThreadId());
            SocketPacket theSocPkt = new SocketPacket(soc);
            theSocPkt.command = command;
            theSocPkt.serverReceiveMode = ServerReceiveMode.pending;
            soc.BeginReceive(theSocPkt.dataBufferRec, 0, theSocPkt.dataBufferRec.Length, SocketFlags.None,
                                     new AsyncCallback(OnDataReceived), theSocPkt);
        }

        /// <summary>
        /// Blocking read used inside handlers after a ymodem transfer to pick up the panel's
        /// follow-up reply. It makes one Receive call of at most 1024 bytes with a 30 second
        /// timeout, so a reply split across TCP segments returns only its first part. A timeout
        /// surfaces as SocketException. The bytes are decoded as ISO-8859-1 and then passed through
        /// cryRClSP.
        /// </summary>
        private String receiveData(SocketPacket sktPkt)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: receiveData\n");
                byte[] buffer = new byte[1024];
                sktPkt.m_currentSocket.ReceiveTimeout = 30 * 1000;//30 second timeout
                int recv = sktPkt.m_currentSocket.Receive(buffer, buffer.Length, SocketFlags.None);
                // ISO-8859-1 maps each byte to exactly one char, so msg.Length equals recv and the
                // cipher call covers exactly the received bytes.
                string msg = Encoding.GetEncoding("iso-8859-1").GetString(buffer, 0, recv);
                sktPkt.cryRClSP.crypto_rc4(ref msg, ref msg, msg.Length);
                return msg;
            }
            catch (System.Net.Sockets.SocketException sockEx)
            {
                // Both catches log and rethrow, leaving the calling handler to turn the failure
                // into a report code or a closed session.
                Console.WriteLine(sockEx.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.ReceiveData: " + sockEx.Message);
                throw sockEx;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.ReceiveData: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Frames, encrypts and sends one server command synchronously, returning the byte count
        /// from Send. Commands that checkCommand recognises are wrapped as 0x01, pwd, an ampersand,
        /// the wire command and a carriage return. Unknown ones (negative result) are encrypted and
        /// sent exactly as passed. Afterwards the first word of command is kept in sktPack.command,
        /// which is how OnDataReceived decides how to read the next reply.
        /// </summary>
        private int sendData(string command, SocketPacket sktPack)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: sendData\n");
                string mesg = command;
                // checkCommand gets the full text, arguments included, for example rm_report 10.
                // The cast to commandGroup is only relied on when the value is zero or more.
                int iresult = checkCommand(command);
                commandGroup groupCommand = (commandGroup)iresult;
                if (iresult >= 0)
                {
                    string sub = "";
                    if (groupCommand == commandGroup.settime || groupCommand == commandGroup.rm_complete)
                    {
                        // Seconds from a fixed epoch to the local clock, truncated by the int
                        // cast. For example, 1000.9 elapsed seconds become a suffix of a space
                        // followed by 1000.
                        sub = " " + ((int)((DateTime.Now - DateTime.Parse("1/1/2000")).TotalSeconds)).ToString();
                        //es. 1000543
                    }
                    else if (groupCommand == commandGroup.rm_next_report)
                    {
                        //assigning value to duedate variable
                        sktPack.dueDate = updDDNxtRep(sktPack.dueDate, sktPack.freqNextRp);
                        // dueDate has just been advanced by updDDNxtRep using freqNextRp. The new
                        // due date, again as seconds from the epoch, is sent now, and the
                        // rm_next_report reply handler later stores it with updateDueDate.
                        TimeSpan now = sktPack.dueDate - DateTime.Parse("1/1/2000");
                        sub = " " + ((int)now.TotalSeconds).ToString();
                    }

                    // The four info_ commands share one wire command, info, but sktPack.command
                    // still keeps the specific name. For example, info_time is stored, so the
                    // reply reaches the info_time handler.
                    if (command.Equals("info_sn") || command.Equals("info_time") || command.Equals("info_deviceid") || command.Equals("info_firmware_version"))
                    {
                        mesg = "\x01" + sktPack.pwd + "&info" + sub + "\x0d";
                    }
                    else if (command.Equals("upload"))
                    {
                        // The upload always names signet.cfg on the panel side. The local content
                        // comes from sktPack.fileName, which receiveComResponse reads when the
                        // reply arrives.
                        mesg = "\x01" + sktPack.pwd + "&" + command + " signet.cfg" + sub + "\x0d";
                    }
                    else if (command.Equals("download_to_merge"))
                    {
                        // download_to_merge goes out as a plain download. Only the stored command
                        // word tells the handlers that the result feeds a merge.
                        mesg = "\x01" + sktPack.pwd + "&download" + sub + "\x0d";
                    }
                    else
                    {
                        // Example: with pwd P and command rm_report 10, the message is 0x01,
                        // P&rm_report 10, then a carriage return.
                        mesg = "\x01" + sktPack.pwd + "&" + command + sub + "\x0d";
                    }
                }
                
                // Encryption covers the whole framed string, delimiters included, before it is
                // turned into bytes with the same one-byte-per-char encoding used on receive.
                sktPack.cryTClSP.crypto_rc4(ref mesg, ref mesg, mesg.Length);
                Byte[] byteDateLine = Encoding.GetEncoding("iso-8859-1").GetBytes(mesg);
                if (sktPack.m_currentSocket == null)
                {
                    throw new Exception("there isn't Connection");
                }
                sktPack.m_currentSocket.SendTimeout = 30 * 1000;//30 sec timeout
                int bytesSent = sktPack.m_currentSocket.Send(byteDateLine, byteDateLine.Length, SocketFlags.None);
                
                //initializing a command variable with sending command minus its values
                sktPack.command = command.Split(' ')[0];
                return bytesSent;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.sendData:" + e.Message);
                // Clearing command on failure stops the next reply from being routed as if this
                // command had been sent. The exception is rethrown to the handler.
                sktPack.command = "";
                throw e;
            }
        }

        /// <summary>
        /// Sends the ps_complete command that ends a configuration exchange. Callers pass type 1 in
        /// the upload and merge flows, 2 for panel download requests and rejected upload requests,
        /// and 3 for the serial-number test. result is the outcome code, and the time field carries
        /// configTime only when result is 0. Example: type 2, result 3 gives ps_complete 2 3 0;
        /// type 1, result 0, time T gives ps_complete 1 0 T.
        /// </summary>
        private int sendDataPS_Complete(string command, SocketPacket sktPack, int type, int result, string configTime)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: sendData\n");
                string mesg = command;
                if (result == 0)
                {
                    mesg = "\x01" + sktPack.pwd + "&ps_complete " + type + " " + result + " " + configTime + "\x0d";
                }
                else
                {
                    mesg = "\x01" + sktPack.pwd + "&ps_complete " + type + " " + result + " 0\x0d";
                }

                // Uses the same transmit cipher as sendData, so both send paths share the
                // session's outgoing cipher state in call order.
                sktPack.cryTClSP.crypto_rc4(ref mesg, ref mesg, mesg.Length);
                Byte[] byteDateLine = Encoding.GetEncoding("iso-8859-1").GetBytes(mesg);
                if (sktPack.m_currentSocket == null)
                {
                    throw new Exception("there isn't Connection");
                }
                sktPack.m_currentSocket.SendTimeout = 30 * 1000;//30 sec timeout
                int bytesSent = sktPack.m_currentSocket.Send(byteDateLine, byteDateLine.Length, SocketFlags.None);
                // Every call site passes ps_complete as command. The session's command therefore
                // becomes ps_complete, and the panel's acknowledgement reaches the ps_complete
                // cases, which close the socket.
                sktPack.command = command.Split(' ')[0];
                return bytesSent;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.sendDataPS_Complete:" + e.Message);
                sktPack.command = "";
                throw e;
            }
        }


        /// <summary>
        /// Interprets the panel's first reply to the last command and performs any bulk transfer it
        /// announces. An error RESULT ID returns the reply untouched. Otherwise, depending on the
        /// stored command word, it receives data with ymodem, uploads the session file, or does
        /// nothing more. Transfers run synchronously on the receive callback thread. The return
        /// value is the reply text, the decompressed report, or upload OK.
        /// </summary>
        private string receiveComResponse(SocketPacket socketPkt, string dataReceived)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: receiveComResponse\n");

            string sRx = dataReceived;
            Console.Write(sRx + "\n");
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: receiveComResponse: " + sRx + "\n");
            checkPannelResp cPResp = new checkPannelResp();

            // readXmlAtt yields an empty string when the reply has no RESULT element with an ID,
            // and that case continues like success.
            string pResultResp = cPResp.readXmlAtt(sRx, "RESULT", "ID");
            //NO string because we cant find RESULT with ID attribute

            if (!pResultResp.Equals("0") && !pResultResp.Equals(""))
            {
                // int.Parse throws FormatException on a non-numeric ID, and that exception reaches
                // the calling handler's catch.
                int pResultInt = int.Parse(pResultResp);
                string errorString;
                // The switch only picks text for the log; codes not listed log an empty
                // description. Example: ID 2021 logs Bad password provided, and the raw reply is
                // returned so the caller can record the code.
                switch (pResultInt)
                {
                    case 1005:
                        errorString = "Socket connection lost";
                        break;
                    case 1006:
                        errorString = "Socket connection closed";
                        break;
                    case 1007:
                        errorString = "Modem carrier lost lost";
                        break;
                    case 1008:
                        errorString = "Command times out";
                        break;
                    case 1012:
                        errorString = "Unable to open destination file";
                        break;
                    case 1013:
                        errorString = "Y-Modem transmission failed (PC-side)";
                        break;
                    case 2001:
                        errorString = "Not in Engineer mode";
                        break;
                    case 2009:
                        errorString = "Could not allocate memory";
                        break;
                    case 2019:
                        errorString = "PC accessed disabled at controller";
                        break;
                    case 2020:
                        errorString = "Engineer access not allowed at controller";
                        break;
                    case 2021:
                        errorString = "Bad password provided";
                        break;
                    case 2031:
                        errorString = "File reception failed (controller side)";
                        break;
                    case 2032:
                        errorString = "File transmission failed (controller side)";
                        break;
                    case 2033:
                        errorString = "configuration file invalid";
                        break;
                    default:
                        errorString = "";
                        break;
                }
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u, "ethernetServer: receiveComResponse: " + errorString + " \n");
                return sRx;
            }

            string infoResp = "";
            // Routing uses the command word last stored by sendData, not anything contained in the
            // reply.
            commandGroup iresult = (commandGroup)checkCommand(socketPkt.command);
            switch (iresult)
            {
                case commandGroup.status:
                case commandGroup.output_status:
                case commandGroup.zone_status:
                case commandGroup.download:
                case commandGroup.rm_report:
                case commandGroup.download_to_merge:
                    //initializing ymodem variable
                    if (socketPkt.ymodemSP == null)
                    {
                        // The ymodem object is created once per session and re-initialised for
                        // receiving on later transfers. An upload followed by a download on the
                        // same connection therefore reuses it with the current cipher objects.
                        socketPkt.ymodemSP = new ymodem(socketPkt.m_currentSocket, ref socketPkt.cryTClSP, ref socketPkt.cryRClSP);
                    }
                    else
                    {
                        socketPkt.ymodemSP.ymodem_init_rx(ref socketPkt.cryTClSP, ref socketPkt.cryRClSP);
                    }
                    // Sends the receiver's start request before polling, as the receiving side
                    // does in YMODEM.
                    socketPkt.ymodemSP.ymodem_send_c();

                    //ymodem is ready true (OK), false (Failed)
                    int rxResult = 0;
                    // ymodemTask is polled until it returns a non-zero value; this thread is
                    // blocked for the whole transfer. 1 means the transfer completed, and any
                    // other non-zero value is treated as failure.
                    while (rxResult == 0)
                    {
                        rxResult = socketPkt.ymodemSP.ymodemTask();
                    }
                    // After a successful transfer, receiveData also consumes the panel's closing
                    // reply from the socket. That text stays in the local infoResp, while the
                    // method returns sRx.
                    if (rxResult == 1)
                    {
                        //ymodem tx/rx OK
                        byte[] rx = new byte[1024];
                        // Copies the payload into rx from offset 0. For download and
                        // download_to_merge the data is left in ymodemSP, so later handlers can
                        // fetch it with getData() and write it to disk.
                        socketPkt.ymodemSP.getData(ref rx, 0);
                        switch (iresult)
                        {
                            case commandGroup.download:
                            case commandGroup.download_to_merge:
                                break;
                            default:
                                // For report and status replies, the first four bytes carry the
                                // uncompressed length, read by net_net2hl_. The compressed data
                                // follows from offset 4.
                                uint netlengData = net_net2hl_(rx);

                                //initializing lzo_decompress variable
                                int lzoPack = (-2);
                                // One byte larger than the announced length, so the zero written
                                // after decompression fits even when the output fills that length.
                                // With a length of 500, the array has 501 bytes and the terminator
                                // lands at most at index 500.
                                byte[] lzoByteArray = new byte[netlengData + 1];
                                int lzoOutLaenge = 0;
                                socketPkt.ymodemSP.getData(ref rx, 4);
                                // The compressed length is the transferred length minus the
                                // four-byte header. lzoPack receives the status code, which is
                                // only logged.
                                lzoPack = lzo_decompress(rx,
                                            socketPkt.ymodemSP.getLengData() - 4,
                                            lzoByteArray,
                                            ref lzoOutLaenge);
                                lzoByteArray[lzoOutLaenge] = 0x00;
                                Console.WriteLine("lzo_decompress->" + lzoPack);
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: receiveComResponse: lzo_decompress->" + lzoPack + "\n");
                                // sRx becomes the decompressed text, so the caller sees the report
                                // rather than the original reply.
                                sRx = Encoding.GetEncoding("iso-8859-1").GetString(lzoByteArray, 0, lzoOutLaenge);
                                break;
                        }


                        //get response
                        infoResp = receiveData(socketPkt);
                    }
                    else
                    {
                        // On failure the panel's follow-up reply is read first and carried in the
                        // ymodemException. OnDataReceived records that exception as 3007 in remote
                        // maintenance mode, while the transfer modes catch it themselves and close
                        // the socket.
                        infoResp = receiveData(socketPkt);
                        throw new ymodemException(infoResp);
                    }
                    break;
                // Uploads the session's file. The whole file is read into datafile and sent with
                // ymodem, reusing the session's ymodem object when one exists.
                case commandGroup.upload:
                    string datafile = "";


                    //read in the file and upload it
                    if (checkPath(socketPkt.fileName))
                    {
                        ReadFile(socketPkt.fileName, -1, ref datafile);
                    }
                    else
                    {
                        // A path rejected by checkPath aborts the upload with an exception before
                        // any transfer starts.
                        throw new Exception("ERROR Path file: " + socketPkt.fileName);
                    }

                    //initializing ymodem variable
                    if (socketPkt.ymodemSP == null)
                    {
                        socketPkt.ymodemSP = new ymodem(socketPkt.m_currentSocket, ref socketPkt.cryTClSP, ref socketPkt.cryRClSP, datafile, "", 0);
                    }
                    else
                    {
                        socketPkt.ymodemSP.ymodem_init_tx(ref socketPkt.cryTClSP, ref socketPkt.cryRClSP, datafile, "", 0);
                    }
                    //ymodem is ready true (OK), false (Failed)
                    int txResult = 0;
                    // As on receive, the loop blocks until ymodemTask reports completion (1) or
                    // failure (any other non-zero value).
                    while (txResult == 0)
                    {
                        txResult = socketPkt.ymodemSP.ymodemTask();
                    }
                    if (txResult == 1)
                    {
                        //ymodem tx/rx OK
                        Console.WriteLine("upload OK");
                        Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient:SocketSendReceive upload OK \n");
                        // This exact text is what the upload handlers test with Contains to decide
                        // whether to call the save-status delegate.
                        sRx = "upload OK";
                        //get response
                        infoResp = receiveData(socketPkt);
                    }
                    else
                    {
                        infoResp = receiveData(socketPkt);
                        throw new ymodemException(infoResp);
                    }
                    break;
                // Replies to plain commands need no further transfer, and the reply is returned
                // unchanged.
                case commandGroup.info_time:
                case commandGroup.info_sn:
                case commandGroup.settime:
                case commandGroup.rm_complete:
                case commandGroup.rm_next_report:
                case commandGroup.ps_complete:
                case commandGroup.info_deviceid:
                case commandGroup.info_firmware_version:
                    break;
                default:
                    Console.WriteLine("check the command!");
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: receiveComResponse: check the command!\n");
                    break;
            }
            return sRx;
        }

        /// <summary>
        /// Receive callback that drives each session's state machine. It decrypts the bytes, then
        /// dispatches on serverReceiveMode and, within each mode, on the last command word sent.
        /// Each handler either sends the next command and breaks, so WaitForData re-arms the
        /// receive, or closes the socket and returns. Failures are mapped to report codes: 3007 for
        /// ymodem, 3005 for socket errors, 3000 for anything else, and 3004 for a closed
        /// connection. The finally block writes these codes against rmID.
        /// </summary>
        private void OnDataReceived(IAsyncResult asyn)
        {
            SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
            string recordError = "";
			string infoResp = "";
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnDataReceived\n");
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                Console.WriteLine("TOP OnDataReceived thread id: " + threadId);
                // EndReceive returns the number of bytes read; zero means the peer closed its
                // side.
                int iRx = theSockId.m_currentSocket.EndReceive(asyn);

                if (iRx < 1)
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnDataReceived  iRx < 1\n");

                    // The last command word decides how the lost connection is recorded. rm_report
                    // adds a failed service report, the three file-transfer commands record
                    // nothing, and any other command updates the last report with 3004.
                    commandGroup lastCommand = (commandGroup)checkCommand(theSockId.command);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnDataReceived  lastCommand: " + lastCommand.ToString());
                    if(lastCommand != commandGroup.nullCmdIn)
                    {
                        //save report
                        recordError = "3004";
                        AccessManage accMan = new AccessManage();
                        switch (lastCommand)
                        {
                            case commandGroup.rm_report:
                                accMan.insertServiceReport(int.Parse(theSockId.rmID), "", 99, recordError);
                                break;
                            case commandGroup.upload: break;
                            case commandGroup.download: break;
                            case commandGroup.download_to_merge: break;
                            default:
                                accMan.updateLastReport(int.Parse(theSockId.rmID), recordError);
                                break;
                        }
                        // Cleared so the finally block does not record the same failure a second
                        // time.
                        recordError = "";
                    }
                    // The socket is closed and no new receive is posted, which ends the session.
                    theSockId.m_currentSocket.Close();
                }
                else
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnDataReceived  iRx < 1\n");
                    byte[] byteData = theSockId.dataBufferRec;

                    // The buffer can be longer than the message, so only the iRx bytes written by
                    // this receive are decoded before decryption.
                    string msg = Encoding.GetEncoding("iso-8859-1").GetString(byteData, 0, iRx);
                    theSockId.cryRClSP.crypto_rc4(ref msg, ref msg, msg.Length);
                    // infoResp starts as the decrypted message with a line break added. Handlers
                    // that call receiveComResponse replace it, while the Test mode branch and the
                    // rm_next_report log line use this value.
                    infoResp = msg + "\r\n";
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: OnDataReceived  data rx'd: " + infoResp);

                    checkPannelResp checkPResp = new checkPannelResp();
                    int id = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    Console.WriteLine("OnDataReceived thread id: " + id);

                    // A new connection is in pending mode until its first request sets the mode.
                    // No later handler changes that mode, so it stays fixed for the session.
                    switch (theSockId.serverReceiveMode)
                    {
                        case ServerReceiveMode.pending:
                            //start receive with empty command
                            //aspetto la richiesta dal panel, tramite la sintassi "REMOTEMINFO".
                            if (msg.Contains("REMOTEMINFO"))
                            {
                                theSockId.serverReceiveMode = ServerReceiveMode.remoteMaintenance;
                                // INSTALLATION_ID must be numeric. int.Parse throws otherwise, and
                                // the outer catch records 3000.
                                string installID = checkPResp.readXmlAtt(msg, "REMOTEMINFO", "INSTALLATION_ID");
                                theSockId.panelId = int.Parse(installID);
                                AccessManage paramAccMan = new AccessManage();
                                paramAccMan.readParam(int.Parse(installID));
                                // Installations without RMEnable equal to 1 are dropped here. The
                                // method returns before WaitForData, so nothing more is read from
                                // this connection.
                                if (paramAccMan.installParam.RMEnable != 1)
                                {
                                    return;
                                }

                                Console.WriteLine(msg);
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: " + msg + "\n");
                                
                                //get password for rm communication
                                string pwd = "";
                                if (paramAccMan.installParam != null)
                                {
                                    pwd = paramAccMan.installParam.Password;
                                }
                                else
                                {
                                    return;
                                }

                                //adding to session data (SocketPacket class) RM parameters taken from db as rmID, pwd
                                theSockId.dataBufferRec = new byte[1024];//reset
                                // rmID is the key for every AccessManage call in this session,
                                // including the error records in the finally block.
                                theSockId.rmID = installID;
                                theSockId.pwd = pwd;
                                // Frequency and due date are copied only when the database holds
                                // usable values: a frequency that is not negative and a due date
                                // other than DateTime.MinValue. Otherwise updDDNxtRep works from
                                // whatever the SocketPacket already holds.
                                if (paramAccMan.installParam.Frequency >= 0)
                                {
                                    theSockId.freqNextRp = paramAccMan.installParam.Frequency;
                                }
                                if (paramAccMan.installParam.ServiceReportDueDate != DateTime.MinValue)
                                {
                                    theSockId.dueDate = paramAccMan.installParam.ServiceReportDueDate;
                                }
                                //executes the request
                                sendData("rm_report " + nReportLog, theSockId);
                                // With the command now rm_report, the panel's next message goes to
                                // the rm_report case of remote maintenance mode.
                                Console.WriteLine("rm_report Command\n");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: rm_report Command\n");
                            }else if (msg.Contains("OPERATION=\"1\""))
                            {
                                //The controller has sent a config upload request.
                                int id2 = System.Threading.Thread.CurrentThread.ManagedThreadId;
                                string thrid = id2.ToString();
                                // OPERATION 1 means the panel asks for a configuration. The target
                                // file name combines the installation id with DateTime.Now.Ticks
                                // so repeated requests get distinct files, for example config42_
                                // followed by the tick count and .cfg in the Configurations folder
                                // beside the assembly.
                                string installID = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "INSTALLATION_ID");
                                String serialNumber = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "SN");
                                theSockId.fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\config" + installID + "_" + DateTime.Now.Ticks.ToString() + ".cfg";
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: upload request (1), instId:" + installID + "\n");
                                theSockId.panelId = int.Parse(installID);
                                theSockId.dataBufferRec = new byte[1024];//reset
                                // pwd holds the fixed text xxx unless a later step copies
                                // tempPassword into it.
                                theSockId.pwd = "xxx";
                                StringBuilder tempPassword = new StringBuilder("");
                                // A result of 0 means the installation id and serial number match,
                                // and tempPassword then holds the password used to frame further
                                // commands.
                                int iSerNumCheckResult = _checkSerialNumberByInstallationID(installID, serialNumber, tempPassword);
                                if (iSerNumCheckResult == 0)
                                {
                                    //get keep flag
                                    ushort kFlag = 0;
                                    string kFlagString = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "KEEP");
                                    try
                                    {
                                        // KEEP selects the flow. A missing or non-numeric value
                                        // falls to 0 through the catch and gives a plain upload.
                                        // Any other number starts the merge flow, which first
                                        // downloads the panel's current configuration.
                                        kFlag = ushort.Parse(kFlagString);
                                    }
                                    catch
                                    {
                                        kFlag = 0;
                                    }
                                    theSockId.keep = kFlag;

                                    if (kFlag == 0)
                                    { 
                                        // Upload mode routes the following replies: upload,
                                        // info_time, an optional settime, download, then
                                        // ps_complete.
                                        theSockId.serverReceiveMode = ServerReceiveMode.Upload;
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: upload request, instId:" + installID + "Keep flag clear, just download config\n");

                                        // The second argument is the path the configuration is to
                                        // be written to. The upload command, framed with the real
                                        // password, is sent only when this returns true.
                                        if (_getConfigurationDelegate(theSockId.panelId, theSockId.fileName))
                                        {
                                            theSockId.pwd = tempPassword.ToString();
                                            sendData("upload", theSockId);
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: issue upload Command to panel as serial number matched\n");
                                        }
                                        else
                                        {
                                            //send failure to controller before disconnecting
                                            iSerNumCheckResult = 3;
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u, "ethernetServer: OnDataReceived: Cannot issue upload Command to panel failed to build configuration file.\n");
                                            // Result 3 is reported when the configuration file
                                            // could not be built, and the session then waits for
                                            // the panel's acknowledgement.
                                            sendDataPS_Complete("ps_complete", theSockId, 2, iSerNumCheckResult, "0");
                                        }
                                    }
                                    else
                                    {
                                        theSockId.serverReceiveMode = ServerReceiveMode.UploadMerge;
                                        theSockId.pwd = tempPassword.ToString();
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: upload request, instId:" + installID + "Keep flag set, upload, merge & download config\n");
                                        // The merge flow works on a download-prefixed file. The
                                        // panel's current configuration is saved there, merged in
                                        // place, uploaded from the same path and finally read back
                                        // to it.
                                        theSockId.fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\download" + installID + "_" + DateTime.Now.Ticks.ToString() + ".cfg";
                                        // Goes out as a plain download on the wire. The stored
                                        // word download_to_merge routes the reply to the
                                        // UploadMerge handler.
                                        sendData("download_to_merge", theSockId);
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: SEND download command as part of merge process" + installID + "\n");
                                    }
                                }
                                else
                                {
                                    // A non-zero check result is passed through unchanged as the
                                    // ps_complete result, with type 2.
                                    if(tempPassword != null)
                                    {
                                        theSockId.pwd = tempPassword.ToString();
                                    }
                                    else
                                    {
                                        theSockId.pwd = "";
                                    }
                                    //send failure to controller before disconnecting
                                    sendDataPS_Complete("ps_complete", theSockId, 2, iSerNumCheckResult, "0");
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u, "ethernetServer: OnDataReceived: Cannot issue upload Command to panel as serial number mismatched\n");
                                }
                            }if (msg.Contains("OPERATION=\"2\""))
                            {
                                //The controller a config download request.
                                theSockId.serverReceiveMode = ServerReceiveMode.Download;
                                // OPERATION 2 means the panel offers its configuration. This test
                                // is not joined with else to the branches above, so it is
                                // evaluated for every pending-mode message. The mode is set to
                                // Download before the serial check, so the acknowledgement of a
                                // rejection is also handled by the Download mode ps_complete case,
                                // which closes the socket.
                                int id2 = System.Threading.Thread.CurrentThread.ManagedThreadId;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived SETTING download mode save of file in thread id " + id2.ToString() + "\n");
                                string installID = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "INSTALLATION_ID");
                                String serialNumber = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "SN");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: download request (2), instId:" + installID + "\n");
                                theSockId.panelId = int.Parse(installID);
                                theSockId.dataBufferRec = new byte[1024];//reset
                                // Files for configurations coming from the panel use the download
                                // prefix with installation id and ticks, which keeps them apart
                                // from the config-prefixed files built for uploads.
                                theSockId.fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\download" + installID + "_" + DateTime.Now.Ticks.ToString() + ".cfg";
                                theSockId.pwd = "xxx";

                                //check serial number:
                                StringBuilder tempPassword = new StringBuilder("");
                                int iSerNumCheckResult = _checkSerialNumberByInstallationID(installID, serialNumber, tempPassword);
                                if (iSerNumCheckResult == 0)
                                {
                                    theSockId.pwd = tempPassword.ToString();
                                    // On a match, the download command starts the sequence
                                    // download, info_time, ps_complete that Download mode handles
                                    // below.
                                    sendData("download", theSockId);
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: issue download Command to panel as serial number matched, instId:" + installID + "\n");
                                }
                                else
                                {
                                    if (tempPassword != null)
                                    {
                                        theSockId.pwd = tempPassword.ToString();
                                    }
                                    else
                                    {
                                        theSockId.pwd = "";
                                    }
                                    //send failure to controller before disconnecting
                                    sendDataPS_Complete("ps_complete", theSockId, 2, iSerNumCheckResult, "0");
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Cannot issue download Command to panel as serial number mismatched, instId:" + installID + "\n");
                                }
                            }
                            if (msg.Contains("OPERATION=\"3\""))
                            {
                                //The controller is requesting serial number check.
                                //Password will be reported com back. No file transfer mode used
                                theSockId.serverReceiveMode = ServerReceiveMode.Test;
                                // OPERATION 3 only validates the installation id and serial
                                // number. No file is transferred, and the panel's acknowledgement
                                // of the ps_complete is handled by Test mode, which closes the
                                // connection.
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Panel test request for InstID and SerialNo validation.\n");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived rx'd data:" + msg + "\n");
                                String installID = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "INSTALLATION_ID");
                                String serialNumber = checkPResp.readXmlAtt(msg, "PARAMETER_SERVER_REQUEST", "SN");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Inst ID: " + installID + "\n");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived serial Num: " + serialNumber + "\n");
                                StringBuilder tempPassword = new StringBuilder("");//reset
                                int iSerNumCheckResult = 0;
                                // Unlike the other request types, this branch checks for a missing
                                // callback. The result then stays 0, so the panel is sent a
                                // success code.
                                if(_checkSerialNumberByInstallationID != null)
                                {
                                    iSerNumCheckResult = _checkSerialNumberByInstallationID(installID, serialNumber, tempPassword);
                                }
                                else
                                {
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived _checkSerialNumberByInstallationID is null \n");
                                }
                                
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived serialNum check ret code : " + iSerNumCheckResult + "\n");
                                if(tempPassword != null)
                                {
                                    theSockId.pwd = tempPassword.ToString();
                                }
                                else
                                {
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived serialNum was null : \n");
                                    theSockId.pwd = "";
                                }
                                
                                // Type 3 marks the test reply. The check result is sent as it is,
                                // and the password is whatever the check wrote, possibly empty.
                                sendDataPS_Complete("ps_complete", theSockId, 3, iSerNumCheckResult, "0");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Reply to panel test request\n");
                            }
                            // After any pending-mode request, break leads to WaitForData, so the
                            // session keeps reading in the mode just chosen.
                            break;
                        case ServerReceiveMode.remoteMaintenance:
                            // Remote maintenance replies are routed by the last command word:
                            // rm_report, then rm_next_report, then rm_complete, which closes the
                            // session.
                            commandGroup iresult = (commandGroup)checkCommand(theSockId.command);
                            AccessManage accMan = new AccessManage();
                            switch (iresult)
                            {
                                case commandGroup.rm_report:
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: rm_report ");
                                    // receiveComResponse fetches the report with ymodem and
                                    // returns its decompressed text, or returns the raw reply if
                                    // the panel reported an error.
                                    infoResp = receiveComResponse(theSockId, msg);

                                    // An INFO element with a TYPE attribute marks a report: it is
                                    // stored with status 5 and the next report is requested.
                                    // Without it, a non-zero RESULT ID is recorded as an error
                                    // with status 99, and the session stops without re-arming. A
                                    // reply matching neither case breaks and waits for more data.
                                    if (checkPResp.readXmlAtt(infoResp, "INFO", "TYPE") != "")
                                    {
                                        //record report
                                        accMan.insertServiceReport(int.Parse(theSockId.rmID), infoResp, 5, "0");
                                        //request next report
                                        sendData("rm_next_report", theSockId);
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: " + theSockId.command);
                                    }
                                    else if (checkPResp.readXmlAtt(infoResp, "RESULT", "ID") != "0" && checkPResp.readXmlAtt(infoResp, "RESULT", "ID") != "")
                                    {
                                        //new method for error handling
                                        theSockId.command = "";
                                        accMan.insertServiceReport(int.Parse(theSockId.rmID), "", 99, checkPResp.readXmlAtt(infoResp, "RESULT", "ID"));
                                        accMan.updateReportUpdate(int.Parse(theSockId.rmID), 99);
                                        accMan.updateTblInstallations(int.Parse(theSockId.rmID), 99);

                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: " + infoResp);
                                        return;
                                    }
                                    break;
                                case commandGroup.rm_next_report:
                                    // infoResp here is still the raw decrypted message, since this
                                    // case does not call receiveComResponse.
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: rm_next_report result: \n" + infoResp);

                                    //send rm_complete
                                    sendData("rm_complete", theSockId);
                                    // The due date stored next is the one sendData advanced when
                                    // rm_next_report was sent, so it is saved only after the panel
                                    // has answered that command.
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: rm_complete Command\n");

                                    //last update of next report
                                    accMan.updateDueDate(int.Parse(theSockId.rmID), theSockId.dueDate.ToString());
                                    break;
                                case commandGroup.rm_complete:
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: rm_complete result: \n" + infoResp);
                                    // An ID other than 0 counts as a failure, including the empty
                                    // ID of a reply without RESULT. The status then becomes 99 and
                                    // the code is written as the last report.
                                    int result = 5;//5 = OK, 99 = ERROR

                                    string resultRmComp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                    if (resultRmComp != "0")
                                    {
                                        result = 99;
                                        accMan.updateLastReport(int.Parse(theSockId.rmID), resultRmComp);
                                    }
                                    //upd value in rm_session
                                    accMan.updateReportUpdate(int.Parse(theSockId.rmID), result);
                                    accMan.updateTblInstallations(int.Parse(theSockId.rmID), result);

                                    theSockId.command = "nullCmdIn";

                                    //upd due date was here, but moved to rm_next_report
                                    theSockId.m_currentSocket.Close();
                                    return; //do not wait for additional data as we are closed
                                // An unexpected command word in this mode returns without
                                // re-arming the receive, so no further data is read.
                                default:
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.WARNING, 4u, "ethernetServer: OnDataReceived: unknown command: \n" + theSockId.command);
                                    return;
                            }
                            break;
                        case ServerReceiveMode.Download:
                            // In Download mode, the download reply carries the ymodem payload and
                            // info_time then supplies CFGTIME. The payload is written and saved
                            // only at that point, then ps_complete is sent, and its
                            // acknowledgement closes the session. Any exception, socket errors and
                            // ymodem failures included, is caught here: the socket is closed, the
                            // file removed, and no report code recorded.
                            commandGroup iresultDownload = (commandGroup)checkCommand(theSockId.command);
                            try
                            {
                                switch (iresultDownload)
                                {
                                    case commandGroup.download:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        string pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        int id2 = System.Threading.Thread.CurrentThread.ManagedThreadId;
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived in download mode save of file for thread id" + id2.ToString() + "\n");

                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE INFO COMMAND: \n" + theSockId.command);
                                        // configTime is cleared so that only the CFGTIME of the
                                        // coming info_time reply can be sent.
                                        theSockId.configTime = string.Empty;
                                        sendData("info_time", theSockId);
                                        break;

                                    case commandGroup.settime:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE RM_COMPLETE COMMAND: \n" + theSockId.command);
                                        sendDataPS_Complete("ps_complete", theSockId, 2, 0, theSockId.configTime);
                                        break;



                                    case commandGroup.info_time:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        {
                                            pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                            // The payload is written only when info_time succeeds.
                                            // info_time does no transfer of its own, so ymodemSP
                                            // still holds the configuration received for the
                                            // download command.
                                            if (pResultResp == "0")//connection ok
                                            {
                                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Sucessfull download\n");
                                                if (checkPath(theSockId.fileName))
                                                {
                                                    string configTime = checkPResp.readXmlAtt(infoResp, "INFO", "CFGTIME");
                                                    theSockId.configTime = configTime;
                                                    WriteFile(theSockId.fileName, theSockId.ymodemSP.getData());
                                                    // The delegate result is folded into a ps_complete
                                                    // code: true gives 0, false gives 3.
                                                    int success = _saveNewConfigurationDelegate(theSockId.panelId, theSockId.fileName, configTime) ? 0 : 3;
                                                    if (success == 0)
                                                    {
                                                        Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Panel initiated download saved to db: " + theSockId.fileName);
                                                    }
                                                    else
                                                    {
                                                        Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Panel initiated download save failed, issue PS_COMPLETE: " + theSockId.fileName);
                                                        sendDataPS_Complete("ps_complete", theSockId, 2, 3, "0");
                                                        // break leaves the switch and skips the success
                                                        // ps_complete below. The session then waits for the
                                                        // panel's acknowledgement of the failure reply.
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    sendDataPS_Complete("ps_complete", theSockId, 2, 3, "0");
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Download failed, error code" + pResultResp);
                                                sendDataPS_Complete("ps_complete", theSockId, 2, 3, "0");
                                                break;
                                            }
                                            //send command ps_complete
                                            sendDataPS_Complete("ps_complete", theSockId, 2, 0, theSockId.configTime);
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                        }
                                        break;
                                    case commandGroup.ps_complete:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: CLOSE SOCKET AFTER PS_COMPLETE REPLY: \n" + theSockId.command);

                                        // The acknowledgement of ps_complete ends the session. The
                                        // socket is closed, the local copy of the configuration is
                                        // removed, and no receive is re-armed.
                                        theSockId.m_currentSocket.Close();
                                        DeleteFileIfExists(theSockId.fileName);
                                        return; //do not wait for additional data as we are closed

                                    // Any other command word falls through to re-arming the
                                    // receive without sending anything.
                                    case commandGroup.rm_report:
                                    default:
                                        break;
                                }
                            }
                            catch (System.Exception exc)
                            {
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, 
                                    "ethernetServer: OnDataReceived Error parsing download sequence :  \n" + exc.ToString());
                                theSockId.m_currentSocket.Close();
                                DeleteFileIfExists(theSockId.fileName);
                                return; //do not wait for additional data as we are closed
                            }
                            break;
                        case ServerReceiveMode.Upload:
                            // In Upload mode, upload sends the built configuration and info_time
                            // reads CFGTIME. An optional settime follows, then download reads the
                            // configuration back, and ps_complete type 1 ends the exchange.
                            // Exceptions close the socket and remove the file without recording a
                            // code.
                            commandGroup iresultUpload = (commandGroup)checkCommand(theSockId.command);
                            try
                            {
                                switch (iresultUpload)
                                {
                                    case commandGroup.upload:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        {
                                            // The save-status delegate runs only on a confirmed
                                            // transfer, but info_time is requested either way.
                                            if (infoResp.Contains("upload OK"))
                                            {
                                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Good result code for Configuration upload: \n" + theSockId.command);
                                                _saveConfigurationStatusDelegate(theSockId.panelId);
                                            }
                                            //now request info time
                                            theSockId.configTime = string.Empty;
                                            sendData("info_time", theSockId);
                                        }
                                        break;

                                    case commandGroup.info_time:
                                        {
                                            infoResp = receiveComResponse(theSockId, msg);
                                            //not important it this succeeds or fails, just pass back the panel config time
                                            //don't let failed comms stop process
                                            string pResult = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                            // A failed info_time ends the sequence with
                                            // ps_complete type 1, result 3, and skips the
                                            // read-back.
                                            if (pResult != "0")
                                            {
                                                sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Upload error ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                                break;
                                            }
                                            // CFGTIME from this reply is kept for the final
                                            // ps_complete and for the save delegate after the
                                            // read-back.
                                            string configTime = checkPResp.readXmlAtt(infoResp, "INFO", "CFGTIME");
                                            theSockId.configTime = configTime;

                                            //check if a reboot is needed or date set (1 flag for this in config table)
                                            if (_getTimeSyncDelegate(theSockId.panelId))
                                            {
                                                sendData("settime", theSockId);
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE SETTIME COMMAND: \n" + theSockId.command);
                                            }
                                            else
                                            {
                                                sendData("download", theSockId);
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE PS_DOWNLOAD COMMAND: \n" + theSockId.command);
                                            }
                                        }
                                        break;

                                    case commandGroup.settime:
                                        // The flow continues with download whatever the settime
                                        // reply contains.
                                        infoResp = receiveComResponse(theSockId, msg);
                                        string pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                        {
                                            sendData("download", theSockId);
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Configuration upload ISSUE PS_DOWNLOAD COMMAND: \n" + theSockId.command);
                                        }
                                        break;

                                    case commandGroup.download:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        if (pResultResp == "0")//connection ok
                                        {
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Sucessfull download\n");
                                            if (checkPath(theSockId.fileName))
                                            {
                                                // The read-back is written to fileName, the same
                                                // path that held the configuration just uploaded,
                                                // and replaces that content.
                                                WriteFile(theSockId.fileName, theSockId.ymodemSP.getData());
                                                int success = _saveNewConfigurationDelegate(theSockId.panelId, theSockId.fileName, theSockId.configTime) ? 0 : 3;
                                                if (success == 0)
                                                {
                                                    Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Panel initiated download saved to db: " + theSockId.fileName);
                                                }
                                                else
                                                {
                                                    Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Panel initiated download save failed, issue PS_COMPLETE: " + theSockId.fileName);
                                                    // A failed save still answers the panel, with result
                                                    // 3, before the session waits for its
                                                    // acknowledgement.
                                                    sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Download failed, error code" + pResultResp);
                                            sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                            break;

                                        }
                                        //send command ps_complete
                                        sendDataPS_Complete("ps_complete", theSockId, 1,0, theSockId.configTime);
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Configuration upload ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                        break;

                                    case commandGroup.ps_complete:
                                        {
                                            infoResp = receiveComResponse(theSockId, msg);
                                            pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: CLOSE SOCKET AFTER PS_COMPLETE REPLY: \n" + theSockId.command);
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Configuration upload CLOSE SOCKET RESPONSE TO PS_COMPLETE COMMAND: \n" + theSockId.command);
                                            // As in Download mode, the acknowledgement closes the
                                            // session and deletes the working file.
                                            theSockId.m_currentSocket.Close();
                                            DeleteFileIfExists(theSockId.fileName);
                                            return; //do not wait for additional data as we are closed
                                        }
                                    case commandGroup.rm_report:
                                    default:
                                        break;
                                }
                            }
                            catch (System.Exception exc) 
                            {
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u,
                                    "ethernetServer: OnDataReceived Error parsing upload sequence :  \n" + exc.ToString());
                                theSockId.m_currentSocket.Close();
                                DeleteFileIfExists(theSockId.fileName);
                                return; //do not wait for additional data as we are closed
                            }
                            break;

                        case ServerReceiveMode.UploadMerge:
                            // In UploadMerge mode, the panel's current configuration arrives first
                            // through download_to_merge. The host merges it into the same file,
                            // the file is uploaded back, and then the same tail as Upload mode
                            // runs: info_time, an optional settime, download, and ps_complete type
                            // 1.
                            commandGroup iresultUploadMerge = (commandGroup)checkCommand(theSockId.command);
                            try
                            {
                                switch (iresultUploadMerge)
                                {
                                    case commandGroup.download_to_merge:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        string pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        int id2 = System.Threading.Thread.CurrentThread.ManagedThreadId;
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived in download mode save of file for thread id" + id2.ToString() + "\n");
                                        // The received configuration is written before the merge
                                        // delegate is called, because the delegate gets this path
                                        // as its output file and the upload below reads it.
                                        if (checkPath(theSockId.fileName))
                                        {
                                            WriteFile(theSockId.fileName, theSockId.ymodemSP.getData());
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Panel initiated merge 1st Config saved to db: " + theSockId.fileName);

                                            // merge it
                                            id2 = System.Threading.Thread.CurrentThread.ManagedThreadId;
                                            string thrid = id2.ToString();

                                            // On success nothing is sent inside the if, and
                                            // control continues after it to issue the upload of
                                            // the merged file.
                                            if (_mergeConfigFilesDelegate(theSockId.panelId, theSockId.fileName, thrid, theSockId.keep))
                                            {
                                                //okay just wait for the upload of the new merge configfile
                                            }
                                            else
                                            {
                                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Panel initiated merge 1st config save failed, issue PS_COMPLETE: " + theSockId.fileName);
                                                sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Path file: " + theSockId.fileName);
                                            sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                            break;
                                        }


                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Merge ISSUE Upload of merged config file: \n" + theSockId.command);
                                        // configTime is reset so that only the CFGTIME from the
                                        // following info_time reply is reported.
                                        theSockId.configTime = string.Empty;
                                        // upload reads theSockId.fileName, so the merged file at
                                        // that path is what goes to the panel.
                                        sendData("upload", theSockId);
                                        break;

                                    case commandGroup.upload:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        {
                                            if (infoResp.Contains("upload OK"))
                                            {
                                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Good result code for Merged Configuration upload: \n" + theSockId.command);
                                                _saveConfigurationStatusDelegate(theSockId.panelId);
                                                // The merged file is deleted once the upload is
                                                // confirmed. The later read-back recreates a file at
                                                // the same path.
                                                DeleteFileIfExists(theSockId.fileName);
                                            }
                                            //now request info time
                                            theSockId.configTime = string.Empty;
                                            sendData("info_time", theSockId);
                                        }
                                        break;

                                    case commandGroup.info_time:
                                        {
                                            infoResp = receiveComResponse(theSockId, msg);
                                            //not important it this succeeds or fails, just pass back the panel config time
                                            string pResult = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                            // As in Upload mode, a failed info_time ends the
                                            // exchange with result 3 instead of reading the
                                            // configuration back.
                                            if (pResult != "0")
                                            {
                                                sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Upload error ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                                break;
                                            }
                                            string configTime = checkPResp.readXmlAtt(infoResp, "INFO", "CFGTIME");
                                            theSockId.configTime = configTime;

                                            //check if a reboot is needed or date set (1 flag for this in config table)
                                            if (_getTimeSyncDelegate(theSockId.panelId))
                                            {
                                                sendData("settime", theSockId);
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE SETTIME COMMAND: \n" + theSockId.command);
                                            }
                                            else
                                            {
                                                sendData("download", theSockId);
                                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE PS_DOWNLOAD COMMAND: \n" + theSockId.command);
                                            }
                                        }
                                        break;

                                    case commandGroup.settime:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: ISSUE DOWNLOAD COMMAND of Panel's merged config: \n" + theSockId.command);
                                        {
                                            sendData("download", theSockId);
                                        }
                                        break;

                                    case commandGroup.download:
                                        infoResp = receiveComResponse(theSockId, msg);
                                        pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                        if (pResultResp == "0")//connection ok
                                        {
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Sucessfull download of merged config from panel\n");
                                            if (checkPath(theSockId.fileName))
                                            {
                                                WriteFile(theSockId.fileName, theSockId.ymodemSP.getData());
                                                // The read-back of the merged configuration is saved
                                                // with the CFGTIME taken from the info_time reply of
                                                // this session.
                                                int success = _saveNewConfigurationDelegate(theSockId.panelId, theSockId.fileName, theSockId.configTime) ? 0 : 3;
                                                if (success == 0)
                                                {
                                                    Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "EthernetServer.OnDataReceived Panel initiated download saved verified merged config to db: " + theSockId.fileName);
                                                }
                                                else
                                                {
                                                    Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Panel initiated download save failed, issue PS_COMPLETE: " + theSockId.fileName);
                                                    sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 5u, "EthernetServer.OnDataReceived Download failed, error code" + pResultResp);
                                            sendDataPS_Complete("ps_complete", theSockId, 1, 3, "0");
                                            break;

                                        }
                                        //send command ps_complete
                                        sendDataPS_Complete("ps_complete", theSockId, 1, 0, theSockId.configTime);
                                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Configuration upload ISSUE PS_COMPLETE COMMAND: \n" + theSockId.command);
                                        break;

                                    case commandGroup.ps_complete:
                                        {
                                            infoResp = receiveComResponse(theSockId, msg);
                                            pResultResp = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: CLOSE SOCKET AFTER PS_COMPLETE REPLY: \n" + theSockId.command);
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Configuration upload CLOSE SOCKET RESPONSE TO PS_COMPLETE COMMAND: \n" + theSockId.command);
                                            theSockId.m_currentSocket.Close();
                                            DeleteFileIfExists(theSockId.fileName);
                                            return; //do not wait for additional data as we are closed
                                        }
                                    case commandGroup.rm_report:
                                    default:
                                        break;
                                }
                            }
                            catch (System.Exception exc)
                            {
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u,
                                    "ethernetServer: OnDataReceived Error parsing upload sequence :  \n" + exc.ToString());
                                theSockId.m_currentSocket.Close();
                                DeleteFileIfExists(theSockId.fileName);
                                return; //do not wait for additional data as we are closed
                            }
                            break;
                        case ServerReceiveMode.Test:
                            //no further exchange, just log the result code
                            string testResult = checkPResp.readXmlAtt(infoResp, "RESULT", "ID");

                            // infoResp still holds the decrypted acknowledgement with a line
                            // break. RESULT ID is therefore read from the panel's reply to the
                            // test ps_complete and only logged before the socket is closed.
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetServer: OnDataReceived: Result code for Test Request : " + testResult);
                            theSockId.m_currentSocket.Close();
                            return; //do not wait for additional data as we are closed

                        default:
                            // Any other mode returns without re-arming the receive.
                            LogManager.LogManager.Instance.log(abLogger.typeLog.WARNING, 4u, "ethernetServer: OnDataReceived: unknown command: \n" + theSockId.command);
                            return;
                    }

                    //reactive the point of reception from the new received package
                    WaitForData(theSockId);
                }
            }
            catch (ymodemException ex)
            {
                // A ymodem failure reaches this catch only in remote maintenance mode, since the
                // transfer modes catch their own exceptions, and it is recorded as 3007.
                recordError = "3007";
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer: OnDataReceived: " + ex.Message);
            }
            catch (SocketException sex)
            {
                // Socket errors, including timeouts from the blocking Receive and Send calls, map
                // to 3005.
                recordError = "3005";
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer: OnDataReceived: " + sex.Message);
            }
            catch (Exception e)
            {
                recordError = "3000";
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer: OnDataReceived: " + e.Message);
            }
            finally
            {
                // The failure record is written in finally so that it covers every exception path.
                // rmID is set only by the REMOTEMINFO request; if it does not parse as an integer,
                // the inner catch logs the code instead.
                if (recordError != "")
                {
                    try
                    {
                        //save report
                        commandGroup lastCommand = (commandGroup)checkCommand(theSockId.command);
                        AccessManage accMan = new AccessManage();
                        // An error during rm_report adds a failed report entry, and other commands
                        // update the last report with the code. Both paths then mark the session
                        // and the installation with status 99.
                        if (lastCommand == commandGroup.rm_report)
                        {
                            accMan.insertServiceReport(int.Parse(theSockId.rmID), "", 99, recordError);
                        }
                        else
                        {
                            accMan.updateLastReport(int.Parse(theSockId.rmID), recordError);
                        }
                        accMan.updateReportUpdate(int.Parse(theSockId.rmID), 99);
                        accMan.updateTblInstallations(int.Parse(theSockId.rmID), 99);

                        // The socket is closed only when it is no longer connected. A socket still
                        // connected is left open with no pending receive.
                        if (!theSockId.m_currentSocket.Connected)
                        {
                            theSockId.m_currentSocket.Close();
                        }
                    }
                    catch (Exception exc)
                    {
                        LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetServer: OnDataReceived: ec: " + recordError + " em: " + exc.Message);
                    }
                }
            }


        }

        /// <summary>
        /// Stops accepting by closing the listening socket and clearing the field, so
        /// startListening can create a new one. Closing completes the pending BeginAccept, and
        /// OnClientConnect then logs the exception and stops the accept loop. Returns true after a
        /// close, and false when no socket existed or closing threw. Sessions already accepted keep
        /// their own sockets.
        /// </summary>
        public bool endListening()
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetServer: endListening\n");
                if (server != null)
                {
                    // A listening socket is not itself connected, so normally only Close runs.
                    if (server.Connected)
                    {
                        server.Shutdown(SocketShutdown.Both);
                    }
                    server.Close();
                    server = null;
                    listeningOn_ = false;
                    return (server == null);
                }
                return false;
            }
            catch
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.endListening\n");
                return false;
            }
        }
        /// <summary>
        /// Removes a session's working file. A missing file is ignored, and any IO or permission
        /// error is only logged, so cleanup never throws into the session shutdown path.
        /// </summary>
        private void DeleteFileIfExists(string filename)
        {
            try
            {
                System.IO.FileInfo file = new System.IO.FileInfo(filename);
                if (file.Exists)
                {
                    file.Delete();
                }
            }
            catch
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "EthernetServer.DeleteFileIfExists\n");
            }
        }
        #endregion

    }
}
