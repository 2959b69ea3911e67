// Stands in for the panel's ActiveX control (the coclass behind PMANCTRLLib._DPManCtrl), a device
// driver that is not here. It plays a remote keypad of its own: two display rows, five LEDs and an
// edit mode, changed by the keys it is sent. Each command is answered later, on another thread,
// through CommandComplete, as the control does. Commands the project does not use throw.
using System;
using System.Text;
using System.Threading;
using PMANCTRLLib;

namespace PManCtrlStandIn
{
    public class KeypadControl : _DPManCtrl, _DPManCtrlEvents_Event
    {
        /// <summary>
        /// Error id of a wrong password, as the panel protocol numbers it.
        /// </summary>
        public const int BadPassword = 2021;

        // LED field of the display answer: off, on, anything else is flashing.
        private static readonly string[] LedCodes = { "0000", "FFFF", "F0F0" };

        private readonly object _lock = new object();
        private readonly string _password;
        private readonly string _languageMap;
        private int _port;
        private string[] _rows = { "SYSTEM READY", "" };
        // Green, yellow, red, then the two further LEDs; 0 off, 1 on, 2 flashing.
        private int[] _leds = { 1, 0, 0, 0, 0 };
        private bool _editMode;

        public event _DPManCtrlEvents_CommandCompleteEventHandler CommandComplete;
        public event _DPManCtrlEvents_TraceEventHandler Trace;
        public event _DPManCtrlEvents_TransferProgressEventHandler TransferProgress;

        /// <summary>
        /// languageMap: the local characters of the keypad's font, in the order of their codes.
        /// </summary>
        public KeypadControl(string password, string languageMap)
        {
            _password = password;
            _languageMap = languageMap;
        }

        /// <summary>
        /// Asks the caller for the password through CommandComplete ("&lt;PASSWORD/&gt;", answered
        /// in the same string) and connects when it matches.
        /// </summary>
        public int ConnectDirect(int Port)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                string answer = Raise("<PASSWORD/>");
                lock (_lock)
                {
                    _port = answer == _password ? Port : 0;
                }
                Raise("<RESULT ID=\"" + (answer == _password ? 0 : BadPassword) + "\"/>");
            });
            return 0;
        }

        public void Disconnect()
        {
            lock (_lock)
            {
                _port = 0;
            }
        }

        /// <summary>
        /// "&lt;RKD&gt;", each row as 32 hex digits (16 characters), the five LEDs as 4 hex digits
        /// each, the backlight (1), the edit state (2 while editing, else 0), "&lt;/RKD&gt;".
        /// </summary>
        public int CommandGetRKDDisplay()
        {
            return Answer(delegate
            {
                StringBuilder answer = new StringBuilder("<RKD>");
                foreach (string row in _rows)
                {
                    foreach (char c in row.PadRight(16).Substring(0, 16))
                    {
                        answer.Append(((byte)c).ToString("X2"));
                    }
                }
                foreach (int led in _leds)
                {
                    answer.Append(LedCodes[led]);
                }
                answer.Append('1').Append(_editMode ? '2' : '0').Append("</RKD>");
                return answer.ToString();
            });
        }

        /// <summary>
        /// 'E' starts editing the second row and ends it again; while editing, other keys are
        /// typed into that row. Outside edit mode, '1' to '5' step that LED off, on, flashing.
        /// </summary>
        public int CommandRKDKeypress(string Keys)
        {
            return Answer(delegate
            {
                foreach (char key in Keys)
                {
                    if (key == 'E')
                    {
                        if (!_editMode)
                        {
                            _rows[1] = "";
                        }
                        _editMode = !_editMode;
                    }
                    else if (_editMode)
                    {
                        _rows[1] = _rows[1].Length < 16 ? _rows[1] + key : _rows[1];
                    }
                    else if (key >= '1' && key <= '5')
                    {
                        _leds[key - '1'] = (_leds[key - '1'] + 1) % 3;
                    }
                }
                return "<RESULT ID=\"0\"/>";
            });
        }

        /// <summary>
        /// Ends edit mode with the given text as the second row.
        /// </summary>
        public int CommandRKDEditComplete(string Display, string Key)
        {
            return Answer(delegate
            {
                _rows[1] = Display.Length > 16 ? Display.Substring(0, 16) : Display;
                _editMode = false;
                return "<RESULT ID=\"0\"/>";
            });
        }

        /// <summary>
        /// "&lt;MAP&gt;", each local character as 4 hex digits of its Unicode value, "&lt;/MAP&gt;".
        /// </summary>
        public int CommandGetRKDLanguageSpecificMap()
        {
            return Answer(delegate
            {
                StringBuilder answer = new StringBuilder("<MAP>");
                foreach (char c in _languageMap)
                {
                    answer.Append(((int)c).ToString("X4"));
                }
                return answer.Append("</MAP>").ToString();
            });
        }

        // A keypad command is refused (-1) without a connection; otherwise it is accepted (0) and
        // carried out and answered on another thread.
        private int Answer(Func<string> command)
        {
            lock (_lock)
            {
                if (_port == 0)
                {
                    return -1;
                }
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                string answer;
                lock (_lock)
                {
                    answer = command();
                }
                Raise(answer);
            });
            return 0;
        }

        private string Raise(string resultData)
        {
            _DPManCtrlEvents_CommandCompleteEventHandler handler = CommandComplete;
            if (handler != null)
            {
                handler(ref resultData);
            }
            return resultData;
        }

        public int CommandGetInfo() { throw new NotImplementedException(); }
        public int CommandGetStatus() { throw new NotImplementedException(); }
        public int CompressConfig(string Source, string Destination) { throw new NotImplementedException(); }
        public int DecompressConfig(string Source, string Destination) { throw new NotImplementedException(); }
        public int CommandUpload(string PCFilePathName, string DeviceFileName) { throw new NotImplementedException(); }
        public int CommandDownload(string PCFilePathName, string DeviceFileName) { throw new NotImplementedException(); }
        public int CommandGetFileList() { throw new NotImplementedException(); }
        public int CommandGetLogByDate(DateTime Start, DateTime End) { throw new NotImplementedException(); }
        public int CommandDeleteFile(string DeviceFileName) { throw new NotImplementedException(); }
        public string EncryptUserPIN(int UserId, string PIN) { throw new NotImplementedException(); }
        public string DecryptUserPIN(int UserId, string PIN, int NoDigits) { throw new NotImplementedException(); }
        public int CommandDeleteAllFiles() { throw new NotImplementedException(); }
        public int ConnectModem(int Port, string DialNumber, string PreDialString, int DialStringWait) { throw new NotImplementedException(); }
        public int ConnectIP(string Address, int Port) { throw new NotImplementedException(); }
        public int SetDebugLevel(int DebugLevel) { throw new NotImplementedException(); }
        public string GetActivePortsList() { throw new NotImplementedException(); }
        public int CommandGetZoneStatus() { throw new NotImplementedException(); }
        public int CommandGetZoneLog(int ZoneNo) { throw new NotImplementedException(); }
        public int CommandSetZoneInhibit(int State, int ZoneNo) { throw new NotImplementedException(); }
        public int CommandSetZoneIsolate(int State, int ZoneNo) { throw new NotImplementedException(); }
        public int CommandSetZoneSoak(int State, int ZoneNo) { throw new NotImplementedException(); }
        public int CommandFirmwareUpload(string PCFilePathName) { throw new NotImplementedException(); }
        public int CommandSetAreaUnset(int AreaNo) { throw new NotImplementedException(); }
        public int CommandSetAreaFullset(int AreaNo) { throw new NotImplementedException(); }
        public int CommandSetAreaPartsetA(int AreaNo) { throw new NotImplementedException(); }
        public int CommandSetAreaPartsetB(int AreaNo) { throw new NotImplementedException(); }
        public int CommandSetTime(DateTime Time) { throw new NotImplementedException(); }
        public int CommandRestoreAllAlarms() { throw new NotImplementedException(); }
        public int CommandSetEngineerMode(int Mode) { throw new NotImplementedException(); }
        public int CommandGetOutputStatus() { throw new NotImplementedException(); }
        public int CommandOutputTest(int State, int Device, int Index) { throw new NotImplementedException(); }
        public int CommandSetX10_Output(int State, string X10Id) { throw new NotImplementedException(); }
        public int CommandGetWirelessUnenrolledList() { throw new NotImplementedException(); }
        public int CommandGetWirelessLog(int SensorID) { throw new NotImplementedException(); }
        public int CommandGetModemLog(int ModemNo) { throw new NotImplementedException(); }
        public int CommandModemSMSTest(int ModemNo, string PhoneNo, string Msg) { throw new NotImplementedException(); }
        public int CommandModemArcTest(int Index, int Modem_No) { throw new NotImplementedException(); }
        public int CommandGetAccessState() { throw new NotImplementedException(); }
        public int CommandSetSysAlertInhibit(int State, int AlertID) { throw new NotImplementedException(); }
        public int CommandSetSysAlertIsolate(int State, int AlertID) { throw new NotImplementedException(); }
        public int CommandSetEnetAlertInhibit(int State, int AlertID, int GroupID, int NodeID) { throw new NotImplementedException(); }
        public int CommandSetEnetAlertIsolate(int State, int AlertID, int GroupID, int NodeID) { throw new NotImplementedException(); }
        public int CommandRestoreAllSystemAlerts() { throw new NotImplementedException(); }
        public int CommandRestoreAllZoneAlarms() { throw new NotImplementedException(); }
        public int CommandRestoreNodeAlerts(int GroupID, int NodeID) { throw new NotImplementedException(); }
        public int CommandSetSessionLanguage(int Language) { throw new NotImplementedException(); }
        public int CommandGetEnetStatus() { throw new NotImplementedException(); }
        public string EncryptUserWWWPassword(int UserId, string Password) { throw new NotImplementedException(); }
        public int CommandGetNetStatus() { throw new NotImplementedException(); }
        public int CommandSetUserOutput(int State, int OutputNo) { throw new NotImplementedException(); }
        public int CommandConfigurationUpload(string PCFilePathName) { throw new NotImplementedException(); }
        public int CommandConfigurationDownload(string PCFilePathName) { throw new NotImplementedException(); }
        public int CommandGetRKDLanguageSpecificFont() { throw new NotImplementedException(); }
        public int CommandRecoveryfirmware(string PCFilePathName, int port_id) { throw new NotImplementedException(); }
        public int CommandOcxVersion() { throw new NotImplementedException(); }
        public int CommandOcxKey(int Key) { throw new NotImplementedException(); }
        public int CommandOcxKey_Request() { throw new NotImplementedException(); }
        public int CommandGetSDKLicenseLevel() { throw new NotImplementedException(); }
        public int CommandGetArcLog(int Index) { throw new NotImplementedException(); }
        public int CommandGetRemoteMaintenanceReport(int num_evnets) { throw new NotImplementedException(); }
        public int CommandGetRemoteMaintenanceReportbydate() { throw new NotImplementedException(); }
        public int CommandSetpanel(string license, string Serialnum, int SIgnature, string unlockpass) { throw new NotImplementedException(); }
    }
}
