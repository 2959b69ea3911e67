/*
 * Holds an installation's identity, contact, configuration and service report details in private
 * fields, keeping the network address as a System.Net IPAddress beside a separate integer port.
 */
using System;
using System.Net;
namespace Elnevex.SigNETPro.Business
{
    public class Installation
    {
        private string _id;
        private string _name;
        private string _type;
        private string _account;
        private DateTime _configDate;
        private IPAddress _ip;
        private string _phone1;
        private string _phone2;
        private string _fileName;
        private string _address1;
        private string _address2;
        private string _password;
        private int _ipPort;
        private string _version;

        private DateTime _serviceReportDate;
        private string _serviceReportStatus;
        private int _serviceReportInterval;
    }
}
