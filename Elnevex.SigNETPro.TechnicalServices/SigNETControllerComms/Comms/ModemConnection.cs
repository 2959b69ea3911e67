/*
 * Drives a serial-port modem to exchange commands and files with a remote panel, either by
 * dialling out or by answering incoming calls. Modem entries are read from an XML configuration
 * into a static list shared by every instance, and an instance reserves one entry by setting its
 * busy flag before building a SerialPort for it. For outgoing use, a caller runs connectModemSP
 * and then sendDataSP for each command; port_DataReceived passes each reply to
 * commandResponseFunction, which fills Response and responseStatus. For incoming use, listening
 * hooks port_DataIncoming, which reads the caller's request and then runs a remote maintenance
 * report sequence, an upload or a download, recording outcomes through AccessManage. Short replies
 * are collected as text up to a newline, and bulk replies arrive by YMODEM and, except for
 * downloads, pass through lzo_decompress. DisconnectSP and stopListening close the port and clear
 * the tag's busy flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    public class ModemConnection : externCGlobalFun
    {
        /// <summary>
        /// Created the first time a YMODEM command is handled and then reused for every later
        /// transfer in either direction. It is re-initialised whenever first is 0.
        /// </summary>
        ymodem _recM = null;
        /// <summary>
        /// One port per instance, built by inizialize. Every write, read and event subscription in
        /// this class goes through it, so members other than the constructors assume it is not
        /// null.
        /// </summary>
        SerialPort _modemPort;
        /// <summary>
        /// Tells commandResponseFunction what kind of reply to expect next. sendDataSP sets it from
        /// checkCommand, which can leave a negative value for raw modem text. listening,
        /// stopListening and the reply handlers also set it.
        /// </summary>
        commandGroup _commandM;
        /// <summary>
        /// Last error type reported by port_ErrorReceived. connectModemSP clears it before opening
        /// the port and stops waiting for the dial as soon as it becomes non-zero again.
        /// </summary>
        SerialError _modError;
        /// <summary>
        /// Static, so one list is shared by every instance in the process. Whether an entry can be
        /// picked depends on its busy flag, plus SerialPortObj for incoming use, so a tag must be
        /// released by DisconnectSP, stopListening or freePort before another instance can take it.
        /// </summary>
        static List<ModemTag> modemArray;
        /// <summary>
        /// Null when the instance was built from a bare port number, or when loadSPort found no
        /// matching free entry. Several members read it without checking for null.
        /// </summary>
        ModemTag _tagUsed;

        /// <summary>
        /// Holds the latest reply text. sendDataSP clears it after each write and
        /// commandResponseFunction fills it. It also carries local outcome texts such as the
        /// bad-path message or "upload OK"/"upload KO".
        /// </summary>
        string _responseM = "";
        string _passwordM = "";
        /// <summary>
        /// True when no YMODEM transfer is under way. While it is false, later data events skip
        /// reading the panel's result line and go straight to ymodemTask.
        /// </summary>
        bool _ymodemFree = true;
        /// <summary>
        /// Static and read from SERVER_CONFIG/no_events_report on each (re)load of the list. It is
        /// sent as the argument of rm_report.
        /// </summary>
        static string _nEventsReport = "";
        string _pathAndFileM = "";

        /// <summary>
        /// Values of responseStatus: -2 no free port, 0 waiting for the reply, 1 reply received.
        /// </summary>
        public enum modemComm { IN_USE = -2, NO_RESPONSE_YET = 0, OK = 1 };

        /// <summary>
        /// Besides the modemComm values, it takes -3 at start and after DisconnectSP, and -1 when a
        /// command's reply reports failure or cannot be decoded.
        /// </summary>
        public int responseStatus = -3;

        /// <summary>
        /// Counts data events since the current YMODEM transfer began. Zero means the next transfer
        /// must call ymodem_init_rx or ymodem_init_tx on the reused _recM. Each end of a transfer,
        /// whether success or failure, sets it back to 0.
        /// </summary>
        int first = 0;
        /// <summary>
        /// Used by commandResponseFunction to read the RESULT/ID attribute of the line a panel
        /// sends after a YMODEM command.
        /// </summary>
        checkPannelResp _checkPRespM;
        /// <summary>
        /// Time of the most recent data event, written by both port_DataReceived and
        /// port_DataIncoming.
        /// </summary>
        DateTime _lastDataTime;



        public ModemTag TagUsed
        {
            get { return _tagUsed; }
        }

        public string PathAndFileM
        {
            get { return _pathAndFileM; }
            set { _pathAndFileM = value; }
        }

        /// <summary>
        /// Reports disconnected when no tag is held, so an instance built from a bare port number
        /// never shows another state here.
        /// </summary>
        public ModemTag.modemStatus modemStat
        {
            get
            {
                if (_tagUsed != null) return _tagUsed.status;
                else return ModemTag.modemStatus.disconnected;
            }
        }

        public bool modemOutEn
        {
            get { return (_tagUsed != null) && (_tagUsed.outE); }
        }

        /// <summary>
        /// Static, so every instance sees the value from the last configuration load done by any
        /// instance.
        /// </summary>
        public string nEventsReport
        {
            get { return _nEventsReport; }
        }

        public string Password
        {
            get { return _passwordM; }
            set { _passwordM = value; }
        }

        public string Response
        {
            get { return _responseM; }
        }

        /// <summary>
        /// Opens no tag from the shared list, so _tagUsed stays null. Incoming use (listening)
        /// throws for such an instance, while dialling out works with empty pre-dial and
        /// post-listen strings.
        /// </summary>
        public ModemConnection(string prt, string p_wd)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn\n");

            _checkPRespM = new checkPannelResp();

            inizialize(prt);
            _passwordM = p_wd;
        }


        /// <summary>
        /// The configuration must be loaded before loadSPort, because loadSPort searches the static
        /// list that storeXmlData fills. When no free entry matches, the instance still exists but
        /// has no port, and responseStatus is IN_USE (-2).
        /// </summary>
        public ModemConnection(string config_File, string p_wd, bool upd_Conf, bool in_port)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn\n");

            _checkPRespM = new checkPannelResp();

            storeXmlData(config_File, upd_Conf);

            loadSPort(in_port);

            _passwordM = p_wd;
        }

        /// <summary>
        /// Picks the first entry in list order that matches the direction, marks it busy and builds
        /// its port. Precondition: the static list has already been filled by storeXmlData in this
        /// instance or an earlier one.
        /// </summary>
        public void loadSPort(bool in_port)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:loadSPort\n");


            if (in_port) _tagUsed = modemArray.Find(findIncomingFreePort);
            else _tagUsed = modemArray.Find(findOutgoingFreePort);

            if (_tagUsed != null)
            {
                _tagUsed.busy = true;
                inizialize(_tagUsed.port);

            }
            else
            {
                // _modemPort is left unset here, so any later call that touches the port fails;
                // callers should check responseStatus for -2 first.
                responseStatus = (int)modemComm.IN_USE;
            }
        }

        private bool findFreePort(ModemTag mt)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:findFreePort\n");

            return (!mt.busy);
        }

        /// <summary>
        /// An entry counts as free for incoming use only if it is not busy, has in_enabled set, and
        /// has no port object stored by inizialize.
        /// </summary>
        private bool findIncomingFreePort(ModemTag mt)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:findIncomingFreePort\n");


            return ((!mt.busy) && (mt.inE) && (mt.SerialPortObj == null));
        }

        /// <summary>
        /// Outgoing use ignores SerialPortObj, so an entry enabled in both directions can still be
        /// chosen for dialling after inizialize has stored its port.
        /// </summary>
        private bool findOutgoingFreePort(ModemTag mt)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:findOutgoingFreePort\n");

            return ((!mt.busy) && mt.outE);
        }


        /// <summary>
        /// Reads every MODEM element into a ModemTag, but only on the first call in the process or
        /// when updConf is true; otherwise the existing list is kept as is.
        /// </summary>
        private void storeXmlData(string configFile, bool updConf)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:storeXmlData\n");


            if (modemArray == null || updConf)
            {
                // Clearing keeps the same static list object. Tags that other instances already
                // hold stay referenced by those instances but can no longer be found by loadSPort.
                if (modemArray != null)
                {
                    modemArray.Clear();
                }
                else
                {
                    modemArray = new List<ModemTag>();
                }

                XMLFileManager xmlF = new XMLFileManager(configFile);
                _nEventsReport = xmlF.XMLFileReader("SERVER_CONFIG", "no_events_report", 0);
                int i = 0;

                // Stops at the first index whose port entry is null. For example, with two MODEM
                // elements, the loop reads index 0, then index 1, and ends when index 2 returns
                // null.
                while (xmlF.XMLFileReader("MODEM", "port", i) != null)
                {
                    ModemTag tag = new ModemTag();
                    tag.port = xmlF.XMLFileReader("MODEM", "port", i);
                    tag.preListenString = xmlF.XMLFileReader("MODEM", "pre_listen_string", i);
                    tag.postListenString = xmlF.XMLFileReader("MODEM", "post_listen_string", i);
                    tag.preDialStr = xmlF.XMLFileReader("MODEM", "pre_dial_string", i);
                    // Only the exact text "1" enables a direction; any other value, or a missing
                    // value, leaves it disabled.
                    tag.inE = (xmlF.XMLFileReader("MODEM", "in_enabled", i) == "1" ? true : false);
                    // The index is advanced inside this last read, so every field above must be
                    // read before this line for the same index.
                    tag.outE = (xmlF.XMLFileReader("MODEM", "out_enabled", i++) == "1" ? true : false);
                    modemArray.Add(tag);
                }
                xmlF.removeAll();
            }
        }

        private void inizialize(string port)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:inizialize\n");

            // The configured port number becomes the device name; for example, port "3" opens
            // "COM3".
            string selSerialPort = "COM" + port;

            // Fixed line settings of 115200 baud, no parity, 8 data bits and 1 stop bit. The
            // configuration cannot change them.
            _modemPort = new SerialPort(selSerialPort, 115200, Parity.None, 8, StopBits.One);

            //Set the RTS and DTR properties to "true"
            _modemPort.RtsEnable = true;
            _modemPort.DtrEnable = true;

            // A write that does not finish within 200 ms throws a TimeoutException. Both
            // sendDataSP and connectModemSP catch it and wrap or log it.
            _modemPort.WriteTimeout = 200;

            _modemPort.ErrorReceived += new SerialErrorReceivedEventHandler(port_ErrorReceived);
            // Storing the port on entries enabled in both directions makes findIncomingFreePort
            // skip them from then on.
            if (_tagUsed != null && _tagUsed.inE && _tagUsed.outE)
            {
                _tagUsed.SerialPortObj = _modemPort;
            }
        }

        /// <summary>
        /// Sets the modem up to answer calls. It hooks port_DataIncoming, opens the port, sends AT
        /// followed by the configured pre-listen string, and leaves _commandM at nullCmdIn so the
        /// first incoming line is stored in _responseM for port_DataIncoming to inspect.
        /// </summary>
        public void listening()
        {

            try
            {

                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:listening....\n");
                if (_tagUsed != null && _tagUsed.inE)
                {
                    // Guards against hooking the incoming handler twice, or answering while an
                    // outgoing call is active.
                    if (_tagUsed.status == ModemTag.modemStatus.listening || _tagUsed.status == ModemTag.modemStatus.inConnected)
                    {
                        throw new ModemConnException("Serial Port has already set in listening mode");
                    }
                    if (_tagUsed.status == ModemTag.modemStatus.outConnected)
                    {
                        throw new ModemConnException("Serial connected in outgoing mode");
                    }

                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "listening:tagUsed.inE=" + _tagUsed.inE);

                    // The delegate is kept on the tag so that stopListening can unhook exactly
                    // this handler later.
                    _tagUsed.incDel = new SerialDataReceivedEventHandler(port_DataIncoming);
                    _modemPort.DataReceived += _tagUsed.incDel;


                    // If the port is already open, the handler is hooked but no AT setup is sent
                    // and the status stays as it was.
                    if (!_modemPort.IsOpen)
                    {

                        _modemPort.Open();

                        _modemPort.Write("AT" + "\r\n");
                        // Gives the modem one second to answer AT before the pre-listen string is
                        // sent.
                        Thread.Sleep(1000);
                        _modemPort.Write(_tagUsed.preListenString + "\r\n");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "listening:preListenString=" + _tagUsed.preListenString);
                        _tagUsed.status = ModemTag.modemStatus.listening;
                        _tagUsed.busy = true;
                    }
                    _commandM = commandGroup.nullCmdIn;
                }
                else throw new ModemConnException("Serial Port not initialize or cannot be used for incoming call");

            }
            catch (UnauthorizedAccessException ex)
            {
                // Only an access failure, for example the COM port held by another process,
                // releases the tag here. IO and invalid-state failures are wrapped without
                // disconnecting.
                DisconnectSP();
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.listening:" + ex.Message);
                throw new ModemConnException(ex.Message);
            }
            catch (IOException ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.listening:" + ex.Message);
                throw new ModemConnException(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.listening:" + ex.Message);
                throw new ModemConnException(ex.Message);
            }


        }

        /// <summary>
        /// Releases an incoming-capable tag. It closes the port if open, clears busy, unhooks
        /// port_DataIncoming and sets nullCmdStop so that later events only reach the default
        /// branch. Instances without an in-enabled tag are left untouched.
        /// </summary>
        public void stopListening()
        {

            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn.stopListening\n");
                if (_tagUsed != null && _tagUsed.inE)
                {
                    if (_modemPort.IsOpen)
                    {
                        // The status changes to disconnected only when the port was open; a closed
                        // port keeps its previous status.
                        _tagUsed.status = ModemTag.modemStatus.disconnected;
                        _modemPort.Close();
                    }

                    _tagUsed.busy = false;
                    _modemPort.DataReceived -= _tagUsed.incDel;
                    _commandM = commandGroup.nullCmdStop;
                }
            }
            catch (IOException ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.stopListening:" + ex.Message);
                throw new ModemConnException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any failure other than an IOException is logged and swallowed, so callers such
                // as DisconnectSP continue with their own cleanup.
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.stopListening:" + ex.Message);
                Console.Write(ex.Message);
            }
        }


        /// <summary>
        /// Runs on the serial port's event thread. It only records the error, which connectModemSP
        /// polls during its dial wait.
        /// </summary>
        private void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Console.WriteLine("Error  " + e.EventType);
            LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn:port_ErrorReceived:" + e.EventType);
            _modError = e.EventType;
        }

        /// <summary>
        /// Uses the tag's configured pre-dial string, or none at all when no tag is held.
        /// </summary>
        public bool connectModemSP(string number)
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:connectModemSP\n");
            return connectModemSP(_tagUsed != null ? _tagUsed.preDialStr : "", number);
        }

        /// <summary>
        /// Dials a number and waits for the remote side. It returns true only when DSR is up and
        /// the latest read contains "Login". Every failure, including the timeout below, is caught
        /// here, disconnects the port and returns false, so callers never see an exception from
        /// this method.
        /// </summary>
        public bool connectModemSP(string preDial, string number)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:connectModemSP\n");

                // Refuses to dial while an answered call is in progress on an in-enabled tag.
                if ((_tagUsed != null) && (_tagUsed.inE) && (_tagUsed.status == ModemTag.modemStatus.inConnected))
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.connectModemSP:incoming call connected");
                    return false;
                }
                // For an in-enabled tag that is listening, this closes the port and unhooks
                // port_DataIncoming so that the port can be reopened for dialling below.
                if (modemStat != ModemTag.modemStatus.outConnected)
                    stopListening();


                if (!_modemPort.IsOpen)
                {
                    if (_tagUsed != null) _tagUsed.busy = true;

                    // Resets the error recorded by earlier sessions so that only errors from this
                    // dial abort the wait.
                    _modError = 0;
                    _modemPort.Open();

                    _modemPort.Write("AT" + "\r\n");
                    Thread.Sleep(1000);
                    _modemPort.Write((_tagUsed != null ? _tagUsed.postListenString : "") + "\r\n");
                    Thread.Sleep(1000);
                    // Hooked before dialling so that replies to the dial strings and to later
                    // commands reach commandResponseFunction.
                    _modemPort.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);


                    // Both dial strings are sent with the flag set to true, so sendDataSP writes
                    // them even before a carrier is present. If checkCommand does not recognise
                    // them, they are written unchanged.
                    if (preDial != "")
                    {
                        sendDataSP(preDial + "\r\n", true);
                    }
                    sendDataSP("ATDT" + number + "\r\n", true);

                    int i = 0;
                    bool connect = false;

                    // Loops until DSR is high and the same pass has seen "Login". connect reflects
                    // only the most recent read, so both conditions must hold at the same time.
                    while (!_modemPort.DsrHolding || !connect)
                    {
                        if (_modError.GetHashCode() > 0)
                        {
                            throw new ModemConnException(_modError);
                        }

                        string str = _modemPort.ReadExisting();
                        // Any text already read by port_DataReceived for this event is no longer
                        // in the buffer, so it is not seen by this check.
                        connect = str.Contains("Login");

                        Thread.Sleep(4000);
                        Console.WriteLine("SP waiting.....");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:connectModemSP:SP waiting.....\n");
                        // The check uses post-increment, so the timeout is thrown on the 17th
                        // pass, after 17 sleeps of 4 s, that is 68 s, plus the 2 s of setup. The
                        // exception is then caught below, which calls DisconnectSP again and
                        // returns false.
                        if (i++ > 15)
                        {
                            DisconnectSP();
                            throw new ModemConnException("Timeout. Check either number or Password!");
                        }
                    }
                }
                else
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.connectModemSP:The connection has already been opened.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.connectModemSP:" + ex.Message);
                DisconnectSP();
                return false;
            }
        }

        /// <summary>
        /// Writes one command to the open port. A name recognised by checkCommand is wrapped in the
        /// panel frame with the password; other text is written raw, but only when the flag allows
        /// it. Sending requires either a carrier or the flag set to true. Afterwards _responseM is
        /// empty and responseStatus is 0, waiting for the reply.
        /// </summary>
        public void sendDataSP(string command, bool predialOrModemComm)
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:sendDataSP\n");

                if ((_modemPort != null) && (_modemPort.IsOpen))
                {
                    if ((_modemPort.CDHolding) || (predialOrModemComm))
                    {
                        Thread.Sleep(125);
                        // A negative result marks text that is not a panel command, for example AT
                        // strings. It is still stored in _commandM, which sends the replies to the
                        // default branch of commandResponseFunction.
                        _commandM = (commandGroup)checkCommand(command);
                        if ((int)_commandM >= 0)
                        {
                            string parameter = "";
                            {

                                if ((_commandM == commandGroup.settime) || (_commandM == commandGroup.rm_complete))
                                {
                                    // The parameter is the count of whole seconds since the start
                                    // of the year 2000, in local time. For example, exactly one
                                    // day after that instant gives " 86400".
                                    TimeSpan now = DateTime.Now - DateTime.Parse("1/1/2000");
                                    parameter = " " + (int)now.TotalSeconds;
                                }
                                else if (_commandM == commandGroup.rm_next_report)
                                {
                                    DateTime dtD = DateTime.Now;
                                    // Chooses the due date from the number of space-separated
                                    // words: one word lets updDDNxtRep compute it from the tag's
                                    // stored due date and frequency, two words give a date, and
                                    // three give a date plus a time. With four or more words, the
                                    // current time is used.
                                    if (command.Split(' ').Length == 1)
                                    { dtD = updDDNxtRep(_tagUsed.mDueDate, _tagUsed.rmFreqNxRep); }
                                    else if (command.Split(' ').Length == 2)
                                    {
                                        dtD = DateTime.Parse(command.Split(' ')[1]);

                                    }
                                    else if (command.Split(' ').Length == 3)
                                    {
                                        dtD = DateTime.Parse(command.Split(' ')[1] + " " + command.Split(' ')[2]);
                                    }
                                    TimeSpan now = dtD - DateTime.Parse("1/1/2000");
                                    parameter = " " + (int)now.TotalSeconds;
                                    // Only the command word is kept, because the date has already
                                    // been turned into the seconds parameter.
                                    command = command.Split(' ')[0];
                                    // The chosen date is written back to the tag, so the next
                                    // single-word rm_next_report computes from it.
                                    _tagUsed.mDueDate = dtD;
                                }
                                string commandText = command + parameter;
                                // The frame is a 0x01 byte, the password, '&', the command with
                                // its parameter, and a carriage return.
                                command = "\x01" + _passwordM + "&" + commandText + "\r";
                                Console.WriteLine(commandText);

                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:sendDataSP:" + commandText);
                            }
                        }
                        else
                        {
                            // Unknown text is an error only for panel commands. With the flag set
                            // to true, it falls through and is written as it is.
                            if (!predialOrModemComm)
                                throw new ModemConnException(command + "  is a Wrong COMMAND!");
                        }
                        _modemPort.Write(command);
                        // The reply state is reset only after the write. The panel's reply is then
                        // collected by the data event handlers into the cleared _responseM.
                        _responseM = "";
                        responseStatus = (int)modemComm.NO_RESPONSE_YET;
                    }
                    else
                    {
                        // With no carrier, an outgoing call is torn down before the error is
                        // raised. This member reads _tagUsed without a null check.
                        if (_tagUsed.status == ModemTag.modemStatus.outConnected)
                        {
                            DisconnectSP();
                        }
                        throw new ModemConnException("NO Carrier is detected, check the Com Port Number and try to connect again!");
                    }
                }
                else
                {
                    throw new ModemConnException("Check the Connection Status");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("check command " + ex.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.sendDataSP: check command " + ex.Message);
                // Every failure, including the ones thrown above, is rethrown as a
                // ModemConnException whose message nests the inner one.
                throw new ModemConnException("ModemConn: sendData: check command " + ex.Message);
            }

        }

        /// <summary>
        /// Called from both data event handlers, once per DataReceived event, so each call handles
        /// only the bytes available at that moment. It acts according to _commandM: short text
        /// replies, YMODEM receives that are decompressed or saved to a file, YMODEM sends of a
        /// file, and idle line reads. Each finished command sets _commandM back to nullCmd.
        /// </summary>
        void commandResponseFunction()
        {

            //wait for check command
            switch (_commandM)
            {
                case commandGroup.info_time:
                case commandGroup.info_sn:
                case commandGroup.settime:
                case commandGroup.rm_complete:
                case commandGroup.rm_next_report:
                    // A reply may arrive over several events, so the text is appended until it
                    // ends with '\n'; only then is the command treated as answered.
                    _responseM += _modemPort.ReadExisting();
                    if ((_responseM.Length > 0) && (_responseM[_responseM.Length - 1] == '\n'))
                    {
                        Console.WriteLine(_responseM);
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:commandResponseFunction:" + _responseM);
                        _commandM = commandGroup.nullCmd;

                        responseStatus = (int)modemComm.OK;

                    }
                    break;
                case commandGroup.status:
                case commandGroup.output_status:
                case commandGroup.zone_status:
                case commandGroup.download:
                case commandGroup.rm_report:

                    int rxResult;

                    // The first YMODEM command creates the receiver. Later commands reuse it and
                    // call ymodem_init_rx only on the first event of each transfer (first == 0).
                    if (_recM == null)
                    {
                        _recM = new ymodem(_modemPort, "");
                        first++;
                    }
                    else if (first++ == 0)
                    {
                        _recM.ymodem_init_rx();
                    }

                    // Only at the start of a transfer does the panel send one text line with the
                    // command's result; a RESULT/ID other than "0" ends the command with status -1
                    // before any YMODEM data is read.
                    if (_ymodemFree)
                    {
                        Thread.Sleep(10);
                        _responseM = _modemPort.ReadLine();
                        Console.WriteLine("Command sent result: " + new ymodemException(_responseM).message);
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:Command sent result: " + new ymodemException(_responseM).message);

                        if (_checkPRespM.readXmlAtt(_responseM, "RESULT", "ID") != "0")
                        {
                            responseStatus = -1;
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 3, "ModemConn:commandResponseFunction:Command " + _commandM + " fail\n");
                            _commandM = commandGroup.nullCmd;
                            _ymodemFree = true;
                            first = 0;
                            break;
                        }
                    }

                    // By the checks below, 0 means the transfer is still running, 1 means it is
                    // complete, and any other value is treated as a failure.
                    rxResult = _recM.ymodemTask();

                    if (rxResult == 0)
                    {
                        _ymodemFree = false;
                        responseStatus = (int)modemComm.NO_RESPONSE_YET;
                    }
                    else if (rxResult == 1)
                    {
                        // The received payload is copied into a fixed buffer of 1024 bytes.
                        byte[] data = new byte[1024];
                        _recM.getData(ref data, 0);
                        if (_commandM != commandGroup.download)
                        {
                            // The value taken from the start of the buffer is used as the
                            // decompressed size. The compressed bytes start at offset 4, so the
                            // length passed to lzo_decompress is the received length minus 4.
                            uint lzo_ogg = net_net2hl_(data);
                            int r = -2;
                            byte[] pm = null;
                            int lunPm = 0;
                            if (lzo_ogg < int.MaxValue)
                            {
                                pm = new byte[lzo_ogg + 1];
                                _recM.getData(ref data, 4);
                                r = lzo_decompress(data, _recM.getLengData() - 4, pm, ref lunPm);
                            }
                            // Success depends only on the reported output length fitting inside
                            // pm; the return code r is only logged. For example, a size of 500
                            // gives a pm of 501 bytes, and an output length of 500 puts a zero at
                            // pm[500] and decodes 500 characters.
                            if ((pm != null) && (lunPm >= 0) && (lunPm < pm.Length))
                            {
                                pm[lunPm] = 0;
                                Console.WriteLine("lzo_decompress->" + r);
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:lzo_decompress->" + r);
                                _responseM = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(pm, 0, lunPm);
                                Console.WriteLine("str_decompressed->" + _responseM);
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:str_decompressed->" + _responseM);
                                responseStatus = (int)modemComm.OK;
                            }
                            else
                            {
                                responseStatus = -1;
                                Console.WriteLine("Command " + _commandM + " fail");
                                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 3, "ModemConn:commandResponseFunction:Command " + _commandM + " fail\n");
                            }
                        }
                        else
                        {
                            // A download is not decompressed, and the whole 1024-byte buffer is
                            // decoded and written, whatever the actual received length.
                            // PathAndFileM must be set before the download command is sent.
                            _responseM = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(data, 0, data.Length);
                            responseStatus = (int)modemComm.OK;
                            if (checkPath(_pathAndFileM))
                            {
                                WriteFile(_pathAndFileM, _responseM);
                            }
                            else
                            {
                                _responseM = "ERRORE Path file: " + _pathAndFileM;
                                responseStatus = -1;
                            }
                        }
                        // Resets the shared transfer state so that the next YMODEM command
                        // re-initialises _recM.
                        _commandM = commandGroup.nullCmd;
                        _ymodemFree = true;
                        first = 0;
                    }
                    else
                    {
                        responseStatus = -1;
                        Console.WriteLine("Command " + _commandM + " fail");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 3, "ModemConn:commandResponseFunction:Command " + _commandM + " fail\n");
                        _commandM = commandGroup.nullCmd;
                        _ymodemFree = true;
                        first = 0;
                    }

                    break;

                // Sends the file at PathAndFileM by YMODEM. The outcome goes only into _responseM
                // as "upload OK" or "upload KO"; responseStatus is not changed in this branch and
                // keeps the 0 set by sendDataSP.
                case commandGroup.upload:
                    string fileData = "";

                    if (checkPath(_pathAndFileM))
                    {
                        // The file is read again on every event of the transfer, but only the
                        // first event hands it to the sender.
                        ReadFile(_pathAndFileM, -1, ref fileData);
                    }
                    else
                    {
                        // On a bad path, the command is abandoned without setting responseStatus,
                        // so callers see only the error text in Response.
                        _responseM = "ERRORE Path file: " + _pathAndFileM;
                        _commandM = commandGroup.nullCmd;
                        _ymodemFree = true;
                        first = 0;
                        break;
                    }

                    if (_recM == null)
                    {
                        _recM = new ymodem(_modemPort, fileData);
                        first++;
                    }
                    else if (first++ == 0)
                    {
                        _recM.ymodem_init_tx(fileData, "", 0);
                    }

                    // At the start of the upload, the panel's reply text is added to _responseM
                    // and logged.
                    if (_ymodemFree)
                    {
                        Thread.Sleep(10);
                        _responseM += _modemPort.ReadExisting();
                        Console.WriteLine("Command sent result: " + new ymodemException(_responseM).message);
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 3, "ModemConn:commandResponseFunction:Command sent result: " + new ymodemException(_responseM).message);
                    }
                    int txResult = _recM.ymodemTask();

                    if (txResult == 0)
                    {
                        _ymodemFree = false;
                    }
                    else if (txResult == 1)
                    {
                        Console.WriteLine("upload OK");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:upload OK");
                        _responseM = "upload OK";
                        _commandM = commandGroup.nullCmd;
                        _ymodemFree = true;
                        first = 0;
                    }
                    else
                    {
                        Console.WriteLine("upload KO");
                        LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:upload KO");
                        _responseM = "upload KO";
                        _commandM = commandGroup.nullCmd;
                        _ymodemFree = true;
                        first = 0;
                    }
                    break;

                // Idle after a finished command: it reads and logs one line, then drops any unread
                // input. When the tag is in an incoming call or listening, it switches to
                // nullCmdIn so that the next line is kept for port_DataIncoming.
                case commandGroup.nullCmd:
                    string str_txt = _modemPort.ReadLine();
                    Console.WriteLine("Command result: " + new ymodemException(str_txt).message);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:Command result: " + new ymodemException(str_txt).message);
                    Console.WriteLine("NULL command " + str_txt);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:NULL command " + str_txt);
                    _modemPort.DiscardInBuffer();

                    if (_tagUsed.status == ModemTag.modemStatus.inConnected ||
                        _tagUsed.status == ModemTag.modemStatus.listening)
                    {
                        _commandM = commandGroup.nullCmdIn;
                    }

                    break;

                // Stores a whole line in _responseM. port_DataIncoming then searches it for
                // REMOTEMINFO, UPLOAD or DOWNLOAD.
                case commandGroup.nullCmdIn:
                    _responseM = _modemPort.ReadLine();
                    Console.WriteLine("NULL Comand Incoming");
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:NULL Comand Incoming");
                    break;

                // Covers any other value, such as nullCmdStop or the negative value left by a raw
                // modem command. Nothing is read, so the data stays in the input buffer.
                default:
                    Console.WriteLine("modem's command");
                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:commandResponseFunction:modem's command");
                    break;
            }
        }

        /// <summary>
        /// Event handler for outgoing sessions, hooked by connectModemSP. It runs on the serial
        /// port's event thread, so every exception is logged here rather than passed on.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:port_DataReceived");
            _lastDataTime = DateTime.Now;
            // Carrier detect on any event marks the outgoing call as connected.
            if ((_tagUsed != null) && _modemPort.CDHolding)
            {
                _tagUsed.status = ModemTag.modemStatus.outConnected;
            }
            try
            {
                commandResponseFunction();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.port_DataReceived:" + ex.Message);
            }

        }


        /// <summary>
        /// Event handler for answered calls, hooked by listening. It first collects the reply
        /// through commandResponseFunction, then moves the call's state machine on according to
        /// serverReceiveMode. Any failure is recorded against the current installation, and
        /// _commandM returns to nullCmdIn.
        /// </summary>
        private void port_DataIncoming(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                _tagUsed.busy = true;
                _lastDataTime = DateTime.Now;
                // a call starts in pending mode; its later data keeps the mode its first data chose
                if (_tagUsed.status != ModemTag.modemStatus.inConnected)
                    _tagUsed.serverReceiveMode = ServerReceiveMode.pending;

                // Without carrier, the tag goes back to listening, so the next event resets the
                // mode to pending as well.
                if ((_modemPort.CDHolding) && _modemPort.IsOpen)
                {
                    _tagUsed.status = ModemTag.modemStatus.inConnected;
                }
                else
                {
                    _tagUsed.status = ModemTag.modemStatus.listening;
                }

                commandResponseFunction();
                checkPannelResp checkPResp = new checkPannelResp();

                // A failed reply with no RESULT/ID at all is treated as a timeout and goes to the
                // catch block below; a failed reply that does carry an ID goes on to the state
                // machine.
                if ((responseStatus == -1) && (_tagUsed.prevComm != "nullCmdIn"))
                {
                    if (checkPResp.readXmlAtt(_responseM, "RESULT", "ID") == "")
                    {
                        throw new ModemConnException(ModemConnException.ModemExceptions.modemTimeOut, "Receive Report Failed");
                    }

                }

                switch (_tagUsed.serverReceiveMode)
                {
                    case ServerReceiveMode.pending:        //Check if incoming call needs remote maintenance, upload or dowload

                        // The first line of a call decides the mode. A line matching none of the
                        // three keywords leaves the mode at pending, so the next line is checked
                        // again.
                        if (_responseM.Contains("REMOTEMINFO"))
                        {
                            //remote maintenance request

                            _tagUsed.serverReceiveMode = ServerReceiveMode.remoteMaintenance;
                            // The installation id must parse as an integer; otherwise int.Parse
                            // throws and the catch block records the failure.
                            string RID = checkPResp.readXmlAtt(_responseM, "REMOTEMINFO", "INSTALLATION_ID");
                            AccessManage accM = new AccessManage();
                            accM.readParam(int.Parse(RID));

                            // The mode is already set to remoteMaintenance at this point. When
                            // maintenance is disabled, the call stays in that mode with remMantID
                            // not updated, and no command is sent.
                            if (accM.installParam.RMEnable != 1)
                            { break; }

                            Console.WriteLine(_responseM);
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:port_DataIncoming:" + _responseM + "\n");

                            // Later panel frames for this call use the installation's stored
                            // password, not the one given to the constructor.
                            _passwordM = accM.installParam.Password;
                            _tagUsed.remMantID = RID;
                            _tagUsed.rmFreqNxRep = accM.installParam.Frequency;
                            _tagUsed.mDueDate = accM.installParam.ServiceReportDueDate;
                            // Starts the report sequence rm_report, rm_next_report, rm_complete.
                            // prevComm records which step is waiting for its reply.
                            sendDataSP("rm_report " + _nEventsReport, true);
                            _tagUsed.prevComm = "rm_report";
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "rm_report sent to RID:" + _tagUsed.remMantID);
                            // The pause leaves the panel time to answer before the handler
                            // returns.
                            Thread.Sleep(5000);


                        }
                        else if (_responseM.Contains("UPLOAD"))
                        {
                            // A panel UPLOAD request is answered with the "upload" command, which
                            // makes commandResponseFunction send the file at PathAndFileM.
                            _tagUsed.serverReceiveMode = ServerReceiveMode.Upload;
                            string RID = checkPResp.readXmlAtt(_responseM, "UPLOAD", "INSTALLATION_ID");

                            Console.WriteLine(_responseM);
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:port_DataIncoming:" + _responseM + "\n");

                            _tagUsed.remMantID = RID;
                            sendDataSP("upload", true);
                            _tagUsed.prevComm = "upload";
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "upload sent to RID:" + _tagUsed.remMantID);
                            Thread.Sleep(5000);

                        }
                        else if (_responseM.Contains("DOWNLOAD"))
                        {
                            _tagUsed.serverReceiveMode = ServerReceiveMode.Download;
                            string RID = checkPResp.readXmlAtt(_responseM, "DOWNLOAD", "INSTALLATION_ID");

                            Console.WriteLine(_responseM);
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:port_DataIncoming:" + _responseM + "\n");

                            _tagUsed.remMantID = RID;
                            sendDataSP("download", true);
                            _tagUsed.prevComm = "download";
                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "download sent to RID:" + _tagUsed.remMantID);
                            Thread.Sleep(5000);
                        }

                        break;

                    case ServerReceiveMode.remoteMaintenance:
                        // An empty remMantID means no report sequence is active, so replies are
                        // ignored.
                        if (_tagUsed.remMantID != "")
                        {
                            // The step is taken from prevComm rather than _commandM, because
                            // _commandM has already been reset to nullCmd once the reply was
                            // complete.
                            commandGroup command = (commandGroup)checkCommand(_tagUsed.prevComm);
                            AccessManage accM = new AccessManage();

                            switch (command)
                            {
                                case commandGroup.rm_report:

                                    // An empty ID means the reply is not complete yet; this step
                                    // then waits for the next event.
                                    string result = checkPResp.readXmlAtt(_responseM, "RESULT", "ID");

                                    if (result != "")//la stringa di risposta comprende ID
                                    {
                                        if (result != "0")//c'è errore
                                        {
                                            _commandM = commandGroup.nullCmdIn;
                                            _tagUsed.prevComm = "nullCmdIn";
                                            // A non-zero result stores a failed report with status
                                            // 99 and the panel's code, and ends the sequence.
                                            accM.insertServiceReport(int.Parse(_tagUsed.remMantID), "", 99, result);
                                            accM.updateReportUpdate(int.Parse(_tagUsed.remMantID), 99);
                                            accM.updateTblInstallations(int.Parse(_tagUsed.remMantID), 99);
                                        }
                                        else if (checkPResp.readXmlAtt(_responseM, "INFO", "TYPE") != "")
                                        {
                                            Thread.Sleep(1000);
                                            // The report text is stored with status 5 before the
                                            // due date is sent. If a later step fails, it is
                                            // updated through updateLastReport or removed through
                                            // deleteLast.
                                            accM.insertServiceReport(int.Parse(_tagUsed.remMantID), _responseM, 5, "0");
                                            sendDataSP("rm_next_report", true);
                                            _tagUsed.prevComm = "rm_next_report";
                                            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn:port_DataIncoming:Command:" + _tagUsed.prevComm);

                                        }

                                    }

                                    break;

                                // The reply's content is not checked: any complete reply moves on
                                // to rm_complete.
                                case commandGroup.rm_next_report:
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn: port_DataIncoming: rm_next_report result: \n" + _responseM);
                                    sendDataSP("rm_complete", true);
                                    _tagUsed.prevComm = "rm_complete";
                                    Thread.Sleep(3000);
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn: port_DataIncoming: rm_complete Command\n");
                                    updDDNxtRep(_tagUsed.mDueDate, _tagUsed.rmFreqNxRep);


                                    break;


                                case commandGroup.rm_complete:

                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn: port_DataIncoming: rm_complete result: \n" + _responseM);
                                    string res = checkPResp.readXmlAtt(_responseM, "RESULT", "ID");

                                    // On a non-zero result, the report stored at the rm_report
                                    // step is deleted and both tables are marked with 99;
                                    // otherwise they are marked with 5.
                                    if (res != "")
                                    {
                                        int reportStatus = 5;
                                        if (res != "0")
                                        {
                                            accM.deleteLast(int.Parse(_tagUsed.remMantID));
                                            reportStatus = 99;
                                        }
                                        accM.updateReportUpdate(int.Parse(_tagUsed.remMantID), reportStatus);
                                        accM.updateTblInstallations(int.Parse(_tagUsed.remMantID), reportStatus);
                                        // Clearing the id ends the sequence, so later replies in
                                        // this mode are ignored.
                                        _tagUsed.remMantID = "";

                                        _commandM = commandGroup.nullCmdIn;
                                        _tagUsed.prevComm = "nullCmdIn";
                                    }
                                    break;

                                default:
                                    LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 4, "ModemConn: port_DataIncoming: wrong command: \n" + _commandM);
                                    break;

                            }

                            // Cleared after each step so that the next reply accumulates from
                            // empty.
                            _responseM = "";
                        }
                        break;
                    // Each later event in this mode sends the command again. sendDataSP sets
                    // _commandM back to the transfer command and clears _responseM, but it does
                    // not reset first or _ymodemFree.
                    case ServerReceiveMode.Download:
                        sendDataSP("download", true);

                        break;

                    case ServerReceiveMode.Upload:

                        sendDataSP("upload", true);

                        break;

                }

            }
            catch (Exception ex)
            {
                // The inner try keeps a failure while recording (for example, int.Parse on a bad
                // id) from escaping the event handler.
                try
                {
                    if (_tagUsed.remMantID != "")
                    {
                        int errorCode = 3009;

                        // The exact type is compared, so only a ymodemException itself gives 3007;
                        // every other exception gives 3009.
                        var res = ex.GetType().ToString() == typeof(ymodemException).ToString() ? "3007" : errorCode.ToString();

                        AccessManage accM = new AccessManage();
                        // Once the report has been stored (at the rm_next_report or rm_complete
                        // step), the existing row is updated; earlier failures insert a new failed
                        // report instead.
                        if ((_tagUsed.prevComm == "rm_next_report") || (_tagUsed.prevComm == "rm_complete")) accM.updateLastReport(int.Parse(_tagUsed.remMantID), res);
                        else accM.insertServiceReport(int.Parse(_tagUsed.remMantID), "", 99, res);

                        accM.updateReportUpdate(int.Parse(_tagUsed.remMantID), 99);
                        accM.updateTblInstallations(int.Parse(_tagUsed.remMantID), 99);
                    }
                    // The handler goes back to waiting for a line. remMantID is not cleared here.
                    _commandM = commandGroup.nullCmdIn;
                    _tagUsed.prevComm = "nullCmdIn";
                    Console.Write(ex.Message);
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn:port_DataIncoming:" + ex.TargetSite + " " + ex.Source + " " + ex.Message);
                }
                catch (Exception ex2)
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn:port_DataIncoming:" + ex2.TargetSite + " " + ex2.Source + " " + ex2.Message);
                }
            }
        }

        /// <summary>
        /// Closes the port and releases the tag whatever the session type. For listening or
        /// answered calls it goes through stopListening; otherwise it unhooks port_DataReceived. It
        /// then resets responseStatus to -3. _modemPort must be set.
        /// </summary>
        public void DisconnectSP()
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:DisconnectSP");

            if ((_tagUsed != null) &&
                ((_tagUsed.status == ModemTag.modemStatus.listening) ||
                 (_tagUsed.status == ModemTag.modemStatus.inConnected)))
            {
                stopListening();
            }
            else
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the handler that connectModemSP added.
                _modemPort.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
            }

            _modemPort.Close();
            // Waits 2 s after closing the port before the tag is marked free.
            Thread.Sleep(2000);

            if (_tagUsed != null)
            {
                _tagUsed.status = ModemTag.modemStatus.disconnected;
                _tagUsed.busy = false;
            }

            responseStatus = -3;
        }

        /// <summary>
        /// Clears busy so another instance can take the entry, without closing the port or changing
        /// the status. _tagUsed must not be null.
        /// </summary>
        public void freePort()
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:freePort\n");
            _tagUsed.busy = false;
        }

        /// <summary>
        /// The port is disconnected and disposed only if it is still open, and any failure is
        /// logged and swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:Dispose\n");
                if (_modemPort.IsOpen)
                {
                    DisconnectSP();
                    _modemPort.Dispose();
                }
            }
            catch
            {
                Console.WriteLine("ERROR!!!");
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ModemConn.Dispose:ERROR!!!\n");
            }
        }


        /// <summary>
        /// Returns the same text as the Response property.
        /// </summary>
        public string getRespone()
        {
            return _responseM;
        }

        /// <summary>
        /// Only closes and disposes an open port. The tag's busy flag is left as is, so the entry
        /// stays reserved unless DisconnectSP, stopListening or freePort ran before.
        /// </summary>
        ~ModemConnection() //Destructor
        {
            LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "ModemConn:~ModemConn\n");

            if ((_modemPort != null) && (_modemPort.IsOpen))
            {
                _modemPort.Close();
                _modemPort.Dispose();
            }
        }
    }

}
