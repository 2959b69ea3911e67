using System;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// One tblInstallations row as AccessManage.readParam reads it. Frequency -1 and
    /// ServiceReportDueDate DateTime.MinValue mean the column was empty.
    /// </summary>
    public class tblInstallIDParam
    {
        public int InstallationId;
        public string InstallationName = "";
        public string IPAddress = "";
        public int IPPort;
        public string PhoneNumber1 = "";
        public string PhoneNumber2 = "";
        public DateTime ServiceReportDueDate = DateTime.MinValue;
        public int LastSeriviceReportStatus;
        public int LastServiceReportId;
        public string Password = "";
        public int Frequency = -1;
        public int RMEnable;
        public int OutCommsEnable;
    }
}
