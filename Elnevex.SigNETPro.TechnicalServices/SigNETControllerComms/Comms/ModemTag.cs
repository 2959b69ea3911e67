using System;
using System.IO.Ports;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// Data structure used to store all data for a modem
    /// and handle communications over it
    /// </summary>
    public class ModemTag
    {
        //modem status
        public enum modemStatus { disconnected = 0, listening = 1, inConnected = 2, outConnected = 3 };

        //the port number for the modem
        public string port;
        //the modem string for listening
        public string preListenString;
        //the modem string used after listening
        public string postListenString;
        //the modem strings for dialling out
        public string preDialStr;
        /// <summary>
        /// Holds the strings to wait for while the pre-dial string is sent.
        /// </summary>
        public string preDialWait;

        //flag true for enabled incoming calls
        public bool inE;
        //flag true for enabled outgoing calls
        public bool outE; 
        //operation in progress flag for the modem
        public bool busy;
        //modem error string
        public string hwError;

        //port
        public SerialPort SerialPortObj;
        //incoming event handler delegate 
        public SerialDataReceivedEventHandler incDel;

        //the current status of the modem
        public modemStatus status;

        //the id of the currently connected dial out mantrap, empty string for inbound or none at all
        public string remMantID;

        //remote response frequency
        public int rmFreqNxRep;
        
        //the previous command line sent (used for testing)
        public string prevComm;

        //closing time for the outbound connection
        public DateTime mDueDate;

        //Server Receive mode
        public ServerReceiveMode serverReceiveMode;

        /// <summary>
        /// Constructor to build an active modem tag
        /// </summary>
        /// <param name="port_">Port</param>
        /// <param name="preListenString_">Listen portion of startup string</param>
        /// <param name="postListenString_">Post listen portion of startup string</param>
        /// <param name="preDialStr_">Pre-dial portion of dial string</param>
        /// <param name="preDialWait_">Strings to wait for during preDial</param>
        /// <param name="inE_">Incoming calls enable</param>
        /// <param name="outE_">Outgoing calls enabled</param>
        /// <param name="rmFreqNxRep_">Remote response frequency</param>
        public ModemTag(string port_, string preListenString_, string postListenString_, string preDialStr_, string preDialWait_, 
            string inE_, string outE_, 
            int rmFreqNxRep_) 
		{
            port = port_;
            preListenString = preListenString_;
            postListenString = postListenString_;
            preDialStr = preDialStr_;
            preDialWait = preDialWait_;
            // Only the exact string "1" enables incoming calls; "0", "true", an empty string or
            // null all leave the flag false.
            inE = (inE_ == "1" ? true : false);
            // Outgoing calls follow the same rule: only "1" enables them, and anything else, null
            // included, disables them.
            outE = (outE_ == "1" ? true : false);
            busy = false;
            // A new tag always starts disconnected and not busy, whatever the settings passed in.
            status = modemStatus.disconnected;
            rmFreqNxRep = rmFreqNxRep_;
            prevComm = "";
            // DateTime.MinValue marks that no outbound connection has a closing time yet.
            mDueDate = DateTime.MinValue;
            
		}

        /// <summary>
        /// Constructor to build a blank modem tag
        /// </summary>
        public ModemTag()
        {
            port = "";
            preListenString = "";
            postListenString = "";
            preDialStr = "";
            preDialWait = "";
            // Unlike the settings constructor, a blank tag allows calls in both directions by
            // default.
            inE = true;
            outE = true;
            busy = false;
            status = modemStatus.disconnected;
            // The blank tag starts with an empty remote id, meaning no dial-out site is connected;
            // the settings constructor leaves it null.
            remMantID = "";
            // A blank tag uses a remote response frequency of 6.
            rmFreqNxRep = 6;
            prevComm = "";
            mDueDate = DateTime.MinValue;
        }
	}
}
