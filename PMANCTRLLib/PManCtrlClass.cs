/*
 * Gives .NET code a typed handle on a COM control: constructing the class asks COM to create the
 * object registered under the class GUID, and each member, having no body, forwards its call to
 * that object. Methods take integers, BSTR strings or DateTime values and mostly return an int
 * computed by the control, while four return strings and Disconnect returns nothing. No fields are
 * declared, so the managed side keeps no state of its own. The three events at the end carry calls
 * from the control back to .NET handlers through its source interface.
 */
namespace PMANCTRLLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes new PManCtrlClass() create the COM object with that CLSID,
    /// and creation throws a COMException if no such class is registered. ClassInterfaceType.None
    /// stops a class interface being generated, so callers reach the members through the
    /// implemented interfaces. ComSourceInterfaces names _DPManCtrlEvents as the outgoing interface
    /// the events bind to.
    /// </summary>
    [ComImport, ComSourceInterfaces(typeof(_DPManCtrlEvents)), Guid("0D5A1EF1-18FA-4686-AEDB-62AA9AB0ADF2"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class PManCtrlClass : _DPManCtrl, PManCtrl, _DPManCtrlEvents_Event
    {
        /// <summary>
        /// DispId 1 is not declared here; the numbering starts at 2.
        /// </summary>
        [DispId(2)]
        public virtual extern int ConnectDirect(int Port);
        /// <summary>
        /// Methods without arguments still make a full COM call, and the int they return is
        /// whatever the control produces.
        /// </summary>
        [DispId(3)]
        public virtual extern int CommandGetInfo();
        [DispId(4)]
        public virtual extern int CommandGetStatus();
        [DispId(5)]
        public virtual extern int CompressConfig([MarshalAs(UnmanagedType.BStr)] string Source, [MarshalAs(UnmanagedType.BStr)] string Destination);
        [DispId(6)]
        public virtual extern int DecompressConfig([MarshalAs(UnmanagedType.BStr)] string Source, [MarshalAs(UnmanagedType.BStr)] string Destination);
        [DispId(7)]
        public virtual extern void Disconnect();
        [DispId(8)]
        public virtual extern int CommandUpload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName, [MarshalAs(UnmanagedType.BStr)] string DeviceFileName);
        [DispId(9)]
        public virtual extern int CommandDownload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName, [MarshalAs(UnmanagedType.BStr)] string DeviceFileName);
        [DispId(10)]
        public virtual extern int CommandGetFileList();
        /// <summary>
        /// DateTime values cross in the default COM form, an OLE Automation DATE, which has no
        /// time-zone field, so Start and End reach the control as bare date and time values
        /// whatever their Kind.
        /// </summary>
        [DispId(11)]
        public virtual extern int CommandGetLogByDate(DateTime Start, DateTime End);
        [DispId(12)]
        public virtual extern int CommandDeleteFile([MarshalAs(UnmanagedType.BStr)] string DeviceFileName);
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string EncryptUserPIN(int UserId, [MarshalAs(UnmanagedType.BStr)] string PIN);
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DecryptUserPIN(int UserId, [MarshalAs(UnmanagedType.BStr)] string PIN, int NoDigits);
        [DispId(15)]
        public virtual extern int CommandDeleteAllFiles();
        [DispId(16)]
        public virtual extern int ConnectModem(int Port, [MarshalAs(UnmanagedType.BStr)] string DialNumber, [MarshalAs(UnmanagedType.BStr)] string PreDialString, int DialStringWait);
        [DispId(17)]
        public virtual extern int ConnectIP([MarshalAs(UnmanagedType.BStr)] string Address, int Port);
        [DispId(18)]
        public virtual extern int CommandGetRKDDisplay();
        [DispId(19)]
        public virtual extern int CommandRKDKeypress([MarshalAs(UnmanagedType.BStr)] string Keys);
        [DispId(20)]
        public virtual extern int CommandRKDEditComplete([MarshalAs(UnmanagedType.BStr)] string Display, [MarshalAs(UnmanagedType.BStr)] string Key);
        [DispId(21)]
        public virtual extern int SetDebugLevel(int DebugLevel);
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetActivePortsList();
        [DispId(23)]
        public virtual extern int CommandGetZoneStatus();
        [DispId(24)]
        public virtual extern int CommandGetZoneLog(int ZoneNo);
        /// <summary>
        /// In all three zone setters, State comes first and ZoneNo second, both as plain ints, and
        /// the control decides which values it accepts.
        /// </summary>
        [DispId(25)]
        public virtual extern int CommandSetZoneInhibit(int State, int ZoneNo);
        [DispId(26)]
        public virtual extern int CommandSetZoneIsolate(int State, int ZoneNo);
        [DispId(27)]
        public virtual extern int CommandSetZoneSoak(int State, int ZoneNo);
        [DispId(28)]
        public virtual extern int CommandFirmwareUpload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(29)]
        public virtual extern int CommandSetAreaUnset(int AreaNo);
        [DispId(30)]
        public virtual extern int CommandSetAreaFullset(int AreaNo);
        [DispId(31)]
        public virtual extern int CommandSetAreaPartsetA(int AreaNo);
        [DispId(32)]
        public virtual extern int CommandSetAreaPartsetB(int AreaNo);
        /// <summary>
        /// Time is sent as an OLE Automation DATE in the same way as the range passed to
        /// CommandGetLogByDate.
        /// </summary>
        [DispId(33)]
        public virtual extern int CommandSetTime(DateTime Time);
        [DispId(34)]
        public virtual extern int CommandRestoreAllAlarms();
        [DispId(35)]
        public virtual extern int CommandSetEngineerMode(int Mode);
        [DispId(36)]
        public virtual extern int CommandGetOutputStatus();
        [DispId(37)]
        public virtual extern int CommandOutputTest(int State, int Device, int Index);
        [DispId(38)]
        public virtual extern int CommandSetX10_Output(int State, [MarshalAs(UnmanagedType.BStr)] string X10Id);
        [DispId(39)]
        public virtual extern int CommandGetWirelessUnenrolledList();
        [DispId(40)]
        public virtual extern int CommandGetWirelessLog(int SensorID);
        [DispId(41)]
        public virtual extern int CommandGetModemLog(int ModemNo);
        [DispId(42)]
        public virtual extern int CommandModemSMSTest(int ModemNo, [MarshalAs(UnmanagedType.BStr)] string PhoneNo, [MarshalAs(UnmanagedType.BStr)] string Msg);
        /// <summary>
        /// Index comes before Modem_No here, while ModemNo is the first argument of
        /// CommandModemSMSTest, and the argument position alone decides what the control receives.
        /// </summary>
        [DispId(43)]
        public virtual extern int CommandModemArcTest(int Index, int Modem_No);
        [DispId(44)]
        public virtual extern int CommandGetAccessState();
        [DispId(45)]
        public virtual extern int CommandSetSysAlertInhibit(int State, int AlertID);
        [DispId(46)]
        public virtual extern int CommandSetSysAlertIsolate(int State, int AlertID);
        /// <summary>
        /// The Enet setters add GroupID and NodeID after AlertID, so calls written for the Sys
        /// variants must supply both extra values in that order.
        /// </summary>
        [DispId(47)]
        public virtual extern int CommandSetEnetAlertInhibit(int State, int AlertID, int GroupID, int NodeID);
        [DispId(48)]
        public virtual extern int CommandSetEnetAlertIsolate(int State, int AlertID, int GroupID, int NodeID);
        [DispId(49)]
        public virtual extern int CommandRestoreAllSystemAlerts();
        [DispId(50)]
        public virtual extern int CommandRestoreAllZoneAlarms();
        [DispId(51)]
        public virtual extern int CommandRestoreNodeAlerts(int GroupID, int NodeID);
        [DispId(52)]
        public virtual extern int CommandSetSessionLanguage(int Language);
        [DispId(53)]
        public virtual extern int CommandGetEnetStatus();
        [DispId(54)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string EncryptUserWWWPassword(int UserId, [MarshalAs(UnmanagedType.BStr)] string Password);
        [DispId(55)]
        public virtual extern int CommandGetNetStatus();
        [DispId(56)]
        public virtual extern int CommandSetUserOutput(int State, int OutputNo);
        [DispId(57)]
        public virtual extern int CommandConfigurationUpload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(58)]
        public virtual extern int CommandConfigurationDownload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(59)]
        public virtual extern int CommandGetRKDLanguageSpecificFont();
        [DispId(60)]
        public virtual extern int CommandRecoveryfirmware([MarshalAs(UnmanagedType.BStr)] string PCFilePathName, int port_id);
        [DispId(61)]
        public virtual extern int CommandOcxVersion();
        [DispId(62)]
        public virtual extern int CommandOcxKey(int Key);
        [DispId(63)]
        public virtual extern int CommandOcxKey_Request();
        [DispId(64)]
        public virtual extern int CommandGetSDKLicenseLevel();
        [DispId(65)]
        public virtual extern int CommandGetArcLog(int Index);
        [DispId(66)]
        public virtual extern int CommandGetRKDLanguageSpecificMap();
        [DispId(67)]
        public virtual extern int CommandGetRemoteMaintenanceReport(int num_evnets);
        [DispId(68)]
        public virtual extern int CommandGetRemoteMaintenanceReportbydate();
        /// <summary>
        /// SIgnature is the only int among the four arguments, and the other three are marshalled
        /// as BSTRs.
        /// </summary>
        [DispId(69)]
        public virtual extern int CommandSetpanel([MarshalAs(UnmanagedType.BStr)] string license, [MarshalAs(UnmanagedType.BStr)] string Serialnum, int SIgnature, [MarshalAs(UnmanagedType.BStr)] string unlockpass);
        /// <summary>
        /// Event accessors are extern as well, so adding a handler hooks a sink into the control's
        /// _DPManCtrlEvents source, and the handler runs when the control raises CommandComplete.
        /// </summary>
        public virtual extern event _DPManCtrlEvents_CommandCompleteEventHandler CommandComplete;
        /// <summary>
        /// Trace is subscribed through the same source interface, so its handler is called only
        /// when the control fires it.
        /// </summary>
        public virtual extern event _DPManCtrlEvents_TraceEventHandler Trace;
        /// <summary>
        /// TransferProgress uses the same mechanism, and its handler signature is fixed by the
        /// delegate type the source interface defines.
        /// </summary>
        public virtual extern event _DPManCtrlEvents_TransferProgressEventHandler TransferProgress;
    }
}
