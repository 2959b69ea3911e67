/*
 * Decides whether an old and new field value count as a change, and sends commands from the server
 * to its connected clients. SmartComparison reads the elementDic table that LoadSmartComparison
 * fills from SmartComparison.xml; if the table was never built, the lookup throws, the error is
 * logged and the values count as different. The send methods wrap XML or colon-separated text in
 * Command objects and deliver them through the ClientManager entries in _clients, matched by IP
 * and port. The AccessLevel stored by SendExistanceCommand is what the filtered send and broadcast
 * paths check, so it decides which clients receive those commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.Utility;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;

namespace Elnevex.SigNETPro.Business.ClientServerComms {
  public partial class TCPClientServer {

    #region ComparisonOperations
    /// <summary>
    /// Returns true when the two values count as equal. Entries marked VOID, or whose stored value
    /// equals the attribute, are compared as text after trimming leading spaces, with case kept.
    /// All other pairs, including keys missing from the table, are compared as numbers written as
    /// text: leading zeros are dropped, empty counts as "0", and case is ignored.
    /// </summary>
    public bool SmartComparison(string element, string attribute, string oldValue, string newValue, string id) {
      try {
        string oldVal = oldValue;
        string newVal = newValue;

        //logo
        if (attribute == "LOGO") {
          // LOGO values are always reported as unchanged.
          return true;
        }
        //custom compare
        string key;
        // With an id, the lookup uses the element|uid form that LoadSmartComparison writes for
        // VOID entries; without one, it uses the element|attribute form.
        if (string.IsNullOrEmpty(id)) {
          key = element + "|" + attribute;
        }
        else {
          key = element + "|" + id;
        }

        string val;
        // A missing key leaves val null, which sends the pair down the numeric path below.
        elementDic.TryGetValue(key, out val);

        if ((val == "VOID") || (val == attribute)) {
          if (oldVal.Length != 0) {
            // Stops at one character, so "  x" becomes "x" while "   " is left as " ". A null
            // value in this branch throws on Length and ends in the catch, which returns false.
            while ((oldVal.Substring(0, 1) == " ") && (oldVal.Length > 1))
              oldVal = oldVal.Substring(1, oldVal.Length - 1);
          }

          if (newVal.Length != 0) {
            while ((newVal.Substring(0, 1) == " ") && (newVal.Length > 1))
              newVal = newVal.Substring(1, newVal.Length - 1);
          }
          return (oldVal == newVal);
        }

        // Maps empty or null to "0", so "" equals "0" and Substring(0, 1) below always has a
        // character to read.
        if (string.IsNullOrEmpty(oldVal))
          oldVal = "0";
        if (string.IsNullOrEmpty(newVal))
          newVal = "0";

        // Strips leading zeros but keeps the last character, e.g. "0012" becomes "12" and "000"
        // becomes "0", so "0012" equals "12".
        while ((oldVal.Substring(0, 1) == "0") && (oldVal.Length > 1))
          oldVal = oldVal.Substring(1, oldVal.Length - 1);

        while ((newVal.Substring(0, 1) == "0") && (newVal.Length > 1))
          newVal = newVal.Substring(1, newVal.Length - 1);

        return (oldVal.ToUpper() == newVal.ToUpper());
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.ERROR, (uint)LogCode.UI_Unexpected_Error,
          "TCPClientServer.SmartComparison: " + element.ToString(), attribute.ToString() + "\t Exception: " + ex);
        return false;
      }
    }

    /// <summary>
    /// Plain case-sensitive equality of the two values. It takes the same parameters as
    /// SmartComparison, but element, attribute and id are ignored.
    /// </summary>
    public bool SimpleComparison(string element, string attribute, string oldValue, string newValue, string id) {
      return (oldValue == newValue);
    }
       

    /// <summary>
    /// Replaces elementDic with a new table built from SmartComparison.xml. On any exception, such
    /// as a missing file, a node with fewer than two attributes or a duplicate key, the error is
    /// logged and false is returned, leaving the entries added so far.
    /// </summary>
    private bool LoadSmartComparison() {
      System.Xml.XmlReader xmlReader = null;
      try {
        elementDic = new Dictionary<string, string>();
        var settings = new System.Xml.XmlReaderSettings();
        settings.IgnoreWhitespace = true;
        settings.IgnoreComments = true;

        // Directory of the executing assembly's first module, so the XML file is looked up beside
        // the binary and not in the working directory.
        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

        xmlReader = System.Xml.XmlReader.Create(path + "\\SmartComparison.xml", settings);
        xmlReader.MoveToContent();
        do {
          string key;
          string element = null;
          string attribute = null;
          string uid = null;
          // Every named node other than COMP is read as one entry. Its first attribute is the
          // attribute name, or VOID, and its second is a uid; nameless nodes are skipped.
          if ((xmlReader.Name != "COMP") && (!string.IsNullOrEmpty(xmlReader.Name))) {
            element = xmlReader.Name;
            xmlReader.MoveToAttribute(0);
            attribute = xmlReader.Value;
            xmlReader.MoveToAttribute(1);
            uid = xmlReader.Value;
            // For example, <X a="VOID" b="5"/> stores "X|5" as "VOID", while <X a="Text" b="7"/>
            // stores "X|Text" as "7".
            if (attribute == "VOID") {
              key = element + "|" + uid;
              elementDic.Add(key, attribute);
            }
            else {
              key = element + "|" + attribute;
              elementDic.Add(key, uid);
            }

          }
        } while (xmlReader.Read());
        xmlReader.Close();
        return true;
      }
      catch (Exception ex) {
        if (xmlReader != null) xmlReader.Close();
        LogManager.Instance.log(abLogger.typeLog.ERROR, (uint)LogCode.UI_Unexpected_Error,
          "TCPClientServer.LoadSmartComparison: SmartComparison.xml\t Exception: " + ex);
        return false;
      }
    }
    #endregion

    #region IncomingCommandHandlingMethods

    /// <summary>
    /// Answers a client's name check. An accessLevel of 0 or more sends "true:level:userId", e.g.
    /// "true:2:7"; a negative level sends "false:level". The level is stored on the matching client
    /// first, and only the first matching client gets it.
    /// </summary>
    private void SendExistanceCommand(IPAddress targetIP, int port, int accessLevel, int userId) {
      try {
        string data;
        if (accessLevel >= 0) {
          data = "true" + ":" + accessLevel.ToString() + ":" + userId.ToString();
        }
        else     //not exists or user is banned
        {
          data = "false" + ":" + accessLevel.ToString();
        }
        Command cmd = new Command(CommandType.IsNameExists, targetIP, data, _serverIP, port, 0) { SenderName = "Server" };

        foreach (ClientManager client in _clients)
          if (client.IP.Equals(cmd.Target) && client.Port == cmd.SenderPort) {
            client.AccessLevel = accessLevel;
            client.SendCommand(cmd);
            break;
          }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SendExistanceCommand: " + ex.ToString());
      }
    }

    /// <summary>
    /// Expects text of the form "prefix:username:password" and stores the second and third parts on
    /// the client found by IP and port. For example, "X:bob:pw" yields "bob". If no client matches,
    /// the result is empty. Text with fewer than three parts throws, is logged, and also gives an
    /// empty result. Only the text between the second and third colons is kept as the password.
    /// </summary>
    private string SetManagerName(IPAddress remoteClientIP, int port, string nameString) {
      int id = IndexOfClient(remoteClientIP, port);
      string username;
      string password;

      try {
        if (id != -1) {
          username = nameString.Split(':')[1];
          password = nameString.Split(':')[2];

          _clients[id].ClientName = username;
          _clients[id].Password = password;
          return username;
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SetManagerName: " + ex.ToString());
        return string.Empty;
      }
      return "";
    }

    /// <summary>
    /// Returns UserManager's result, or null if the check throws; callers cannot tell a failed
    /// check from a null result.
    /// </summary>
    private User IsNameExists(string username, string password) {
      try {
        return UserManager.Instance.CheckUser(username, password);
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.IsNameExists: " + ex.ToString());
        return null;
      }
    }

    /// <summary>
    /// Sends one Entities command per entity, each carrying that entity's XML. An exception on any
    /// entity is logged and skips the rest.
    /// </summary>
    private void SendBaseEntitiesCommand(IPAddress targetIP, int port) {
      try {
        string data = string.Empty;
        var xmlParser = new XmlParser();
        Command cmd;
        ReadOnlyDictionary<int, Entity.Entity> entityList = EntityManager.Instance.GetReadOnlyEntityList();

        //Send each entity separately
        foreach (KeyValuePair<int, Entity.Entity> kvp in entityList) {
          data = xmlParser.GetXmlFromEntity(kvp.Value);
          cmd = new Command(CommandType.Entities, targetIP, data, _serverIP, port, 0) { SenderName = "Server" };
          SendCommandToTarget(cmd);
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SendEntitiesCommand " + ex.Message);
      }
    }

    /// <summary>
    /// Like SendBaseEntitiesCommand, but the command type follows the entity type: PANEL, CLIENT
    /// and SERVICECOMPANY each get their own type, and entities of any other type are not sent.
    /// </summary>
    private void SendAllEntitiesCommand(IPAddress targetIP, int port) {
      try {
        bool isValidCommand = false;
        string data = string.Empty;
        var xmlParser = new XmlParser();
        CommandType cmdType;
        ReadOnlyDictionary<int, Entity.Entity> entityList = EntityManager.Instance.GetReadOnlyEntityList();

        foreach (KeyValuePair<int, Entity.Entity> kvp in entityList) {
          switch (kvp.Value.Type) {
            case Entity.Entity.entityType.PANEL:
              data = xmlParser.GetXmlFromEntity((Panel)kvp.Value);
              isValidCommand = true;
              cmdType = CommandType.Panel;
              break;
            case Entity.Entity.entityType.CLIENT:
              data = xmlParser.GetXmlFromEntity((Client)kvp.Value);
              isValidCommand = true;
              cmdType = CommandType.Client;
              break;
            case Entity.Entity.entityType.SERVICECOMPANY:
              data = xmlParser.GetXmlFromEntity((ServiceCompany)kvp.Value);
              isValidCommand = true;
              cmdType = CommandType.ServiceCompany;
              break;
            default:
              isValidCommand = false;
              cmdType = CommandType.Entities;
              break;
          }

          if (isValidCommand) {
            Command cmd = new Command(cmdType, targetIP, data, _serverIP, port, 0) { SenderName = "Server" };
            SendCommandToTarget(cmd);
          }
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.AllEntitiesCommand " + ex.Message);
      }
    }

    private void BroadCastCommand(Command cmd, bool filter) {
      try {
        string senderInfo = cmd.SenderIP.ToString() + cmd.SenderPort;
        string clientInfo;

        foreach (ClientManager client in _clients) {
          clientInfo = client.IP.ToString() + client.Port.ToString();
          if (!clientInfo.Equals(senderInfo)) {
            if (!filter)
              client.SendCommand(cmd);
            else if (client.AccessLevel > 0)
              client.SendCommand(cmd);

          }
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.BroadcastCommand: " + ex.ToString());
      }
    }

    /// <summary>
    /// Same as BroadCastCommand, but the sender receives the command too.
    /// </summary>
    private void BroadCastAllCommand(Command cmd, bool filter) {
      try {
        foreach (ClientManager client in _clients) {
          if (!filter)
            client.SendCommand(cmd);
          else if (client.AccessLevel > 0)
            client.SendCommand(cmd);
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error, "TCPClientServer.BroadCastAllCommand: " + ex.ToString());
      }
    }

    /// <summary>
    /// Delivers to the first client whose IP equals Target and whose port equals SenderPort; the
    /// callers in this class put the destination port into that field. If no client matches,
    /// nothing is sent.
    /// </summary>
    private void SendCommandToTarget(Command cmd) {
      try {
        foreach (ClientManager client in _clients) {
          if (client.IP.Equals(cmd.Target) && client.Port == cmd.SenderPort) {
            cmd.UserId = 0; // Just to make sure buddy is not sending a false user id!
            client.SendCommand(cmd);
            break;
          }
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SendCommandToTarget: " + ex.ToString());
      }
    }

    /// <summary>
    /// Same match as SendCommandToTarget, but the command is dropped without notice when the
    /// matched client's AccessLevel is zero or below.
    /// </summary>
    private void SendFilteredCommandToTarget(Command cmd) {
      try {
        foreach (ClientManager client in _clients) {
          if (client.IP.Equals(cmd.Target) && client.Port == cmd.SenderPort) {
            if (client.AccessLevel > 0) {
              cmd.UserId = 0; // Just to make sure buddy is not sending a false user id!
              client.SendCommand(cmd);
            }
            break;
          }
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SendCommandToTarget: " + ex.ToString());
      }
    }
    #endregion

    /// <summary>
    /// Logs a client status line at ERROR level. The date and time are appended directly after the
    /// status text, with no separator.
    /// </summary>
    private void UpdateConsole(string status, IPAddress IP, int port) {
      LogManager.Instance.log(
        abLogger.typeLog.ERROR,
        (uint)LogCode.TCP_Unexpected_Error,
        "TCPClientServer.Client " + IP.ToString() + ":" + port.ToString() + " " + status + DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString());
    }

    /// <summary>
    /// Disconnects and removes every client first, then cancels and disposes the listener worker
    /// and closes the listening socket. Nothing is done when _clients is null.
    /// </summary>
    public void DisconnectServer() {
      try {
        if (_clients != null) {
          foreach (ClientManager client in _clients)
            client.Disconnect();

          _clients.Clear();

          _bwListener.CancelAsync();
          _bwListener.Dispose();
          _listenerSocket.Close();

          // WaitForPendingFinalizers makes the finalizers of objects just released run before the
          // method returns.
          GC.Collect();
          GC.WaitForPendingFinalizers();
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.DisconnectServer: " + ex.ToString());
      }
    }

    /// <summary>
    /// Sends one PanelType command per entry, built by hand as an XML element. Only the name is
    /// escaped because the key is an int. For example, key 3 with name "A&amp;B" gives
    /// &lt;PanelType Uid = "3" Name = "A&amp;amp;B"/&gt;.
    /// </summary>
    private void SendPanelTypesCommand(IPAddress targetIP, int port) {
      try {
        var xmlParser = new XmlParser();
        ReadOnlyDictionary<int, string> panelTypeList = EntityManager.Instance.GetReadOnlyPanelTypeList();
        string data;
        Command cmd;
        foreach (KeyValuePair<int, string> kvp in panelTypeList) {
          // parse
          data = string.Empty;
          data += "<PanelType Uid = \"";
          data += kvp.Key.ToString();
          data += "\" Name = \"";
          data += System.Security.SecurityElement.Escape(kvp.Value.ToString());
          data += "\"/>";
          // send 
          cmd = new Command(CommandType.PanelType, targetIP, data, _serverIP, port, 0) { SenderName = "Server" };
          SendCommandToTarget(cmd);
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error,
          "TCPClientServer.SendPanelTypesCommand " + ex.Message);
      }
    }

    /// <summary>
    /// Sends each user's XML back to the client that asked, using the request's sender IP as both
    /// target and sender IP. The filtered send means only a requester with AccessLevel above zero
    /// receives the list.
    /// </summary>
    private void LoadUsers(CommandEventArgs e) {
      try {
        XmlParser xmlParser = new XmlParser();
        string data;
        Command cmd;

        ReadOnlyDictionary<int, User> userList = UserManager.Instance.GetReadOnlyUserList();

        foreach (KeyValuePair<int, User> kvp in userList) {
          xmlParser = new XmlParser();
          data = xmlParser.GetXmlFromUser(kvp.Value);
          cmd = new Command(CommandType.LoadUsers, e.Command.SenderIP, data, e.Command.SenderIP, e.Command.SenderPort, 0) {
            SenderName = "server"
          };
          SendFilteredCommandToTarget(cmd);
        }
      }
      catch (Exception ex) {
        LogManager.Instance.log(abLogger.typeLog.Debug, (uint)LogCode.TCP_Unexpected_Error, "TCPClientServer.LoadUsers: " + ex.ToString());
      }
    }
  }
}
