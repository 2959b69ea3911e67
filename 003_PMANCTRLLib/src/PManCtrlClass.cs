namespace PMANCTRLLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM coclass for the ActiveX control; members are extern and bound at run time by DispId, so
    /// each DispId must match the control's type library, and renumbering or reordering silently
    /// calls the wrong method. Events arrive through _DPManCtrlEvents.
    /// </summary>
    [ComImport, ComSourceInterfaces(typeof(_DPManCtrlEvents)), Guid("0D5A1EF1-18FA-4686-AEDB-62AA9AB0ADF2"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class PManCtrlClass : _DPManCtrl, PManCtrl, _DPManCtrlEvents_Event
    {
        /// <summary>
        /// DispId 1 is not declared here; the numbering starts at 2, and mixing hex and decimal
        /// literals below does not change the sequence.
        /// </summary>
        [DispId(2)]
        public virtual extern int ConnectDirect(int Port);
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
        /// DateTime is marshalled as an OLE Automation DATE, so values outside the range DATE can
        /// represent fail during marshalling rather than reaching the panel.
        /// </summary>
        [DispId(11)]
        public virtual extern int CommandGetLogByDate(DateTime Start, DateTime End);
        [DispId(12)]
        public virtual extern int CommandDeleteFile([MarshalAs(UnmanagedType.BStr)] string DeviceFileName);
        /// <summary>
        /// The BStr return means the marshaller frees the native string after copying it into a
        /// managed string; callers receive an ordinary string.
        /// </summary>
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string EncryptUserPIN(int UserId, [MarshalAs(UnmanagedType.BStr)] string PIN);
        /// <summary>
        /// Takes the same UserId as encryption plus NoDigits, so the caller must supply the digit
        /// count that the encrypted value carries.
        /// </summary>
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DecryptUserPIN(int UserId, [MarshalAs(UnmanagedType.BStr)] string PIN, int NoDigits);
        [DispId(15)]
        public virtual extern int CommandDeleteAllFiles();
        /// <summary>
        /// DialStringWait is passed unchanged as an int alongside the pre-dial string; its unit is
        /// defined by the control.
        /// </summary>
        [DispId(0x10)]
        public virtual extern int ConnectModem(int Port, [MarshalAs(UnmanagedType.BStr)] string DialNumber, [MarshalAs(UnmanagedType.BStr)] string PreDialString, int DialStringWait);
        /// <summary>
        /// Address travels as a BStr; a null string marshals as a null BSTR rather than an empty
        /// one.
        /// </summary>
        [DispId(0x11)]
        public virtual extern int ConnectIP([MarshalAs(UnmanagedType.BStr)] string Address, int Port);
        [DispId(0x12)]
        public virtual extern int CommandGetRKDDisplay();
        [DispId(0x13)]
        public virtual extern int CommandRKDKeypress([MarshalAs(UnmanagedType.BStr)] string Keys);
        [DispId(20)]
        public virtual extern int CommandRKDEditComplete([MarshalAs(UnmanagedType.BStr)] string Display, [MarshalAs(UnmanagedType.BStr)] string Key);
        [DispId(0x15)]
        public virtual extern int SetDebugLevel(int DebugLevel);
        /// <summary>
        /// Returns a single BStr rather than an array, so any list structure is encoded in the
        /// string by the control.
        /// </summary>
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetActivePortsList();
        [DispId(0x17)]
        public virtual extern int CommandGetZoneStatus();
        [DispId(0x18)]
        public virtual extern int CommandGetZoneLog(int ZoneNo);
        /// <summary>
        /// State comes before the number in every Set...Inhibit, Isolate, Soak and Output command,
        /// so swapping arguments still compiles but targets the wrong item.
        /// </summary>
        [DispId(0x19)]
        public virtual extern int CommandSetZoneInhibit(int State, int ZoneNo);
        [DispId(0x1a)]
        public virtual extern int CommandSetZoneIsolate(int State, int ZoneNo);
        [DispId(0x1b)]
        public virtual extern int CommandSetZoneSoak(int State, int ZoneNo);
        [DispId(0x1c)]
        public virtual extern int CommandFirmwareUpload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(0x1d)]
        public virtual extern int CommandSetAreaUnset(int AreaNo);
        [DispId(30)]
        public virtual extern int CommandSetAreaFullset(int AreaNo);
        [DispId(0x1f)]
        public virtual extern int CommandSetAreaPartsetA(int AreaNo);
        [DispId(0x20)]
        public virtual extern int CommandSetAreaPartsetB(int AreaNo);
        /// <summary>
        /// Time crosses as an OLE Automation DATE with no time zone information, so the caller
        /// decides which clock it represents.
        /// </summary>
        [DispId(0x21)]
        public virtual extern int CommandSetTime(DateTime Time);
        [DispId(0x22)]
        public virtual extern int CommandRestoreAllAlarms();
        [DispId(0x23)]
        public virtual extern int CommandSetEngineerMode(int Mode);
        [DispId(0x24)]
        public virtual extern int CommandGetOutputStatus();
        [DispId(0x25)]
        public virtual extern int CommandOutputTest(int State, int Device, int Index);
        [DispId(0x26)]
        public virtual extern int CommandSetX10_Output(int State, [MarshalAs(UnmanagedType.BStr)] string X10Id);
        [DispId(0x27)]
        public virtual extern int CommandGetWirelessUnenrolledList();
        [DispId(40)]
        public virtual extern int CommandGetWirelessLog(int SensorID);
        [DispId(0x29)]
        public virtual extern int CommandGetModemLog(int ModemNo);
        [DispId(0x2a)]
        public virtual extern int CommandModemSMSTest(int ModemNo, [MarshalAs(UnmanagedType.BStr)] string PhoneNo, [MarshalAs(UnmanagedType.BStr)] string Msg);
        [DispId(0x2b)]
        public virtual extern int CommandModemArcTest(int Index, int Modem_No);
        [DispId(0x2c)]
        public virtual extern int CommandGetAccessState();
        [DispId(0x2d)]
        public virtual extern int CommandSetSysAlertInhibit(int State, int AlertID);
        [DispId(0x2e)]
        public virtual extern int CommandSetSysAlertIsolate(int State, int AlertID);
        /// <summary>
        /// Enet alerts are addressed by AlertID plus GroupID and NodeID, while system alerts use
        /// AlertID alone.
        /// </summary>
        [DispId(0x2f)]
        public virtual extern int CommandSetEnetAlertInhibit(int State, int AlertID, int GroupID, int NodeID);
        [DispId(0x30)]
        public virtual extern int CommandSetEnetAlertIsolate(int State, int AlertID, int GroupID, int NodeID);
        [DispId(0x31)]
        public virtual extern int CommandRestoreAllSystemAlerts();
        [DispId(50)]
        public virtual extern int CommandRestoreAllZoneAlarms();
        [DispId(0x33)]
        public virtual extern int CommandRestoreNodeAlerts(int GroupID, int NodeID);
        [DispId(0x34)]
        public virtual extern int CommandSetSessionLanguage(int Language);
        [DispId(0x35)]
        public virtual extern int CommandGetEnetStatus();
        [DispId(0x36)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string EncryptUserWWWPassword(int UserId, [MarshalAs(UnmanagedType.BStr)] string Password);
        [DispId(0x37)]
        public virtual extern int CommandGetNetStatus();
        [DispId(0x38)]
        public virtual extern int CommandSetUserOutput(int State, int OutputNo);
        [DispId(0x39)]
        public virtual extern int CommandConfigurationUpload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(0x3a)]
        public virtual extern int CommandConfigurationDownload([MarshalAs(UnmanagedType.BStr)] string PCFilePathName);
        [DispId(0x3b)]
        public virtual extern int CommandGetRKDLanguageSpecificFont();
        /// <summary>
        /// port_id is an int, while other connection methods take a Port argument; this method
        /// takes no connection set up by them.
        /// </summary>
        [DispId(60)]
        public virtual extern int CommandRecoveryfirmware([MarshalAs(UnmanagedType.BStr)] string PCFilePathName, int port_id);
        [DispId(0x3d)]
        public virtual extern int CommandOcxVersion();
        [DispId(0x3e)]
        public virtual extern int CommandOcxKey(int Key);
        [DispId(0x3f)]
        public virtual extern int CommandOcxKey_Request();
        [DispId(0x40)]
        public virtual extern int CommandGetSDKLicenseLevel();
        [DispId(0x41)]
        public virtual extern int CommandGetArcLog(int Index);
        [DispId(0x42)]
        public virtual extern int CommandGetRKDLanguageSpecificMap();
        [DispId(0x43)]
        public virtual extern int CommandGetRemoteMaintenanceReport(int num_evnets);
        [DispId(0x44)]
        public virtual extern int CommandGetRemoteMaintenanceReportbydate();
        /// <summary>
        /// SIgnature is an int, unlike the other values here, which are strings.
        /// </summary>
        [DispId(0x45)]
        public virtual extern int CommandSetpanel([MarshalAs(UnmanagedType.BStr)] string license, [MarshalAs(UnmanagedType.BStr)] string Serialnum, int SIgnature, [MarshalAs(UnmanagedType.BStr)] string unlockpass);
        public virtual extern event _DPManCtrlEvents_CommandCompleteEventHandler CommandComplete;
        public virtual extern event _DPManCtrlEvents_TraceEventHandler Trace;
        public virtual extern event _DPManCtrlEvents_TransferProgressEventHandler TransferProgress;
    }
}
