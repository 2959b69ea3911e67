/*
 * Declares the server receive modes and a key struct holding a state string plus two char fields
 * named x and y.
 */
using System.Net.Sockets;
using System.IO.Ports;
using System.Windows.Forms;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    public enum ServerReceiveMode { pending, remoteMaintenance, Upload, Download, Test, UploadMerge };

    public struct rc4_key_t
    {
        public string state;
        public char x;
        public char y;
    }
}
