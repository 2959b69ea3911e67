/*
 * Handles configuration changes for panels and a few server settings. StoreConfigChanges writes a
 * panel's previous and new compressed configurations to temporary files in a Configurations folder
 * next to the executing module, has the SigNET controller decompress each to XML, and compares the
 * two XML files with XmlDiff to produce a diffgram. It reads the diffgram back and saves or
 * updates it through EntityManager. PanelInitiatedConfigurationDownload feeds it from an uploaded
 * config file, then marks the panel in sync and broadcasts it to clients. Small helpers pick a
 * panel's comms medium and read or write the system-wide time-sync flag in Business.xml.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Threading;
using Elnevex.SigNETPro.Business.Entity;

using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using Microsoft.XmlDiffPatch;
using System.Xml;
using System.Diagnostics;

namespace Elnevex.SigNETPro.Business.ClientServerComms
{
	/// <summary>
	///  Lets the connections do their bidding - Sits in the middle of things, marshalling data traffic between
	///  the client connections and SigNET controller on receipt then any corresponding event notification 
	///  on the message service and service connections.
	/// </summary>
	public partial class TCPClientServer
	{
		/// <summary>
		/// Returns true only when a diffgram was saved (newConfig) or updated. It returns false
		/// when there is no previous configuration, the previous installation is empty, either
		/// decompression fails, the diffgram file is empty, the save or update fails, or any
		/// exception is raised. Every return path goes through the finally block, which removes the
		/// temporary files.
		/// </summary>
		private bool StoreConfigChanges(int configId, int panelUid, byte[] installation, bool newConfig, DateTime panelTime)
		{
			byte[] previousInstallation = null;
			byte[] diffGramBytes = null;
			FileStream fs = null;
			XmlTextWriter diffWriter = null;
			String tempFileDir = null;
			long fileSuffix = 0;
			int previousConfigurationID;

			try
			{
				lock(this) 
				{
					// Temporary file names combine the thread id with this tick count so that
					// calls do not share files. For example, thread 12 with suffix 5000 gives
					// "vxd12_5000.out" and "config_old12_5000.cfg".
					fileSuffix = DateTime.Now.Ticks;
					Panel panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
					// threadId is an instance field rather than a local, and the cleanup in
					// finally builds the file names from it.
					threadId = Thread.CurrentThread.ManagedThreadId;
					// The Configurations folder must already exist. If it does not, creating the
					// writer below throws, and the outer catch returns false.
					tempFileDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\";

					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE creating" + tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out" );
					// The diffgram file is created before any check, so it exists even on the
					// early-return paths. The finally block deletes it when it exists.
					diffWriter = new XmlTextWriter(new StreamWriter(tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out"));
					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE created" + tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out" );
					// These flags make XmlDiff ignore formatting, namespaces, prefixes, child
					// order, comments, processing instructions, the XML declaration and the DTD.
					// Only content differences reach the diffgram.
					XmlDiffOptions diffGramOptions = new XmlDiffOptions();
					diffGramOptions |= XmlDiffOptions.IgnoreWhitespace;
					diffGramOptions |= XmlDiffOptions.IgnoreNamespaces;
					diffGramOptions |= XmlDiffOptions.IgnoreChildOrder;
					diffGramOptions |= XmlDiffOptions.IgnoreComments;
					diffGramOptions |= XmlDiffOptions.IgnorePI;
					diffGramOptions |= XmlDiffOptions.IgnorePrefixes;
					diffGramOptions |= XmlDiffOptions.IgnoreXmlDecl;
					diffGramOptions |= XmlDiffOptions.IgnoreDtd;

					// A result of 0 means the panel has no previous configuration. That case
					// returns false at the else branch without logging.
					previousConfigurationID = EntityManager.Instance.GetPreviousConfigUid(panelUid);

					if (previousConfigurationID != 0)
					{
						previousInstallation = EntityManager.Instance.GetInstallation(previousConfigurationID);
						// The state is read for configId, and it is passed on only to
						// SaveDiffGram.
						int previousState = EntityManager.Instance.GetInstallationState(configId);

						if (previousInstallation != null && previousInstallation.Length > 0)
						{
							// write the previous installation out to disk prefixed with the threadID
						
							externCGlobalFun.typePanel panelType;
							// A PANEL_4000 is decompressed in the 4000 format; every other type
							// is treated as Safe.
							if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
							{
								panelType = externCGlobalFun.typePanel.typePanel_4000;
							}
							else
							{
								panelType = externCGlobalFun.typePanel.typePanel_Safe;
							}

						
							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE creating" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
							// DecompressConfigurationFile works on file paths, so the previous
							// binary is written to disk first.
							fs = new FileStream(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg", FileMode.Create, FileAccess.Write);
							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE created" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
							fs.Write(previousInstallation, 0, previousInstallation.Length);
							fs.Close();

							// On success this produces config_old…xml. On failure the method
							// returns false, and finally removes whichever temporary files exist.
							if (!_sigNETController.DecompressConfigurationFile(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg", tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".xml", panelType))
							{
								LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: failed to decompress previous config file for panel installation ID " + panel.InstallationID);
								return false;
							}

							// An exception here is not caught locally and ends the method through
							// the outer catch. The delete of the new .cfg further down is guarded
							// instead.
							File.Delete(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg");

							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE creating" + tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
							fs = new FileStream(tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg", FileMode.Create, FileAccess.Write);
							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE created" + tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
							// A null installation throws here and results in false through the
							// outer catch.
							fs.Write(installation, 0, installation.Length);
							fs.Close();

							if (!_sigNETController.DecompressConfigurationFile(tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg", tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".xml", panelType))
							{
								LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: failed to decompress new config file for panel installation ID " + panel.InstallationID);
								return false;
							}


							// A failure to delete the new .cfg is only logged, and the diff
							// continues.
							try 
							{
								File.Delete(tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg");
							}
							catch(Exception e)
							{
								LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting" + tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
								LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting exception" + e.ToString() );
							}

							//Difference the new XML file agaisnt the old uncompressed XML file
							// make a diffgram out of the difference
							XmlDiff xmlDiff = new XmlDiff(diffGramOptions);
							// Passing false compares the inputs as whole documents rather than
							// fragments. The diffgram is written to diffWriter. Closing the writer
							// flushes it, so the FileInfo length read next reflects everything
							// written.
							xmlDiff.Compare(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".xml", tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".xml", false, diffWriter);
							diffWriter.Close();

							FileInfo diffOut = new FileInfo(tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out");
							// An empty diffgram file is treated as a failure.
							if( diffOut.Length == 0 )
							{
								LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: DiffGram file length zero for panel installation ID " + panel.InstallationID);
								return false;
							}

							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE reading" + tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out" );
							// The whole diffgram is read in one Read call into a buffer sized to
							// the file length.
							fs = new FileStream(tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out", FileMode.Open, FileAccess.Read);
							diffGramBytes = new byte[diffOut.Length];
							fs.Read(diffGramBytes, 0, (int)diffOut.Length);
							fs.Close();

							// A new configuration inserts a diffgram together with the state and
							// panel time. Otherwise the existing diffgram linking the previous and
							// current configuration ids is updated.
							if (newConfig)
							{
								if (!EntityManager.Instance.SaveDiffGram(diffGramBytes, previousConfigurationID, configId, panelUid, previousState, panelTime))
								{
									return false;
								}
							}
							else
							{
								if (!EntityManager.Instance.UpdateDiffGram(diffGramBytes, previousConfigurationID, configId))
								{
									return false;
								}
							}
						}
						else // no previous installation
						{
							LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.StoreConfigChanges: previous installation null for panel installation ID " + panel.InstallationID);
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
			catch(Exception e)
			{
				// Any exception is caught here, including a null panel entity, failed file
				// creation and XmlDiff errors. It is logged with its stack and returns false.
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.StoreConfigChanges: exception " + e.ToString());
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.StoreConfigChanges: STACK DUMP " + e.StackTrace);
				return false;
			}
			finally
			{
				// Cleanup closes any open stream and writer. When the directory was resolved, it
				// deletes config_old .xml, the diffgram .out, config_old .cfg and config_new .xml
				// if each exists. If tempFileDir is still null, no files were created.
				previousInstallation = null;
				diffGramBytes = null;

				if ( fs != null )
				{
					fs.Close();
				}

				if ( diffWriter != null )
				{
					diffWriter.Close();
				}

				if ( tempFileDir != null )
				{
					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".xml" );
					FileInfo tempFile = new FileInfo(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".xml");

					if( tempFile.Exists )
					{
						tempFile.Delete();
						LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleted" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".xml" );
					}

					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting" + tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out" );

					tempFile = new FileInfo(tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out");

					if( tempFile.Exists )
					{
						tempFile.Delete();
						LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleted" + tempFileDir + "vxd" + threadId.ToString() + "_" + fileSuffix + ".out" );
					}

					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg" );

					tempFile = new FileInfo(tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg");

					if( tempFile.Exists )
					{
						tempFile.Delete();
						LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleted" + tempFileDir + "config_old" + threadId.ToString() + "_" + fileSuffix + ".cfg" );
					}


					LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleting" + tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".xml" );

					tempFile = new FileInfo(tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".xml");

					if( tempFile.Exists )
					{
						tempFile.Delete();
						LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR,1,"TCPClientServer.StoreConfigChanges: TRACE deleted" + tempFileDir + "config_new" + threadId.ToString() + "_" + fileSuffix + ".xml" );
					}


				}

				// get the garbage collector to destroy all objects - 
				//otherwise lots of memory peaks will occur
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			return true;
		}

		/// <summary>
		/// Stores changes with DateTime.MaxValue as the panel time. Exceptions that escape the
		/// inner method are logged here and return false.
		/// </summary>
		private bool StoreConfigChanges(int configId, int panelUid, byte[] installation, bool newConfig)
		{
			try
			{
				return StoreConfigChanges(configId, panelUid, installation, newConfig, DateTime.MaxValue);			
			}
			catch(Exception e)
			{
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.StoreConfigChanges: exception " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Picks the medium in this order: Ethernet when the IP address is set and the port is
		/// non-zero, then phone 1, then phone 2, otherwise None. For example, a panel with an IP
		/// address, port 0 and PhoneNumber1 set gives ModemPhone1. A null panel throws, which is
		/// logged and returns None.
		/// </summary>
		private MediumType CheckMedium(Panel panel)
		{
			try
			{
				if(panel.IPAddress!=null && panel.Port!=0)
					return MediumType.Ethernet;
				if(panel.PhoneNumber1!=null)
					return MediumType.ModemPhone1;
				if(panel.PhoneNumber2!=null)
					return MediumType.ModemPhone2;

				return MediumType.None;
			}
			catch(Exception e)
			{
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.CheckMedium: exception : " + e.ToString());
				return MediumType.None;
			}
		}
	
		/// <summary>
		/// Writes the enable attribute of SYSTEMWIDE_TIMESYNC in Business.xml beside the executing
		/// module. A value of 1 writes "1", and any other value writes "0". The cached
		/// _timeSyncState changes only when UpdateAttribute reports success. The method returns
		/// true even if the update did not succeed and false only on an exception.
		/// </summary>
		private bool UpdateSystemWideTimeSync(int timeSync)
		{
			try
			{
				String currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				XMLFileManager xmlParser = new XMLFileManager(currentDir + @"\Business.xml");
				

				if(timeSync == 1)
				{
					if(xmlParser.UpdateAttribute("SYSTEMWIDE_TIMESYNC","enable","1"))
						_timeSyncState = "1";
				}
				else
				{
					if(xmlParser.UpdateAttribute("SYSTEMWIDE_TIMESYNC","enable","0"))
						_timeSyncState = "0";
				}
		
				return true;
			}
			catch(Exception e)
			{
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.UpdateSystemWideTimeSync: exception : " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Returns the enable attribute of SYSTEMWIDE_TIMESYNC from Business.xml as text, or "0"
		/// when reading throws.
		/// </summary>
		private string GetSystemWideTimeSync()
		{
			try
			{
				String currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				XMLFileManager xmlParser = new XMLFileManager(currentDir + @"\Business.xml");
				
				return xmlParser.XMLFileReader("SYSTEMWIDE_TIMESYNC","enable",0);
			}
			catch(Exception e)
			{
				LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.GetSystemWideTimeSync: exception : " + e.ToString());
				return "0";
			}
		}

		/// <summary>
		/// Reads the uploaded config file into memory and converts the panel time. It saves the
		/// bytes as a new runtime installation, stores the diffgram against the previous
		/// configuration, marks the panel in sync, and broadcasts it. Every failure returns false,
		/// and exceptions are swallowed without logging.
		/// </summary>
		public bool PanelInitiatedConfigurationDownload(int installationID, string configFile, string panelTime)
		{
			try
			{
				//load the binary data into memory, delete the input config file in the process
				FileInfo fi = new FileInfo(configFile);
				byte[] configBytes = new byte[fi.Length];
				int panelUid = 0;
                Panel panel = null;
				Console.WriteLine("PANELINITEDCONFIGDL : " + Thread.CurrentThread.ManagedThreadId);
			    DateTime dt;
                
				FileStream fs = new FileStream(configFile, FileMode.Open, FileAccess.Read);

			    fs.Read(configBytes, 0, configBytes.Length);
				fs.Close();
				// The input file is deleted right after reading, before anything is saved. If a
				// later step fails, the only copy left is in memory.
				fi.Delete();

				dt = ConvertPanelTimetoDateTime( panelTime );

				//store in d/b, 
				panelUid = EntityManager.Instance.GetPanelEntityUidByInstallationID(installationID);
                // The entity is fetched before panelUid is checked. A uid of 0 returns false at
                // the else branch.
                panel = (Panel)EntityManager.Instance.GetEntity(panelUid);

				if (panelUid != 0)
				{
					if(!EntityManager.Instance.SaveNewInstallation(panelUid, configBytes, (int)ConfigType.RuntimeConfig, dt))
					{
						LogManager.Instance.log(TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "TCPClientServer.DownloadConfiguration - failed to save new config to d/b: ");
						return false;
					}

					//in theory only a new config can come out of the panel in INITED mode
					XmlParser parser = new XmlParser();

					// Always stores a new diffgram, stamped with the converted panel time. A false
					// result stops the method before the panel is marked in sync.
					if(!StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, configBytes, true, dt)) // Default - always a new config from panel ini
					{
						return false;
					}
						
					// The panel is fetched again after the save and diff storage, so the in-sync
					// flag is set on its latest state.
					panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
					panel.InSyncWithPanel = true;
				    String xml;
					// Clients are notified only when the update succeeds. The panel XML is
					// broadcast twice, first as an Entities command and then as a Panel command,
					// both from loopback addresses with sender "server".
					if(EntityManager.Instance.UpdateEntity(panel))
	                {
						xml = parser.GetXmlFromEntity((Entity.Entity)panel);

						Command cmdClient = new Command( CommandType.Entities, IPAddress.Parse( "127.0.0.1" ), xml, IPAddress.Parse( "127.0.0.1" ), 0, 0 );
						cmdClient.SenderName = "server";
						BroadCastAllCommand( cmdClient, false );
						xml = parser.GetXmlFromEntity(panel);
						cmdClient = new Command( CommandType.Panel, IPAddress.Parse( "127.0.0.1" ), xml, IPAddress.Parse( "127.0.0.1" ), 0, 0 );
						cmdClient.SenderName = "server";
						BroadCastAllCommand( cmdClient, false );
	                }
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}

				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
		}
	}
}
