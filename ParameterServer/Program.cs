using System;
using System.Threading;
using Elnevex.SigNETPro.Business.ClientServerComms;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

namespace Elnevex.SigNETPro.ParameterServer
{
    /// <summary>
    /// The parameter server as a service: loads the entity tree and panel types, serves the client
    /// program (Business.xml SERVER) and the panels calling in (config.xml IP) until stopped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };

            EntityManager.Instance.LoadEntities();
            EntityManager.Instance.LoadPanelTypes();
            TCPClientServer server = new TCPClientServer();
            server.Init();
            EthernetServer panels = new EthernetServer(server.GetPanelInitiatedConfigurationDownloadDelegate(),
                server.GetPanelInitiatedConfigurationUploadDelegate(), server.SetPanelInitiatedConfigurationStatusDelegate(),
                server.SetCheckSerialNumberByInstallationIDDelegate(), server.GetTimeSyncDelegate(), server.GetMergeConfigFilesDelegate());
            Console.WriteLine("Parameter server started; Ctrl+C stops it.");

            stop.WaitOne();
            server.DisconnectServer();
            panels.endListening();
        }
    }
}
