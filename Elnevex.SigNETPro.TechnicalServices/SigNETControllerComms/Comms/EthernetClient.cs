/*
 * Runs a TCP conversation with a controller: it builds framed command packets, optionally
 * transforms them with two crypto objects, sends them, reads replies and, for file commands,
 * drives a ymodem transfer. A caller builds the client, calls ConnectIP, sends through
 * SocketSendReceive or SocketSendReceive_PSComplete, and ends with closeSocket; the send methods
 * throw if no socket exists yet. sendData stores the parsed command in commandEtCl, and
 * SocketSendReceive later switches on that field to decide how to treat the reply. The ymodem
 * object is created once and then reset, so it keeps the same socket and crypto pair across calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Xml;
using System.Threading;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;



namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// Inherits checkCommand, commandGroup, net_net2hl_, lzo_decompress, checkPath, ReadFile and
    /// WriteFile from externCGlobalFun; none of these is defined here.
    /// </summary>
    public class EthernetClient : externCGlobalFun
    {
        /// <summary>
        /// Shared by sending, both receive paths and the ymodem object; closeSocket sets it back to
        /// null, and a later ConnectIP then opens a new socket.
        /// </summary>
        private Socket client;
        /// <summary>
        /// Supplies the address, port and password; the password is placed into every wrapped
        /// packet.
        /// </summary>
        private ConnectElement conElemCl;
        /// <summary>
        /// Used on received text in receiveData, while cryTCl is used on outgoing packets; both are
        /// handed to ymodem by ref so a transfer continues with the same objects. Only the
        /// address-based constructor creates them.
        /// </summary>
        private crypto cryRCl;
        private crypto cryTCl;
        /// <summary>
        /// Created lazily on the first file command and reset with ymodem_init_rx or ymodem_init_tx
        /// afterwards, so it stays tied to the socket it was first built with.
        /// </summary>
        private ymodem rec;
        /// <summary>
        /// Written by sendData and read by SocketSendReceive; the two calls must come in that order
        /// for the reply switch to match the command just sent.
        /// </summary>
        private externCGlobalFun.commandGroup commandEtCl;
        public string pathAndFile;
        /// <summary>
        /// Filled only by OnDataReceived, which runs only after a send made with encrypt false.
        /// </summary>
        public string szData = "";
        public bool encrypt;
        public bool connected;
        public string CommandEtCl { get { return commandEtCl.ToString(); } }
        /// <summary>
        /// Milliseconds receiveData sleeps before reading, to give the controller time to answer.
        /// </summary>
        private int _readWait;
    

        /// <summary>
        /// Prepares an unconnected client; the socket itself is created later by ConnectIP. encrypt
        /// starts true here, so commands are wrapped and passed through the crypto objects.
        /// </summary>
        public EthernetClient(String clAddress, int clPort, String clPassword, int readWait)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient\n");
            
            cryRCl = new crypto();
            cryTCl = new crypto();
            encrypt = true;
            connected = false;
            // The tick count makes each instance's file name distinct; for example address "host"
            // and port 80 give "data_host80" followed by the ticks and ".cfg" in the
            // Configurations folder beside the assembly.
            pathAndFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\data_" + clAddress + clPort + DateTime.Now.Ticks + ".cfg";
            conElemCl = new ConnectElement(clAddress, clPort, clPassword);
            _readWait = readWait;
        }

        /// <summary>
        /// Wraps a socket that is already connected. encrypt keeps its default of false and the
        /// crypto objects are not created, so packets go out unwrapped and replies are not
        /// transformed.
        /// </summary>
        public EthernetClient(Socket clSocket)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient\n");
            
            connected = true;
            client = clSocket;
            // Colons in the local endpoint text are replaced with underscores so the result can be
            // used in a file name.
            pathAndFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Configurations\\data_" + clSocket.LocalEndPoint.ToString().Replace(':', '_') + DateTime.Now.Ticks + ".cfg";
            // The password is read from config.xml beside the assembly; the fixed address and port
            // are stored in conElemCl, while sending still uses the socket passed in.
            conElemCl = new ConnectElement("127.0.0.1", 8005, new XMLFileManager(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), ".\\config.xml")).XMLFileReader("IP", "password", 0));
        }

        /// <summary>
        /// Returns true once the socket is connected or was already connected, and false after
        /// logging any exception.
        /// </summary>
        public bool ConnectIP()
        {
            bool connectionOk;

            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient: ConnectIP\n");
                
                EndPoint endPointEtCl = null;
                if (conElemCl != null)
                {
                    // With no ConnectElement the endpoint stays null, Connect then throws, and the
                    // catch returns false.
                    endPointEtCl = new IPEndPoint(conElemCl.Address, conElemCl.Port);
                }
                // An existing socket is reused, so a client built from a socket only gets the
                // timeouts applied here.
                if (client == null)
                {
                    client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
              

                // Timeouts are in milliseconds: a blocking Receive fails after 15 s and a Send
                // after 60 s, which surfaces as exceptions in receiveData and the send methods.
                client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 15000);
                client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 60000);
             
                // Connect is skipped for a socket that is already connected, so calling ConnectIP
                // twice is harmless.
                if (!client.Connected)
                {
                    client.Connect(endPointEtCl);
                }

                // connected is set only on success; the catch leaves its earlier value unchanged.
                connected = true;
                connectionOk = connected;

            }
            catch (Exception sc)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetClient.ConnectIP: " + sc.Message);
                connectionOk = false;
            }
            return connectionOk; 
        }


        /// <summary>
        /// Returns the byte count reported by Socket.Send. Failures are logged and rethrown, so
        /// SocketSendReceive never reaches its receive step after a failed send.
        /// </summary>
        public int sendData(String command)
        {
            int byteSend = 0;
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient: sendData\n");
               
                String szPacketS = command;
                // The command is classified before any rewriting, so a command carrying a date
                // argument is classified from its full text.
                commandEtCl = (externCGlobalFun.commandGroup)checkCommand(command);
                // A negative value from checkCommand, or encrypt being false, sends the command
                // text exactly as given, with no frame and no password.
                if ((int)commandEtCl >= 0 && encrypt)
                {
                    // Creo il comando da inviare
                    String cpTime = "";
                    if ((commandEtCl == externCGlobalFun.commandGroup.settime) || (commandEtCl == externCGlobalFun.commandGroup.rm_complete))
                    {
                        // Seconds since the fixed epoch parsed from the literal, prefixed with a
                        // space; one day after the epoch gives " 86400".
                        TimeSpan diff = DateTime.Now - DateTime.Parse("1/1/2000");
                        cpTime = " " + ((int)diff.TotalSeconds);
                    }
                    else if (commandEtCl == externCGlobalFun.commandGroup.rm_next_report)
                    {
                        DateTime cfgTime = DateTime.Now;
                        String[] parseCmd = command.Split(' ');// estrapoliamo l'eventuale parametro della data
                        // "rm_next_report D" parses D alone, which gives midnight of that day.
                        if (parseCmd.Length == 2)
                        {
                            cfgTime = DateTime.Parse(parseCmd[1]);// abbiamo solo la data, settiamo ore:min:sec a 00:00:00
                        }
                        // "rm_next_report D T" joins the date and time before parsing; with only
                        // the bare command, the current time is used.
                        if (parseCmd.Length == 3)
                        {
                            cfgTime = DateTime.Parse(parseCmd[1] + " " + parseCmd[2]);// abbiamo la data completa
                        }
                        TimeSpan diffRep = cfgTime - DateTime.Parse("1/1/2000");
                        cpTime = " " + ((int)diffRep.TotalSeconds);
                        // The argument text is dropped, so the frame below carries only the
                        // command name followed by the computed seconds.
                        command = parseCmd[0];
                    }

                    // The four info_* commands all go out as a single "info" request;
                    // SocketSendReceive later picks a different attribute from the reply for each
                    // one.
                    if(command.Equals("info_sn")|| command.Equals("info_time")||command.Equals("info_deviceid")||command.Equals("info_firmware_version")){
                        // The frame is the \x01 byte, the password, "&", the command, the optional
                        // seconds and a carriage return; password P and command "status" give
                        // "\x01P&status\r".
                        szPacketS = "\x01" + conElemCl.Password + "&info" + cpTime + "\r";
                    }else if(command.Equals("upload")){
                        szPacketS = "\x01" + conElemCl.Password + "&upload signet.cfg" + cpTime + "\r";
                    }else{
                        szPacketS = "\x01" + conElemCl.Password + "&" + command + cpTime + "\r";                 
                    }
                 
                }

                // The packet is transformed in place over its full length before it is encoded.
                if (encrypt)
                {
                    //cripto del messaggio da mandare
                    cryTCl.crypto_rc4(ref szPacketS, ref szPacketS, szPacketS.Length);
                }
                //mando il comando
                byte[] bufTmp = Encoding.GetEncoding("iso-8859-1").GetBytes(szPacketS);

                // The check comes after the packet is built and transformed, so without a socket
                // the transformation has still run once on cryTCl before the exception.
                if (client == null)
                {
                    throw new Exception("there isn't Connection");
                }         
                byteSend = client.Send(bufTmp, bufTmp.Length, SocketFlags.None);
              
           
                // Replies to unencrypted sends are collected asynchronously by OnDataReceived into
                // szData instead of by a blocking read here.
                if (!encrypt)
                {
                    //controllo se ci sono dati in ascolto
                    SocketPacket theSocPkt = new SocketPacket(client);
                    client.BeginReceive(theSocPkt.dataBufferRec,
                        0, theSocPkt.dataBufferRec.Length,
                        SocketFlags.None,
                        new AsyncCallback(OnDataReceived),
                        theSocPkt);
                }                
            }
            catch (Exception se)
            {
                Console.WriteLine(se.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetClient.sendData:" + se.Message);
                throw se;
            }
            return byteSend;
        }

        /// <summary>
        /// Builds and sends the ps_complete frame; encryption, the socket check and the
        /// asynchronous receive follow the same steps as sendData.
        /// </summary>
        public int sendDataPS_Complete(int type,int result,string configTime)
        {
            int byteSend = 0;
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient: sendDataPS_Complete\n");
              
                String szPacketS;

                // For a nonzero result the config time argument is ignored and "0" is sent
                // instead; type 2 and result 1 give "&ps_complete 2 1 0".
                if (result == 0)// operazione eseguita correttamente(result==0) devo specificare il config time
                {

                    szPacketS = "\x01" + conElemCl.Password + "&ps_complete " + type + " " + result + " " + configTime  + "\r";
                }
                else
                {
                    szPacketS = "\x01" + conElemCl.Password + "&ps_complete " + type + " " + result + " 0\r"; // se result == 1 il config time è zero
                }

                // Runs before the socket check, so the crypto objects advance even when the send
                // then fails.
                if (encrypt)
                {
                    //cripto del messaggio da mandare
                    cryTCl.crypto_rc4(ref szPacketS, ref szPacketS, szPacketS.Length);
                }            
                //mando il comando
                byte[] bufTmp = Encoding.GetEncoding("iso-8859-1").GetBytes(szPacketS);
                if (client == null)
                {
                    throw new Exception("there isn't Connection");
                }
                byteSend = client.Send(bufTmp, bufTmp.Length, SocketFlags.None);
                // As in sendData, only unencrypted sends start an asynchronous receive.
                if (!encrypt)
                {
                    //controllo se ci sono dati in ascolto
                    SocketPacket theSocPkt = new SocketPacket(client);
                    client.BeginReceive(theSocPkt.dataBufferRec,
                        0, theSocPkt.dataBufferRec.Length,
                        SocketFlags.None,
                        new AsyncCallback(OnDataReceived),
                        theSocPkt);
               
                }
            }
            catch (Exception se)
            {
                Console.WriteLine(se.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetClient.sendDataPS_Complete:" + se.Message);
                throw se;
            }
            return byteSend;
        }
        /// <summary>
        /// Completes one asynchronous read; no new BeginReceive is issued, so each send captures at
        /// most one chunk.
        /// </summary>
        private void OnDataReceived(IAsyncResult asyn)
        {
            //gestione degli eventi di ricezione prima di fare il receive
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient:OnDataReceived\n");
          
            SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
            int iRx = theSockId.m_currentSocket.EndReceive(asyn);
            // Zero bytes means the peer closed the connection, so the socket is closed and szData
            // keeps its previous value.
            if (iRx < 1)
            {
                //non ci sono dati o è caduta la connessione
                //chiudo semplicemente la socket e termino
                theSockId.m_currentSocket.Close();
                return;
            }
            //copiamo i dati per identificare la ricezione
            szData = Encoding.GetEncoding("iso-8859-1").GetString(theSockId.dataBufferRec, 0, iRx);
        }
    
        /// <summary>
        /// Sleeps _readWait milliseconds, then makes one blocking Receive of at most 1024 bytes; a
        /// longer reply is split across calls. Exceptions, including a receive timeout, are logged
        /// and rethrown.
        /// </summary>
        public string receiveData()
        {
            try
            {
                //aspetto il tempo necessario all'elaborazione
                System.Threading.Thread.Sleep(_readWait);

                // A single 1024-byte buffer sets the largest reply one call can return.
                byte[] byteBuffer = new Byte[1024];
                // Only the bytes actually received are decoded, one character per byte in
                // ISO-8859-1, so the crypto works on the same byte values that arrived.
                int byteRec = client.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                String receiveshow = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(byteBuffer, 0, byteRec);
                // cryRCl handles incoming data, separately from cryTCl for outgoing data.
                if (encrypt)
                {
                    //decripto
                    cryRCl.crypto_rc4(ref receiveshow, ref receiveshow, receiveshow.Length);
                }

                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient:receiveData: Data Received: " + receiveshow);
                return receiveshow;
            }
            catch (Exception s)
            {
                Console.WriteLine(s.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "ethernetClient.receiveData" + s.Message);
                throw s;
            }
        }//receiveData

        /// <summary>
        /// Sends a command, reads the reply and interprets it according to commandEtCl. It returns
        /// an extracted attribute, "true" or "false" for yes/no commands, or the raw reply text.
        /// </summary>
        public String SocketSendReceive(String command)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient.SocketSendReceive\n");
        
            string receiveshow;
            int byteSend = sendData(command);
            Console.WriteLine(command + ",byte sent " + byteSend);
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient.SocketSendReceive " + command + ",byte sent "+byteSend);

            receiveshow = receiveData();
            // A RESULT element with an ID of "0", or an empty result, counts as no error; any
            // other value is logged with a description and the raw reply is returned.
            checkPannelResp xmlResp = new checkPannelResp();
            //lettura dell'xml di risposta
            String cdResult = xmlResp.readXmlAtt(receiveshow, "RESULT", "ID");// se l'id è 0, non c'è errore
            // int.Parse throws on a non-numeric ID, and that exception leaves this method
            // unhandled.
            if (cdResult != "0" && cdResult != "")
            {
                //errore XML->ID
                int xmlErr = int.Parse(cdResult);
                String deviceComment;
                // Codes not listed produce an empty description, but they are still logged and
                // still return early.
                switch (xmlErr)
                {

                    case 1005:
                        deviceComment = "Socket connection lost";
                        break;
                    case 1006:
                        deviceComment = "Socket connection closed";
                        break;
                    case 1007:
                        deviceComment = "Modem carrier lost lost";
                        break;
                    case 1008:
                        deviceComment = "Command times out";
                        break;
                    case 1012:
                        deviceComment = "Unable to open destination file";
                        break;
                    case 1013:
                        deviceComment = "Y-Modem transmission failed (PC-side)";
                        break;
                    case 2001:
                        deviceComment = "Not in Engineer mode";
                        break;
                    case 2009:
                        deviceComment = "Could not allocate memory";
                        break;
                    case 2019:
                        deviceComment = "PC accessed disabled at controller";
                        break;
                    case 2020:
                        deviceComment = "Engineer access not allowed at controller";
                        break;
                    case 2021:
                        deviceComment = "Bad password provided";
                        break;
                    case 2031:
                        deviceComment = "File reception failed (controller side)";
                        break;
                    case 2032:
                        deviceComment = "File transmission failed (controller side)";
                        break;
                    case 2033:
                        deviceComment = "configuration file invalid";
                        break;

                    default:
                        deviceComment = "";
                        break;
                }
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u, "ethernetclient: SocketSendReceive: " + deviceComment + " \n");
 
                // On an error code the command-specific handling below is skipped, including any
                // file transfer.
                return receiveshow;
            }


            // nessun errore
            String result = "";
            // Only encrypted clients interpret the reply; with encrypt false the raw reply is
            // returned.
            if (encrypt)
            {
                //lettura dell'xml di risposta

                switch (commandEtCl)
                {
                    case externCGlobalFun.commandGroup.info_sn:
                        //stringa o vuota o con il numero di serie del pannello
                        //for this type of command we use this function
                         return  GetXmlAttributeFromString(receiveshow, "INFO", "SN");


                    case externCGlobalFun.commandGroup.info_time:
                        //for this type of command we use this function
                        return GetXmlAttributeFromString(receiveshow, "INFO", "CFGTIME");

                    case externCGlobalFun.commandGroup.info_deviceid:
                        //for this type of command we use this function
                        return  GetXmlAttributeFromString(receiveshow, "INFO", "DEVICE-ID");

                    // Re-reads the same RESULT ID, turning it into "false" for a nonzero value and
                    // "true" otherwise.
                    case externCGlobalFun.commandGroup.settime:
                        String cdR = xmlResp.readXmlAtt(receiveshow, "RESULT", "ID");
                        if (cdR != "0" && cdR != "")
                        {
                            return "false";
                        }
                        else
                        {
                            return "true";
                        }

                    case externCGlobalFun.commandGroup.info_firmware_version:
                        return GetXmlAttributeFromString(receiveshow, "INFO", "VERSION");

                    // These five commands answer with a file sent over ymodem once the initial
                    // reply has been read.
                    case externCGlobalFun.commandGroup.status:
                    case externCGlobalFun.commandGroup.output_status:
                    case externCGlobalFun.commandGroup.zone_status:
                    case externCGlobalFun.commandGroup.download:
                    case externCGlobalFun.commandGroup.rm_report:
                        //file ricevuto da decomprimere
                        if (rec == null)
                        {
                            // A first receive creates the ymodem object around the current socket;
                            // later receives only reset it.
                            rec = new ymodem(client, ref cryTCl, ref cryRCl);
                        }
                        else
                        {
                            rec.ymodem_init_rx(ref cryTCl, ref cryRCl);
                        }
                        // ymodem_send_c is called before the task loop starts.
                        rec.ymodem_send_c();
                        int rxResult = 0;
                        // ymodemTask is polled until it returns nonzero; 1 is treated as success
                        // and any other value as failure.
                        while (rxResult == 0)
                        {
                            rxResult = rec.ymodemTask();
                        }
                        // On failure the controller's following reply is read and thrown inside a
                        // ymodemException.
                        if (rxResult == 1)
                        {
                            byte[] lpData = new byte[1024];
                            rec.getData(ref lpData, 0);
                            if (commandEtCl != externCGlobalFun.commandGroup.download)
                            {
                                // The first four bytes give Plain_len through net_net2hl_;
                                // plaintext gets one extra byte so a terminating zero can follow
                                // the output.
                                uint Plain_len = externCGlobalFun.net_net2hl_(lpData);
                                int r = -2;
                                byte[] plaintext = new byte[Plain_len + 1];
                                int outlen = 0;
                                // Reads the data again from offset 4, past the length prefix, so
                                // only the compressed bytes reach lzo_decompress, with the length
                                // reduced by those 4 bytes.
                                rec.getData(ref lpData, 4);
                                // r is only logged; outlen sets how much of plaintext is decoded.
                                r = externCGlobalFun.lzo_decompress(lpData, rec.getLengData() - 4, plaintext, ref outlen);
                                // Writes the terminating zero at index outlen; an outlen larger
                                // than Plain_len would fall outside the array.
                                plaintext[outlen] = 0;
                                Console.WriteLine("lzo_decompress->" + r);
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient:SocketSendReceive lzo_decompress->" + r + "\n");

                                result = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(plaintext, 0, outlen);
                            }
                            else
                            {
                                //scrivo su file
                                result = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(lpData, 0, lpData.Length);
                                // For download, the received bytes are written to pathAndFile
                                // unchanged when checkPath accepts it; otherwise the pending reply
                                // is read and an exception is thrown.
                                if (checkPath(pathAndFile))
                                {
                                    WriteFile(pathAndFile, result);
                                }
                                else {
                                    // Reads the controller's pending reply before throwing.
                                    receiveshow = receiveData();
                                    result = receiveshow;
 
                                    throw new Exception("ERRORE Path file: " + pathAndFile);
                                    
                                }
                            }
                            // After the transfer the controller sends one more reply; that text is
                            // what this method returns, not the file content.
                            receiveshow = receiveData();

                            result = receiveshow;
                        }
                        else
                        {

                            // The reply read after a failed transfer becomes the exception
                            // message.
                            receiveshow = receiveData();

                            result = receiveshow;
 
                            throw new ymodemException(receiveshow);
                            
                        }

                        break;
                    // Sends the whole file at pathAndFile to the controller; the file must already
                    // be there, for example from an earlier download.
                    case externCGlobalFun.commandGroup.upload:
                        //file upload
                        String inputWordLZO = "";
                        // Fails before any ymodem traffic if the path does not pass checkPath.
                        if (checkPath(pathAndFile))
                        {
                            ReadFile(pathAndFile, -1, ref inputWordLZO);
                        }
                        else {
 
                            throw new Exception("ERRORE Path file: " + pathAndFile);
                            
                        }
                        // Creating or resetting with file text switches the same object into
                        // sending mode.
                        if (rec == null)
                        {
                            rec = new ymodem(client, ref cryTCl, ref cryRCl, inputWordLZO, "", 0);
                        }
                        else
                        {
                            rec.ymodem_init_tx(ref cryTCl, ref cryRCl, inputWordLZO, "", 0);
                        }

                        // Polled until nonzero, as in the receive branch; 1 means the upload
                        // finished.
                        int txResult = 0;
                        while (txResult == 0)
                        {
                            txResult = rec.ymodemTask();
                        }
                        // On success, as after a download, the method returns the reply read after
                        // the transfer.
                        if (txResult == 1)
                        {
                            Console.WriteLine("upload OK");
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient:SocketSendReceive upload OK \n");
                            result = "upload OK";
                            receiveshow = receiveData();
                            result = receiveshow;
                        }
                        else
                        {
                            receiveshow = receiveData();
                            result = receiveshow;
                            throw new ymodemException(receiveshow);

                        }
                        break;
                    case externCGlobalFun.commandGroup.engineer_mode_enable:
                    case externCGlobalFun.commandGroup.engineer_mode_disable:
                        // The checks are plain substring tests on the reply text, so the attribute
                        // must appear exactly as RESULT ID="0" with double quotes.
                        if (receiveshow.Contains("RESULT ID=\"0\""))
                        {
                            return "true";
                        }
                        else
                        {
                            // IDs 2022 and 2002 are also reported as "true".
                            if (receiveshow.Contains("RESULT ID=\"2022\"") || receiveshow.Contains("RESULT ID=\"2002\""))
                            {
                                return "true";
                            }   
                            return "false";
                        }

                    case externCGlobalFun.commandGroup.access_state:
                        // Reports "true" only when the reply contains ENGMODE="1"; any other text
                        // or a missing attribute gives "false".
                        if (receiveshow.Contains("ACCESS_STATE ENGMODE=\"1\""))
                        {
                            return "true";
                        }
                        else
                        {
                            return "false";
                        }
                    // These commands need no extra handling, so the raw reply is returned.
                    case externCGlobalFun.commandGroup.rm_complete:
                    case externCGlobalFun.commandGroup.rm_next_report:
                    case externCGlobalFun.commandGroup.ps_complete:
                        //nothing
                        break;
                    default:
                        Console.WriteLine("check the command!");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient:SocketSendReceive check the command! \n");
                        break;
                }
            }
            // Reached for unencrypted clients, for the no-handling cases and after file transfers.
            return receiveshow;
        }
        //SocketSendReceive_PSComplete
        public String SocketSendReceive_PSComplete(int type,int result, string configTime) 
        {
            // Same flow as SocketSendReceive but for ps_complete: send, read, check the RESULT ID,
            // then return the raw reply in every case.
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "ethernetClient.SocketSendReceive_PSComplete\n");
            string receiveshow;           
            int byteSend = sendDataPS_Complete(type, result, configTime);

            Console.WriteLine("ps_complete,byte sent " + byteSend);
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient.SocketSendReceive_PSComplete ,byte sent " + byteSend);

            receiveshow = receiveData();
            checkPannelResp xmlResp = new checkPannelResp();
            //lettura dell'xml di risposta
            String cdResult = xmlResp.readXmlAtt(receiveshow, "RESULT", "ID");// se l'id è 0, non c'è errore
            // Error codes are mapped and logged exactly as in SocketSendReceive.
            if (cdResult != "0" && cdResult != "")
            {
                //errore XML->ID
                int xmlErr = int.Parse(cdResult);
                String deviceComment;
                switch (xmlErr)
                {

                    case 1005:
                        deviceComment = "Socket connection lost";
                        break;
                    case 1006:
                        deviceComment = "Socket connection closed";
                        break;
                    case 1007:
                        deviceComment = "Modem carrier lost lost";
                        break;
                    case 1008:
                        deviceComment = "Command times out";
                        break;
                    case 1012:
                        deviceComment = "Unable to open destination file";
                        break;
                    case 1013:
                        deviceComment = "Y-Modem transmission failed (PC-side)";
                        break;
                    case 2001:
                        deviceComment = "Not in Engineer mode";
                        break;
                    case 2009:
                        deviceComment = "Could not allocate memory";
                        break;
                    case 2019:
                        deviceComment = "PC accessed disabled at controller";
                        break;
                    case 2020:
                        deviceComment = "Engineer access not allowed at controller";
                        break;
                    case 2021:
                        deviceComment = "Bad password provided";
                        break;
                    case 2031:
                        deviceComment = "File reception failed (controller side)";
                        break;
                    case 2032:
                        deviceComment = "File transmission failed (controller side)";
                        break;
                    case 2033:
                        deviceComment = "configuration file invalid";
                        break;

                    default:
                        deviceComment = "";
                        break;
                }
                 LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 4u, "ethernetclient: SocketSendReceive: " + deviceComment + " \n");
                 
                // The caller gets the same raw reply whether or not an error was logged.
                return receiveshow;
            }


            // nessun errore
           
            if (encrypt)
            {
                // Both branches return the reply unchanged.
                return receiveshow;
            }
            else
            {

                return receiveshow;
            }
        }
        /// <summary>
        /// Returns true only when a socket existed and has been closed; it returns false when there
        /// was no socket or an exception was caught.
        /// </summary>
        public bool closeSocket()
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4u, "ethernetClient:closeSocket\n");
                
				if (client != null)
				{
					// Shutdown is called only on a connected socket; Close is called either way.
					if (client.Connected)
					{
						client.Shutdown(SocketShutdown.Both);
					}
					// Clearing client makes a later ConnectIP create a new socket.
					client.Close();
					client = null;
					connected = false;
					// Always true at this point, because client was just set to null.
					return client == null;
				}
				else {
					connected = false;
					// connected is cleared even when there was no socket.
					return false;
				}
            }
            catch (Exception )
            {
                return false;
                
            }

        }
        /// <summary>
        /// Returns the first matching attribute value of the first matching element, or null when
        /// there is no '&lt;', no match, or the XML cannot be parsed.
        /// </summary>
        private string GetXmlAttributeFromString(string xml,string element, string attribute)
        {
            try
            {
                // Text before the first '<' is skipped, so any leading bytes in the reply do not
                // reach the parser.
                int xmlStart = xml.IndexOf('<');
                if (xmlStart == -1)
                {
                    return null;
                }
                // The last two characters are dropped; "xx<INFO SN=\"A\"/>\r\n" starts at index 2
                // and yields "<INFO SN=\"A\"/>".
                StringReader objStringReader = new StringReader(xml.Substring(xmlStart, xml.Length - xmlStart - 2 ));
                XmlReader reader = XmlReader.Create(objStringReader);

                // The loop keeps reading past a matching element that lacks the attribute, so a
                // later element with the same name can still match.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element  && reader.Name.Equals(element) )
                    {

                        if (reader.AttributeCount > 0)
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                // MoveToNextAttribute steps through the attributes in order, and
                                // the first name match returns its value.
                                if (reader.MoveToNextAttribute() && reader.Name.Equals(attribute))
                                    return reader.Value;
                            }
                        }
                    }
                }
                // Reached when the whole document was read without a match.
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Closes the socket when the object is finalized; closeSocket catches its own exceptions.
        /// </summary>
        ~EthernetClient()
        {
            closeSocket() ;
        }
    }//EthernetClient
}
