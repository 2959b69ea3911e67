/*
 * Holds the address, port and password for reaching a server, and turns the address text into an
 * IPAddress when it is constructed.
 */
using System;
using System.Net;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// Connection parameters of a server: address, port and password.
    /// </summary>
    public class ConnectElement
    {
        public IPAddress Address;
        public int Port;
        public string Password;

        public ConnectElement(string ceAddress, int cePort, string cePassword)
        {
            try
            {
                Address = IPAddress.Parse(ceAddress);
                Port = cePort;
                Password = cePassword;
            }
            catch (Exception e)
            {
                // Only IPAddress.Parse can throw here, so a null or unparsable address becomes an
                // ArgumentException naming Address; port and password are stored without checks.
                throw (new ArgumentException("address error " + e.Message, "Address"));
            }
        }
    }
}
