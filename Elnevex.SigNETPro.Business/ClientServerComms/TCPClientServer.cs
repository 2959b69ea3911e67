namespace Elnevex.SigNETPro.Business.ClientServerComms
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Net;
	using System.Net.Sockets;
	using System.Windows.Forms;
	using System.IO;
	using Elnevex.SigNETPro.TechnicalServices.LogManager;
	using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
	using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
	using Elnevex.SigNETPro.TechnicalServices.UserManagement;


	public partial class TCPClientServer
	{
		#region Query data member
		 
		private List<ClientManager>				_clients;
		private BackgroundWorker				_bwListener;
		private Socket							_listenerSocket;
		private IPAddress						_serverIP;
		private int								_serverPort;
		private int								_dataAvailibleWait; 
		private int								_interExportWait;
		private int								_readWait;
		private int 							threadId;
		private string							_timeSyncState ="1";
		
		//controller data member
		private externCGlobalFun				_sigNETController;
		private Dictionary< String , String>	elementDic;
	
		#endregion

		#region Constructor and init function
		public TCPClientServer()
        {
			_sigNETController	= new externCGlobalFun();
		}

		 
		public void Init()
		{
			//create a list of ClientManagers
			_clients		= new List<ClientManager>();
			String path		= Path.GetDirectoryName ( System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			String filename	= path + @"\Business.xml";

			XMLFileManager fm= new XMLFileManager( filename );
			//read XML file
			try
			{
				_serverPort			= Int32.Parse( fm.XMLFileReader( "SERVER","port",0));
				try
				{
					//if a IP is not specified in the config file then
					//listen on the local machine's IP address
					_serverIP		= IPAddress.Parse ( fm.XMLFileReader( "SERVER","ip",0));
				 
				}
				catch (Exception )
				{
					// A null address is the signal for Init to listen on the local machine address
					// instead.
					_serverIP		= null;
				}
				_timeSyncState		= fm.XMLFileReader( "SYSTEMWIDE_TIMESYNC","enable",0);
				_dataAvailibleWait	= Int32.Parse( fm.XMLFileReader( "DATAWAIT","data",0));
				_interExportWait	= Int32.Parse( fm.XMLFileReader( "INTEREXPORTWAIT","data",0));
				_readWait			= Int32.Parse( fm.XMLFileReader( "READWAIT","data",0));
			}
			catch (Exception )
			{
				 
				 

				// Any failure in the block above, including a bad port or wait value, resets every
				// one of these settings to defaults, even values that parsed fine before the
				// failure.
				_serverPort			= 8000;
				_timeSyncState		= "0";
				_dataAvailibleWait	= 2000;
				_interExportWait	= 250;
				_readWait			= 300;
			} 

 
			//start a thread to wait fro incoming client connections
			try
			{

				if (_serverIP == null)
				{
					// Runs only when the ip entry was missing or unparsable; a config failure
					// before the ip read also leaves this field null, so the local address is used
					// then too.
					_serverIP = IPAddress.Parse( getIP() );
				}
				//use a background worker to use a non-blocking thread
				_bwListener						= new BackgroundWorker();
				_bwListener.WorkerSupportsCancellation		 =  true;
				_bwListener.DoWork				+= new DoWorkEventHandler( StartToListen );
				_bwListener.RunWorkerAsync();

				UserManager u = UserManager.Instance;
				// Users load after the listener has started, so a client can connect before the
				// accounts are available; a load failure is only logged and the server keeps
				// listening.
				if ( ! u.loadUsers() )
				{
					LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.Init Error loading users");
				}		

				
				LogManager.Instance.log( abLogger.typeLog.TRACE, 1, "TCPClientServer.Listening on  " + _serverIP.ToString() + ":" + _serverPort.ToString()  + " started.\n" );
			}
			catch (Exception  x)
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.Init error  " + x.ToString());
				 
			}
		}

		#endregion

		#region Private Methods

		private void StartToListen( object sender, DoWorkEventArgs e )
		{
			#region Method CODE
			try
			{
				 
				//create the listening socket...
				_listenerSocket			= new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
				IPEndPoint ipLocal		= new IPEndPoint ( _serverIP , _serverPort );
				//bind to local IP Address...
				_listenerSocket.Bind( ipLocal );
				//start listening...
				_listenerSocket.Listen( 200 );
				//accept client connections...
				while( true )
				{
					// Accept blocks until a client connects; the loop only ends when Accept
					// throws, for example when the socket is closed, and that exception lands in
					// the catch below.
					CreateNewClientManager(  _listenerSocket.Accept() );
				}

			}
			catch (Exception x )
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.StartToListen " + x.ToString());
				 
			}
			#endregion Method CODE
		}
 		
		private void CreateNewClientManager( Socket socket )
		{
			#region Method CODE
			try
			{
				// The data wait value goes to each new manager, so changing the config affects
				// only sessions created after Init.
				ClientManager mngr				= new ClientManager( socket , _dataAvailibleWait);				 
				// A reconnect from the same IP and port as an existing entry means the old session
				// ended without a Disconnected event, so the stale manager is dropped before the
				// new one is added, which keeps at most one entry per endpoint.
				CheckForAbnormalDC ( mngr );
				//plug the new client manager into the list of managers, before its first command
				//can arrive, so that the reply finds it
				_clients.Add( mngr );
				//subscibe to command received for this manager
				mngr.CommandReceived			+= new CommandReceivedEventHandler( CommandReceived );
				//subscribe to disconnected event
				mngr.Disconnected				+= new RemoteClientDisconnectedEventHandler( ClientDisconnected );

				LogManager.Instance.log( abLogger.typeLog.TRACE, 1, "TCPClientServer.Connected." + mngr.IP.ToString() + ":" + mngr.Port.ToString());
			}
			catch (Exception x)
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.CreateNewClientManager " + x.ToString());
				 
			}
 			#endregion Method CODE
		}
		//Fix for when a client disconnects abnormally eg a crash...
		private void CheckForAbnormalDC( ClientManager mngr)
		{
			try
			{
				if (RemoveClientManager( mngr.IP, mngr.Port ))
				{
					LogManager.Instance.log( abLogger.typeLog.TRACE, 1, "TCPClientServer.Disconnected." + mngr.IP.ToString() + ":" + mngr.Port.ToString() + "\n");
				}	
			}
			catch (Exception x)
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckForAbnormalDC " + x.ToString());

			}
		}


		//A client disconnects 
		private void ClientDisconnected( object sender , ClientEventArgs e )
		{
			#region Method CODE
			try
			{
				//remove the manager associated to the disconnected client... 
				if (RemoveClientManager(  e.IP, e.Port ))
				{
					LogManager.Instance.log( abLogger.typeLog.TRACE, 1, "TCPClientServer.Disconnected." + e.IP.ToString() + ":" + e.Port.ToString() + "\n");
				}
			}
			catch (Exception x)
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.ClientDisconnected " + x.ToString());
			}
			#endregion Method CODE
		}
		
		//Remove the client manage from the list...
		private bool RemoveClientManager( IPAddress ip, int port )
		{

			#region Method CODE
			// Removal runs on both the listener thread and the Disconnected handler, so the index
			// lookup and RemoveAt stay under one lock so that no other removal through this lock
			// can shift the index in between.
			lock( this )
			{
				int index		= -1;
				try
				{
					index		= IndexOfClient( ip , port );
			
					//Find ClientManager and remove from the list... 
					if ( index != -1 )
					{ 
						_clients.RemoveAt( index );
						return true;
					}
					
					
					return false;
				}
				catch (Exception x)
				{
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "TCPClientServer.RemoveClientManager for IP: " + ip + " port: " + port + " " + x.ToString());
					return false;
				}
			}//end of lock
 
			#endregion Method CODE
		}
		//locate which socket class represents which ip -- used for removing clients.
		private int IndexOfClient( IPAddress ip , int port )
		{
			#region Method CODE
			int index	= -1;
			try
			{
				foreach( ClientManager mngr in _clients )
				{
					// The index is advanced before the test, so the first entry is 0 and the
					// returned value matches the list position.
					index		+= 1;
					// A client is matched on both address and port, so two sessions from the same
					// host on different ports stay separate entries.
					if ( mngr.IP.Equals( ip ))
					{
						if (mngr.Port.Equals(port))
						{
							return index;
						}
					}
				}
				
				return -1;
			}
			catch (Exception  x)
			{
				LogManager.Instance.log( abLogger.typeLog.ERROR, 1, "TCPClientServer.IndexOfClient: " + x.ToString());
				return -1;
			
			}
 
			#endregion Method CODE
		}	


		#endregion
	}  
}
