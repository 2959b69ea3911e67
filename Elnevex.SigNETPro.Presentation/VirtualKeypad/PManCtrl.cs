using System;
using System.Threading;
using PMANCTRLLib;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    /// <summary>
    /// ISigNETController over the panel's ActiveX control. Each call starts the control's command
    /// and waits for its answer, which the control hands back later through CommandComplete: an
    /// error is a RESULT with an ID other than 0, anything else is the command's data.
    /// </summary>
    public class PManCtrl : ISigNETController
    {
        private const int ResponseTimeout = 10000;

        private _DPManCtrl _ocx;
        private string _password;
        private string _controllerData;
        private string _languageMap;
        private AutoResetEvent _answered = new AutoResetEvent(false);

        public PManCtrl(_DPManCtrl ocx)
        {
            _ocx = ocx;
            ((_DPManCtrlEvents_Event)ocx).CommandComplete += OnCommandComplete;
        }

        // The control asks for the connection's password with "<PASSWORD/>" and takes the answer
        // from the same string.
        private void OnCommandComplete(ref string resultData)
        {
            if (resultData == "<PASSWORD/>")
            {
                resultData = _password;
                return;
            }
            _controllerData = resultData;
            _answered.Set();
        }

        private bool Run(Func<int> command)
        {
            _answered.Reset();
            return command() == 0 && WaitForResponse();
        }

        public bool WaitForResponse()
        {
            return _answered.WaitOne(ResponseTimeout) && !(_controllerData.StartsWith("<RESULT ID=") && _controllerData != "<RESULT ID=\"0\"/>");
        }

        public bool DecompressConfigurationFile(string compressedFile, string decompressedFile)
        {
            return Run(() => _ocx.DecompressConfig(compressedFile, decompressedFile));
        }

        public bool ConnectDirect(int port, string password)
        {
            _password = password;
            return Run(() => _ocx.ConnectDirect(port));
        }

        public bool ConnectIP(string address, int port, string password)
        {
            _password = password;
            return Run(() => _ocx.ConnectIP(address, port));
        }

        public bool ConnectModem(int port, string dialNumber, string preDialString, int DialStringWait, string password)
        {
            _password = password;
            return Run(() => _ocx.ConnectModem(port, dialNumber, preDialString, DialStringWait));
        }

        public void Disconnect()
        {
            _ocx.Disconnect();
        }

        public bool CommandDownload(string pCFilePathName, string deviceFileName)
        {
            return Run(() => _ocx.CommandDownload(pCFilePathName, deviceFileName));
        }

        public bool GetRKDDisplay()
        {
            return Run(() => _ocx.CommandGetRKDDisplay());
        }

        public bool SendKeyPadKeys(string keys)
        {
            return Run(() => _ocx.CommandRKDKeypress(keys));
        }

        public bool KeypadEditModeComplete(string display, string keyPressed)
        {
            return Run(() => _ocx.CommandRKDEditComplete(display, keyPressed));
        }

        public string getControllerData()
        {
            return _controllerData;
        }

        /// <summary>
        /// Fetches the keypad's map of local characters: "&lt;MAP&gt;", 4 hex digits of Unicode
        /// per character code, "&lt;/MAP&gt;".
        /// </summary>
        public bool GetUnicodeCharacters()
        {
            if (!Run(() => _ocx.CommandGetRKDLanguageSpecificMap()))
            {
                return false;
            }
            _languageMap = _controllerData;
            return true;
        }

        public string GetLanguageSpecificMapChar(int offset)
        {
            if (_languageMap == null && !GetUnicodeCharacters())
            {
                throw new InvalidOperationException("no language map from the keypad");
            }
            return ((char)Convert.ToInt32(_languageMap.Substring(5 + offset * 4, 4), 16)).ToString();
        }

        public void SetPassword(string password)
        {
            _password = password;
        }
    }
}
