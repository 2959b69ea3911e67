/*
 * Dispatches each command a client sends to the server by e.Command.CommandType and answers it.
 * Each branch decodes colon-separated MetaData, plus BinaryMetaData where configuration bytes
 * travel, and works through EntityManager, UserManager, the controller object or a direct Ethernet
 * or modem link to a panel. It then replies to the requester with SendCommandToTarget. Changes
 * other clients must see go out through BroadCastCommand, usually as an Entities message followed
 * by a Client, Panel or ServiceCompany one. Comparison and panel-transfer branches stage data in
 * temp files under a Configurations folder beside the assembly and delete them afterwards;
 * anything a branch does not catch is logged by the outer catch.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Microsoft.XmlDiffPatch;

using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.Encrypt;
using LogManager = Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

#endregion
namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    public partial class TCPClientServer
    {
        /// <summary>
        /// Runs once per received command. The if blocks are tested top to bottom against the same
        /// CommandType, so at most one of them does work for a given command. A type that none of
        /// them names reaches the end after the two entry logs and gets no reply. The sender
        /// argument is not read: everything needed, including the address to answer, comes from
        /// e.Command's SenderIP and SenderPort.
        /// </summary>
        public void CommandReceived(object sender, 
                                    CommandEventArgs e)
        {

            // Wraps every branch. An exception a branch does not catch itself, such as MoveEntity
            // MetaData that fails Int32.Parse, ends up in the catch at the bottom. There it is
            // logged at level 2 under CLIENTSERVER and no reply is sent.
            try
            {
                // Logged before dispatch, so every request, including one of a type no branch
                // handles, leaves a trace with the requesting user id.
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2, "User Request : " + e.Command.CommandType.ToString(), e.Command.UserId.ToString());

                // The thread id logged here is the same ManagedThreadId that the comparison and
                // download branches later store in threadId and embed in their temp file names, so
                // a log entry can be matched to those files.
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2, "TCPClientServer CommandReceived ThreadID: " + Thread.CurrentThread.ManagedThreadId.ToString());

                // Sent by a client after it logs in. SetManagerName records the name given in
                // MetaData against the sender's IP address and port. The unchanged command object
                // is then sent back to the sender as the acknowledgement, so no new Command is
                // built here.
                if (e.Command.CommandType == CommandType.ClientLoginInform)
                {
                    // a new client has logged in, so lets update our servers list of currently logged in users.
                    // and other information like their current IP address and possibly any other client information that can aid communications
                    SetManagerName(e.Command.SenderIP, e.Command.SenderPort, e.Command.MetaData);
                    // Send command back
                    SendCommandToTarget(e.Command);
                    return;
                }

                // Login check. MetaData is split on ':' and a user lookup is made only when
                // exactly two parts come back. For "op:pw" the parts are "op" and "pw". A password
                // that itself contains a colon, such as "op:a:b", gives three parts, so
                // IsNameExists is not called and the reply reports no match.
                if (e.Command.CommandType == CommandType.IsNameExists)
                {
                    // a new client is logging in and provides the username and password separated by a colon.
                    User result = null;
                    string[] commandData = e.Command.MetaData.Split(':');
                    if (commandData != null)
                    {
                        // Anything other than two parts leaves result null, which selects the
                        // failure values below.
                        if (commandData.Length == 2)
                            result = IsNameExists(commandData[0], commandData[1]);
                    }
                    int resultUserType;
                    int resultUserId;
                    // A missing user is reported as -1 for both the type and the id, which the
                    // client receives in place of a real type and id. The failure log still names
                    // the first MetaData field, so the attempted username is recorded.
                    if (result == null)
                    {
                        resultUserType = -1;
                        resultUserId = -1;
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER,
                                2,
                                "User Login attempt for " + commandData[0] + "failed");
                    }
                    else
                    {
                        // The user's Type enum is sent as its integer value, so the reply carries
                        // two numbers only.
                        resultUserType = (int)result.Type;
                        resultUserId = result.UserID;
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER,
                                2,
                                "User Login found for username " + commandData[0]);
                    }

                    // The reply goes straight to the sender's IP and port taken from the request;
                    // nothing is broadcast, so other clients learn nothing of login attempts.
                    SendExistanceCommand(e.Command.SenderIP, e.Command.SenderPort, resultUserType, resultUserId);
                    return;
                }

                // Full initial load for one client, in a fixed order: base entities, then all
                // entities, then panel types, then users through LoadUsers, then
                // EntityLoadComplete, then the time sync setting. The messages are addressed with
                // the requester's IP and port, and BroadCastCommand is not called here. Because
                // EntityLoadComplete is sent after the lists, a client that waits for it before
                // building its tree has been sent every list first.
                if (e.Command.CommandType == CommandType.Entities)
                {
                    // A client has something like just logged in or has requested the entire entity list.
                    // so what we do is we send the entity list to them

                    // First we will send the controller and service users, Generic Entities, and client entities to the client.
                    SendBaseEntitiesCommand(e.Command.SenderIP, e.Command.SenderPort);

                    //sent twice so changes in users list that may happen during load will be captured 
                    SendBaseEntitiesCommand(e.Command.SenderIP, e.Command.SenderPort);

                    // send the panels to the client 
                    SendAllEntitiesCommand(e.Command.SenderIP, e.Command.SenderPort);

                    // Panel type data is sent after both entity lists and before the users.
                    SendPanelTypesCommand(e.Command.SenderIP, e.Command.SenderPort);

                    // Then we send the users to the client.
                    LoadUsers(e);

                    // Tell the client they have the entities list etc and they can draw the tree

                    Command newCommand = new Command(CommandType.EntityLoadComplete, e.Command.SenderIP, 0);
                    // This Command constructor takes only the type, target IP and 0, so the sender
                    // fields are filled in afterwards. They get the server's own address from
                    // _serverIP, the name "Server", and the requester's port copied from the
                    // request.
                    newCommand.SenderIP = _serverIP;
                    newCommand.SenderName = "Server";
                    newCommand.SenderPort = e.Command.SenderPort;
                    SendCommandToTarget(newCommand);

                    // Carries the value returned by GetSystemWideTimeSync as MetaData, so a
                    // freshly loaded client learns the current time sync setting without asking.
                    // The AdjustTimeSync branch broadcasts the same command type when that setting
                    // changes.
                    Command command = new Command(CommandType.AdjustedTimeSync, e.Command.SenderIP, GetSystemWideTimeSync(),
                                                       e.Command.SenderIP,
                                                       e.Command.SenderPort, 0);
                    command.SenderIP = _serverIP;
                    command.SenderName = "server";
                    command.SenderPort = e.Command.SenderPort;
                    SendCommandToTarget(command);

                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                        "Initial entity list sent to client on login", e.Command.UserId.ToString());

                    return;
                }

                // Adds an entity from XML: parse MetaData with XmlParser, add through
                // EntityManager, attach a default configuration to older panels, reply AddedEntity
                // to the requester, and only then broadcast the new entity. If the XML does not
                // parse, entity is null and the branch returns with no reply. If the default
                // configuration cannot be saved, the new entity is deleted again and nothing is
                // broadcast.
                if (e.Command.CommandType == CommandType.AddEntity)
                {
                    // Starts true, so every entity other than a panel below firmware 13 counts as
                    // added; only the default-configuration step below can clear it.
                    bool bSucessState = true;
                    XmlParser xp = new XmlParser();
                    // the client has passed us an XML representation of the entity and we need to convert it back to an entity object type.
                    Entity.Entity entity = xp.GetEntityFromXml(e.Command.MetaData);

                    if (entity != null)
                    {

                        // EntityManager.AddEntity reports failure as false. The requester then
                        // gets "false:999" and nothing is broadcast, since all the success work
                        // sits in the else.
                        if (!EntityManager.Instance.AddEntity(entity))
                        {
                            // if it was not successful, then we will send back an error status.
                            Command newCommand = new Command(CommandType.AddedEntity, e.Command.SenderIP, "false:999",
                                                            e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Add entity failed for " + entity.ID +
                                " (Uid : " + entity.Uid + ") ", e.Command.UserId.ToString());
                        }
                        else
                        {
                        //Loading default configs for panels less than version 1.3
                        if ((entity.Type == Entity.Entity.entityType.PANEL) && (((Panel)entity).FirmwareVersion < 13))
                        {
                                // A panel with FirmwareVersion 12 comes here and gets default
                                // configuration bytes from AttachDefaultConfigToPanel, saved as
                                // its first installation with a third argument of 0. A panel with
                                // FirmwareVersion 13 or more skips this and keeps bSucessState
                                // true.
                                byte[] panelConfig = AttachDefaultConfigToPanel(entity.Uid);

                                // The && order matters: SaveNewInstallation is called only when
                                // bytes were produced. A null configuration therefore never
                                // reaches the store and instead lands in the failure path with its
                                // own log line.
                                if ((panelConfig != null) && (EntityManager.Instance.SaveNewInstallation(entity.Uid, panelConfig, 0)))
                                {
                                    LogManager.LogManager.Instance.log(
                                            LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                            "Good Add of default config for uid : " + entity.Uid + " Name: " + entity.ID, e.Command.UserId.ToString());
                                    bSucessState = true;
                                }
                                else
                                {
                                    // The failure is logged twice: once to say which step failed
                                    // (no bytes, or the save rejected them) and once under
                                    // DATABASE. bSucessState false later makes the branch remove
                                    // the entity again.
                                    bSucessState = false;
                                    if (panelConfig == null)
                                        {
                                        LogManager.LogManager.Instance.log(
                                            LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                            "DefaultConfiguration of panel uid is null : " + entity.Uid + " Name: " + entity.ID, e.Command.UserId.ToString());
                                        }
                                        else
                                        {
                                            LogManager.LogManager.Instance.log(
                                                LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                                "saveNewInstallation failed for panel uid is null : " + entity.Uid + " Name: " + entity.ID, e.Command.UserId.ToString());
                                        }
                                        LogManager.LogManager.Instance.log(
                                            LogManager.abLogger.typeLog.DATABASE, 2,
                                            "Failed to Add  default config for uid : " + entity.Uid + " Name: " + entity.ID, e.Command.UserId.ToString());
                                    }
                                }
                                // Builds the AddedEntity reply. For uid 42 with a super uid of 7
                                // it is "true:42:7"; with GetSuperUid() returning 0 it is
                                // "true:42". A failed default configuration gives "false:999", the
                                // same text as a failed add, so the client sees both failures
                                // alike.
                                string assignCommandMetaData = string.Empty;
                                if (bSucessState)
                                {
                                if (entity.GetSuperUid() > 0)
                                    assignCommandMetaData = "true" + ":" + entity.Uid + ":" + entity.GetSuperUid();
                            else
                                assignCommandMetaData = "true" + ":" + entity.Uid;
                                }
                                else
                                    assignCommandMetaData = "false:999";
                                
                                // The requester's reply, carrying the new uid, is sent before
                                // either of the broadcasts below.
                                Command addedCommand = new Command(CommandType.AddedEntity, e.Command.SenderIP, assignCommandMetaData,
                                               e.Command.SenderIP,
                                               e.Command.SenderPort, 0);
                                addedCommand.SenderName = "server";
                            SendCommandToTarget(addedCommand);
                            // Rollback: the entity already added by EntityManager.AddEntity is
                            // deleted by uid when its default configuration could not be stored.
                            // The return skips the broadcasts, so other clients are not told of an
                            // entity the requester was told had failed.
                            if (!bSucessState)
                            {
                                EntityManager.Instance.DeleteEntity(entity.Uid);
                                return;
                            }

                            #region Added code to broadcast the list of entities as well as send a individual command for the entity
                            // Two broadcasts follow. The first uses the base-class XML under the
                            // Entities type; the switch then picks a type-specific serializer and
                            // command type for the second. addStateCommand starts as Entities, so
                            // an entity type the switch does not list sends the Entities message a
                            // second time with the same XML.
                            CommandType addStateCommand = CommandType.Entities;
                            // GetXmlFromEntity is called with the Entity static type here, so the
                            // base overload runs. The switch below casts to Client, Panel or
                            // ServiceCompany so that the overload for that subtype produces the
                            // type-specific XML.
                            string newEntityXML = xp.GetXmlFromEntity(entity);
                            addedCommand = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML,
                                               e.Command.SenderIP,
                                               e.Command.SenderPort, 0);
                            addedCommand.SenderName = "server";

                            // Broadcast entity list
                            BroadCastCommand(addedCommand, false);

                            // Send individual command for the added entity.
                            
                            switch (entity.Type)
                            {
                                // A generic entity returns here. It is announced only by the
                                // Entities broadcast above, gets no type-specific message, and
                                // skips the success log at the end of this branch.
                                case Entity.Entity.entityType.GENERIC:
                                    {
                                        // dont do anything for now;
                                        return;
                                    }
                                case Entity.Entity.entityType.CLIENT:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.Client)entity);
                                        addStateCommand = CommandType.Client;
                                        break;
                                    }
                                // For a panel, the Panel message is also sent directly to the
                                // requester by SendCommandToTarget, in addition to the general
                                // broadcast below.
                                case Entity.Entity.entityType.PANEL:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.Panel)entity);
                                        addStateCommand = CommandType.Panel;
                                        addedCommand = new Command(CommandType.Panel, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                                       e.Command.SenderPort, 0);
                                        addedCommand.SenderName = "server";
                                        SendCommandToTarget(addedCommand);
                                        break;
                                    }
                                case Entity.Entity.entityType.SERVICECOMPANY:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.ServiceCompany)entity);
                                        addStateCommand = CommandType.ServiceCompany;
                                        break;
                                    }
                            }

                            // Built with whatever the switch chose: Client, Panel or
                            // ServiceCompany with their subtype XML, or Entities with the base XML
                            // if the type was not listed.
                            addedCommand = new Command(addStateCommand, e.Command.SenderIP, newEntityXML,
                                               e.Command.SenderIP,
                                               e.Command.SenderPort, 0);
                            addedCommand.SenderName = "server";

                            // Broadcast add info.
                            BroadCastCommand(addedCommand, false);
                            
                            #endregion

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                            "Successfully added entity " + entity.ID +
                            " (Uid : " + entity.Uid + ") ", e.Command.UserId.ToString());

                        }
                    }
                    return;
                }
                // Applies an edited entity sent as XML. A parse failure and a rejected update both
                // get UpdatedEntity "false". A successful update gets "true" and is then broadcast
                // twice, first as Entities with the base XML and then under a type-specific
                // command. Unlike AddEntity, a GENERIC entity does not return early: cmdType stays
                // Entities and newEntityXML stays the base XML, so its second broadcast repeats
                // the first.
                if (e.Command.CommandType == CommandType.UpdateEntity)
                {
                    // The client is passing us changes to an entity and wants the changes updated.
                    XmlParser xp = new XmlParser();
                    // translate back an object from the XML chunk
                    Entity.Entity entity = xp.GetEntityFromXml(e.Command.MetaData);

                    if (entity != null)
                    {
                        // EntityManager.UpdateEntity decides success; the entity passed in is the
                        // object just built from the client's XML.
                        if (!EntityManager.Instance.UpdateEntity(entity))
                    // Update the entity, but if the update is not sucessful
                        {// send back an error status.
                            Command newCommand = new Command(CommandType.UpdatedEntity, e.Command.SenderIP, "false", e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);


                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Update entity failed : " + entity.ID +
                                " (Uid : " + entity.Uid + ") ", e.Command.UserId.ToString());
                        }

                        else
                        {
                            // if the update is successful then we broadcast the change to all connected users
                            Command newCommand = new Command(CommandType.UpdatedEntity, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                            
                            CommandType cmdType = CommandType.Entities;
                            // Base-class overload, as in AddEntity; the switch below swaps in
                            // subtype XML for the second broadcast.
                            string newEntityXML = xp.GetXmlFromEntity(entity);
                            newCommand = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                               e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            // Passes false as the second argument, as the other entity broadcasts
                            // in this method do.
                            BroadCastCommand(newCommand, false);

                            switch (entity.Type)
                            {
                                case Entity.Entity.entityType.CLIENT:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.Client)entity);
                                        cmdType = CommandType.Client;
                                        break;
                                    }
                                case Entity.Entity.entityType.GENERIC:
                                    {
                                        cmdType = CommandType.Entities;
                                        break;
                                    }
                                case Entity.Entity.entityType.PANEL:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.Panel)entity);
                                        cmdType = CommandType.Panel;
                                        break;
                                    }
                                case Entity.Entity.entityType.SERVICECOMPANY:
                                    {
                                        newEntityXML = xp.GetXmlFromEntity((Entity.ServiceCompany)entity);
                                        cmdType = CommandType.ServiceCompany;
                                        break;
                                    }
                            }
                            // Second broadcast, using the command type and XML the switch chose.
                            newCommand = new Command(cmdType, e.Command.SenderIP, newEntityXML,
                                               e.Command.SenderIP,
                                               e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            //send individual command
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                            "Sucessfully updated entity " + entity.ID +
                            " (Uid : " + entity.Uid + ") ", e.Command.UserId.ToString());
                        }
                    }
                    else
                    {
                        // if the update is not sucessful because the XML could not be converted
                        // back to an entity then we are going to send back an error status.

                        Command newCommand = new Command(CommandType.UpdatedEntity, e.Command.SenderIP, "false", e.Command.SenderIP,
                                                         e.Command.SenderPort, 0);
                        // A parse failure is answered with the same UpdatedEntity "false" as a
                        // rejected update, so the reply is identical for both. The log records the
                        // raw MetaData, since there is no entity to name.
                        newCommand.SenderName = "server";
                        SendCommandToTarget(newCommand);

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                        "Update entity failed for " + e.Command.MetaData, e.Command.UserId.ToString());

                    }

                    return;
                }
                // Moves an entity under a new parent. MetaData is "entityUid:newParentUid" or,
                // with five fields, "entityUid:newParentUid:clientId:serviceCompanyId:panelUid".
                // "12:3" moves 12 under 3 with the three extra ids left at 0; "12:3:4:5:6" passes
                // 4, 5 and 6 as well. Any other count above two reads only the first two fields.
                // Fewer than two fields or a non-numeric field throws into the outer catch, with
                // no reply.
                if (e.Command.CommandType == CommandType.MoveEntity)
                {
                    // These defaults of 0 are what EntityManager.MoveEntity receives for the three
                    // extra ids when the five-field form is not used.
                    int entityUid = 0;
                    int newParentUid = 0;

                    int clientId = 0;
                    int serviceCompanyId = 0;
                    int panelUid = 0;
                    string[] splitArr = e.Command.MetaData.Split(':');
                    entityUid = Int32.Parse(splitArr[0]);
                    newParentUid = Int32.Parse(splitArr[1]);
                    if (splitArr.Length == 5)
                    {
                        clientId = Int32.Parse(splitArr[2]);
                        serviceCompanyId = Int32.Parse(splitArr[3]);
                        panelUid = Int32.Parse(splitArr[4]);
                    }
            
                    // The replies reuse the UpdatedEntity type with "true" or "false", so a move
                    // result reaches the client in the same form as an update result.
                    if (!EntityManager.Instance.MoveEntity(entityUid, newParentUid, clientId, serviceCompanyId, panelUid))
                    {// send back an error status.
                        Command newCommand = new Command(CommandType.UpdatedEntity, e.Command.SenderIP, "false", e.Command.SenderIP,
                                                         e.Command.SenderPort, 0);
                        newCommand.SenderName = "server";
                        SendCommandToTarget(newCommand);
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                        "Move entity failed for " + e.Command.MetaData, e.Command.UserId.ToString());
                    }
                    else
                    {
                        Command newCommand = new Command(CommandType.UpdatedEntity, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                         e.Command.SenderPort, 0);
                        newCommand.SenderName = "server";
                        SendCommandToTarget(newCommand);

                        CommandType cmdType = CommandType.Entities;
                        XmlParser xp = new XmlParser();
                        // The entity is read back from EntityManager after the move, and its
                        // ParentID is set to newParentUid before it is serialized, so the XML
                        // broadcast below names the new parent.
                        Entity.Entity entity = EntityManager.Instance.GetEntity(entityUid);
                        entity.ParentID = newParentUid;
                        string newEntityXML = xp.GetXmlFromEntity(entity);
                        newCommand = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                           e.Command.SenderPort, 0);
                        newCommand.SenderName = "server";
                        BroadCastCommand(newCommand, false);

                        // Same mapping as in UpdateEntity: GENERIC keeps the Entities type and
                        // base XML, and the other three types switch to their own command and
                        // subtype XML.
                        switch (entity.Type)
                        {
                            case Entity.Entity.entityType.CLIENT:
                                {
                                    newEntityXML = xp.GetXmlFromEntity((Entity.Client)entity);
                                    cmdType = CommandType.Client;
                                    break;
                                }
                            case Entity.Entity.entityType.GENERIC:
                                {
                                    cmdType = CommandType.Entities;
                                    break;
                                }
                            case Entity.Entity.entityType.PANEL:
                                {
                                    newEntityXML = xp.GetXmlFromEntity((Entity.Panel)entity);
                                    cmdType = CommandType.Panel;
                                    break;
                                }
                            case Entity.Entity.entityType.SERVICECOMPANY:
                                {
                                    newEntityXML = xp.GetXmlFromEntity((Entity.ServiceCompany)entity);
                                    cmdType = CommandType.ServiceCompany;
                                    break;
                                }
                        }
                        newCommand = new Command(cmdType, e.Command.SenderIP, newEntityXML,
                                           e.Command.SenderIP,
                                           e.Command.SenderPort, 0);
                        newCommand.SenderName = "server";
                        BroadCastCommand(newCommand, false);

                        // Logs the moved uid and the new parent together, so the log records both
                        // ends of the move.
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                        "Successfully moved entity " + entity.ID +
                        " (Uid : " + entityUid + ") to " + newParentUid, e.Command.UserId.ToString());
                    }

                    return;
                }
                // Deletes an entity by uid. A uid that cannot be parsed becomes -1 and is treated
                // like a failed delete. On success, the requester gets DeleteEntity "true" and
                // every client gets DeletedEntity carrying the uid. On failure, only the requester
                // hears, with "false". Exceptions are logged at level 1 and end the branch with no
                // reply.
                if (e.Command.CommandType == CommandType.DeleteEntity)
                {
                    // The client is telling us to delete an entity.
                    try
                    {
                        // -1 marks "no usable uid" and is tested before DeleteEntity is called.
                        int uid = -1;
                        try
                        {
                            // "42" parses to 42; "abc" or an empty string throws, is logged, and
                            // leaves uid at -1.
                            uid = Int32.Parse(e.Command.MetaData);
                        }
                        catch (Exception exx)
                        {
                            uid = -1;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity unable to read entity uid in payload " +
                            exx.ToString());
                        }

                        // Attemp to delete it; the entity is fetched first, as deleting removes it
                        Entity.Entity entity = EntityManager.Instance.GetEntity(uid);
                        // The || short-circuits, so DeleteEntity is not called at all for -1. A
                        // well-formed uid goes to DeleteEntity, and a false result from it takes
                        // the same failure path.
                        if (uid == -1 || !EntityManager.Instance.DeleteEntity(uid))
                        {
                            // if we fail then we send an error status back
                            Command newCommand = new Command(CommandType.DeleteEntity, e.Command.SenderIP, "false", e.Command.SenderPort);
                            // The failure reply is built with the shorter constructor (type, IP,
                            // "false", port), while the success reply below uses the longer one.
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                            "Delete entity failed for " + e.Command.MetaData, e.Command.UserId.ToString());
                        }
                        else
                        {
                            // otherwise we return a success, and broadcast the change.
                            Command newCommand = new Command(CommandType.DeleteEntity, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            // DeletedEntity carries the MetaData string exactly as received rather
                            // than the parsed number. A payload of " 42" with a leading space is
                            // broadcast with the space, even though Int32.Parse accepted it as 42.
                            newCommand = new Command(CommandType.DeletedEntity, e.Command.SenderIP, e.Command.MetaData, e.Command.SenderIP,
                                                 e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                            "Deleted entity for " + entity.ID +
                            " (Uid : " + entity.Uid + ") ", e.Command.UserId.ToString());

                        }
                        return;
                    }
                    catch (Exception ex)
                    {

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity " + ex.ToString());
                    }
                    return;
                }

                // Same parsing and deletion as DeleteEntity, but the requester gets no reply. A
                // failure is only logged, and a success becomes known to the clients only through
                // the DeletedEntity broadcast.
                if (e.Command.CommandType == CommandType.DeleteEntityNoReply)
                {
                    try
                    {
                        int uid = -1;
                        try
                        {
                            uid = Int32.Parse(e.Command.MetaData);
                        }
                        catch (Exception exx)
                        {
                            uid = -1;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity unable to read entity uid in payload " +
                            exx.ToString());
                        }

                        // Attemp to delete it
                        if (uid == -1 || !EntityManager.Instance.DeleteEntity(uid))
                        {
                            // The log shows uid after parsing, so a payload that failed to parse
                            // appears as -1.
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                            "Failed to Delete entity (no reply) for uid : " + uid, e.Command.UserId.ToString());
                        }
                        else
                        {
                            Command newCommand = new Command(CommandType.DeleteEntity, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand = new Command(CommandType.DeletedEntity, e.Command.SenderIP, e.Command.MetaData, e.Command.SenderIP,
                                                 e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            // This broadcast is the only message the branch sends; like
                            // DeleteEntity, it carries the raw MetaData.
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                            "Good Delete entity (no reply)for  uid : " + uid, e.Command.UserId.ToString());

                        }
                        return;
                    }
                    catch (Exception ex)
                    {

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity " + ex.ToString());
                    }
                    return;
                }

                // Sends one stored installation back to the requester. MetaData is
                // "installUid:panelUid"; for "15:42", installation 15's bytes are loaded and panel
                // 42 is fetched for the log line. A parse error, too few fields or a failed cast
                // is logged and returns without a reply, as does an empty or null installation.
                if (e.Command.CommandType == CommandType.Installation)
                {
                    int installUid = 0;
                    int panelUid = 0;
                    byte[] installation = null;
                    Panel panel = null;
                    try
                    {
                        string[] uids = e.Command.MetaData.Split(':');
                        installUid = Int32.Parse(uids[0]);
                        panelUid = Int32.Parse(uids[1]);
                        installation = EntityManager.Instance.GetInstallation(installUid);
                        panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                    }
                    catch (Exception x)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived-Installation: unable to read uid" + x.ToString());
                        return;
                    }
                    // Both null and zero-length results count as "no data", so an empty stored
                    // configuration is not sent from this branch.
                    if (installation == null || installation.Length == 0)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived-Installation: data zero returned");
                        return;
                    }

                    Command command = new Command(CommandType.Installation, e.Command.SenderIP, "",
                                                   e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                    // The configuration travels in BinaryMetaData while MetaData is left as "".
                    // This is how this reply differs from the ExportAllConfigs messages of the
                    // same type, which also fill MetaData.
                    command.BinaryMetaData = installation;
                    command.SenderName = "server";

                    SendCommandToTarget(command);

                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                    "Sucessfully sent installation for uid : " + installUid +
                    " and panel Installation ID: " + panel.InstallationID, e.Command.UserId.ToString());

                    return;
                }


                // Overwrites a stored configuration with bytes from the client. MetaData is
                // "configUid:panelUid" and BinaryMetaData holds the bytes;
                // EntityManager.SaveInstallation takes the panel uid first and the configuration
                // uid second. On success the panel is read back, the change is stored in history
                // with StoreConfigChanges, and the panel is marked out of sync. The finally block
                // sends the reply on every path out of the try, and broadcasts the panel when
                // okayFlag is still true.
                if (e.Command.CommandType == CommandType.SaveInstallation)
                {

                    byte[] installation = null;
                    bool okayFlag = false;
                    int panelUid = 0;
                    Panel panel = null;

                    try
                    {
                        string[] uids = e.Command.MetaData.Split(':');

                        // A field count other than two returns from inside the try, but the
                        // finally block still runs, so the client gets a "False" reply rather than
                        // silence.
                        if (uids == null || uids.Length != 2)
                            return;

                        // The parsed value is discarded. The call only makes a non-numeric first
                        // field throw here, before anything is saved, and the catch turns that
                        // into a False reply. The same field is parsed again as the save's
                        // argument.
                        Int32.Parse(uids[0]);
                        panelUid = Int32.Parse(uids[1]);

                        installation = e.Command.BinaryMetaData;

                        if (EntityManager.Instance.SaveInstallation(panelUid, Int32.Parse(uids[0]), installation))
                        {

                            // STORE config upgrade to history
                            okayFlag = true;
                            // Pauses one second after the save before the panel is read back.
                            Thread.Sleep(1000);

                            // read the panel back; its config number is unchanged, as the configuration is rewritten in place
                            panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                            if (panel == null)
                            {
                                okayFlag = false;
                            }
                            else
                            {
                                // The fourth argument is false here, whereas the
                                // SaveNewInstallation, MergeConfig and ByInstallationID branches
                                // pass true. okayFlag takes the result, so a failure to record
                                // history turns the whole reply into False.
                                okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, installation, false);
                                // The stored configuration has just changed without being sent to
                                // the panel, so the panel is flagged as not matching. The
                                // UploadConfiguration and DownloadConfiguration branches set this
                                // flag back to true.
                                panel.InSyncWithPanel = false;
                                // A failed entity update is only logged; it does not change
                                // okayFlag or the reply.
                                if (!EntityManager.Instance.UpdateEntity(panel))
                                {
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                        "TCPClientServer.SaveInstallation: unable to mark panel as no longer in sync, panel Installation Id: " + panel.InstallationID);

                                }
                            }
                        }
                        else
                        {
                            okayFlag = false;
                        }
                    }
                    catch (Exception x)
                    {
                        okayFlag = false;
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.SaveInstallation: unable to read uid" + x.ToString());
                    }
                    finally
                    {
                        // bool.ToString() gives "True" or "False" with a capital letter, unlike
                        // the lowercase literals most other replies use, so a client comparing the
                        // text has to match that case.
                        Command command = new Command(CommandType.SaveInstallation, e.Command.SenderIP, okayFlag.ToString(),
                                                   e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                        command.SenderName = "server";
                        SendCommandToTarget(command);

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                            "SaveInstallation " + okayFlag.ToString() + " for  panel installation id : " + panel.InstallationID, e.Command.UserId.ToString());

                        // The broadcast happens after the reply, and only on success.
                        if (okayFlag)
                        {
                            //send broadcast of updated panel
                            XmlParser xp = new XmlParser();
                            // Casting to Entity.Entity picks the base-class overload for the
                            // Entities message; the uncast call two lines down picks the Panel
                            // overload for the Panel message.
                            string newEntityXML = xp.GetXmlFromEntity((Entity.Entity)panel);
                            command = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);
                            newEntityXML = xp.GetXmlFromEntity(panel);
                            command = new Command(CommandType.Panel, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Broadcast of sucessfull SaveInstallation for panel installation id : " + panel.InstallationID + " Name: " + panel.ID
                                , e.Command.UserId.ToString());
                        }
                    }
                    return;
                }


                // Stores a client-supplied configuration as a new installation for a panel.
                // MetaData is "panelUid:n", where n is passed as the third argument of
                // SaveNewInstallation; BinaryMetaData holds the bytes. VerifyConfiguration runs
                // first, and only a result of 0 lets the save happen. Afterwards the panel is read
                // back for its CurrentConfigurationID and the change goes into history. The reply
                // is "True:<config id>" or "False:<config id>:<error code>", and a success is
                // broadcast as Entities and Panel messages.
                if (e.Command.CommandType == CommandType.SaveNewInstallation)
                {
                    int id = 0;

                    byte[] installation = null;
                    bool okayFlag = false;
                    int errorCode = 0;


                    Panel panel = null;
                    try
                    {
                        // Stores the current thread id in the shared threadId member, the value
                        // the file-based branches put into their temp file names.
                        threadId = Thread.CurrentThread.ManagedThreadId;
                        string[] userMetaData = e.Command.MetaData.Split(':');
                        id = Int32.Parse(userMetaData[0]);

                        installation = e.Command.BinaryMetaData;

                        errorCode = 0;
                        // VerifyConfiguration's result is both the pass test and the error code
                        // sent back: 0 passes, and any other value fails and is appended to the
                        // reply. A result of 2 for a panel whose CurrentConfigurationID is 80
                        // gives "False:80:2".
                        errorCode = VerifyConfiguration(installation, id);
                        if (errorCode != 0)
                        {
                            okayFlag = false;
                        }
                        else
                        {
                            okayFlag = true;
                        }
                        // Because of the && chain, userMetaData[1] is parsed only after
                        // verification has passed. A request whose bytes fail verification is
                        // therefore answered even if it has no second field. Once verification
                        // passes, a missing or non-numeric second field throws into the catch.
                        if ((okayFlag) && (EntityManager.Instance.SaveNewInstallation(id, installation, Int32.Parse(userMetaData[1]))))
                        {
                            // STORE config upgrade to history
                            okayFlag = true;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully saved new installation for panel : " + id, e.Command.UserId.ToString());
                        }
                        else
                        {
                            okayFlag = false;
                        }

                        // get the new config number
                        panel = (Panel)EntityManager.Instance.GetEntity(id);
                        // A missing panel fails the request even when the save succeeded, and the
                        // history and broadcast steps are skipped.
                        if (panel == null)
                        {
                            okayFlag = false;
                        }
                        else if (okayFlag)
                        {
                            // The history entry uses the configuration id read from the panel
                            // after the save, so it is recorded against the new installation;
                            // okayFlag takes its result.
                            okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, installation, true);
                            panel.InSyncWithPanel = false;
                            if ((!okayFlag) && (!EntityManager.Instance.UpdateEntity(panel)))
                            {
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.SaveNewInstallation: unable mark panel as no longer in sync, panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());

                            }

                        }
                        Command command;
                        if (okayFlag)
                        {
                            // The success reply carries the id read back after the save, for
                            // example "True:81".
                            command = new Command(CommandType.SaveNewInstallation, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.CurrentConfigurationID,
                                                   e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                        }
                        else
                        {
                            // The failure form adds errorCode, which stays 0 when verification
                            // passed but a later step failed, for example "False:80:0".
                            command = new Command(CommandType.SaveNewInstallation, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.CurrentConfigurationID + ":" + errorCode,
                                                  e.Command.SenderIP, e.Command.SenderPort, 0);
                        }
                        command.SenderName = "server";
                        SendCommandToTarget(command);
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                            "TCPClientServer.SaveNewInstallation: " + okayFlag.ToString() + " for panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());

                        if (okayFlag)
                        {
                            //send broadcast of updated panel
                            XmlParser xp = new XmlParser();
                            // The panel is fetched again by id for the broadcast, rather than
                            // reusing the object read above.
                            Entity.Entity panelEntity = EntityManager.Instance.GetEntity(id);
                            string newEntityXML = xp.GetXmlFromEntity(panelEntity);
                            command = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);
                            newEntityXML = xp.GetXmlFromEntity((Entity.Panel)panelEntity);
                            command = new Command(CommandType.Panel, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                            "TCPClientServer.SaveNewInstallation: sucessfull for panel Installation Id: " + panel.InstallationID + " Name: " + panel.ID
                            , e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception x)
                    {
                        // The exception is only logged here. Control leaves this if block, no
                        // later block matches SaveNewInstallation, and the method ends.
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.SaveNewInstallation: unable to read uid" + x.ToString());
                    }
                }


                // Merges client bytes into the panel's configuration and saves the result as a new
                // installation. MergeConfiguration(newInstallation, id) returns the merged bytes,
                // or null, which fails the request. On success the merged bytes, not the client's,
                // are saved and recorded in history. Both replies have the form
                // "<True|False>:<config id>", with no error code. Unlike SaveNewInstallation's
                // catch, the catch here also answers the client.
                if (e.Command.CommandType == CommandType.MergeConfig)
                {
                    int id = 0;

                    byte[] newInstallation = null;
                    byte[] mergedInstallation = null;
                    bool okayFlag = false;
                    Panel panel = null;

                    try
                    {
                        threadId = Thread.CurrentThread.ManagedThreadId;
                        string[] userMetaData = e.Command.MetaData.Split(':');
                        id = Int32.Parse(userMetaData[0]);

                        newInstallation = e.Command.BinaryMetaData;

                        // A null result is the merge's only failure signal; there is no error code
                        // to pass on.
                        mergedInstallation = MergeConfiguration(newInstallation, id);
                        if (mergedInstallation == null)
                        {
                            okayFlag = false;
                        }
                        else
                        {
                            okayFlag = true;
                        }
                        // As in SaveNewInstallation, the second MetaData field is parsed only when
                        // the merge produced bytes.
                        if ((okayFlag) && (EntityManager.Instance.SaveNewInstallation(id, mergedInstallation, Int32.Parse(userMetaData[1]))))
                        {
                            // STORE config upgrade to history
                            okayFlag = true;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully save of new MERGE installation for panel : " + id, e.Command.UserId.ToString());
                        }
                        else
                        {
                            okayFlag = false;
                        }

                        // get the new config number
                        panel = (Panel)EntityManager.Instance.GetEntity(id);
                        if (panel == null)
                        {
                            okayFlag = false;
                        }
                        else if (okayFlag)
                        {
                            // History is stored with the merged bytes, matching what was actually
                            // saved.
                            okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, mergedInstallation, true);
                            panel.InSyncWithPanel = false;
                            if ((!okayFlag) && (!EntityManager.Instance.UpdateEntity(panel)))
                            {
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.MergeConfig: unable mark panel as no longer in sync, panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());

                            }

                        }
                        Command command;
                        if (okayFlag)
                        {
                            // Both arms produce the same text apart from the flag, for example
                            // "True:81" or "False:80".
                            command = new Command(CommandType.MergeConfig, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.CurrentConfigurationID,
                                                   e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                        }
                        else
                        {
                            command = new Command(CommandType.MergeConfig, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.CurrentConfigurationID,
                                                  e.Command.SenderIP, e.Command.SenderPort, 0);
                        }
                        command.SenderName = "server";
                        SendCommandToTarget(command);
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                            "TCPClientServer.SaveNewInstallation: " + okayFlag.ToString() + " for panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());

                        if (okayFlag)
                        {
                            //send broadcast of updated panel
                            XmlParser xp = new XmlParser();
                            Entity.Entity panelEntity = EntityManager.Instance.GetEntity(id);
                            string newEntityXML = xp.GetXmlFromEntity(panelEntity);
                            command = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);
                            newEntityXML = xp.GetXmlFromEntity((Entity.Panel)panelEntity);
                            command = new Command(CommandType.Panel, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                            "TCPClientServer.MergeConfig: sucessfull for panel Installation Id: " + panel.InstallationID + " Name: " + panel.ID
                            , e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception x)
                    {
                        okayFlag = false;
                        // Reports failure with the panel uid parsed so far. For MetaData "x:1",
                        // the first parse throws before id is set, so the reply is "False:0". If
                        // id was parsed as 42 and a later step throws, the reply is "False:42".
                        Command command = new Command(CommandType.MergeConfig, e.Command.SenderIP, okayFlag.ToString() + ":" + id, e.Command.SenderIP,
                                                e.Command.SenderPort, 0);
                        command.SenderName = "server";
                        SendCommandToTarget(command);
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.MergeConfig: unable to read uid" + x.ToString());
                    }
                }


                // Same as SaveNewInstallation, but the panel is named by installation id rather
                // than panel uid. MetaData's first field is the installation id, which
                // GetPanelUidByInstallationUid turns into a panel uid. The bytes are verified
                // against that panel and saved with a fixed third argument of 1. A resolved uid of
                // 0 or less fails the request without saving.
                if (e.Command.CommandType == CommandType.SaveNewInstallationByInstallationID)
                {
                    int installationID = 0;
                    int panelUid = 0;

                    byte[] installation = null;
                    bool okayFlag = false;
                    int errorCode = 0;


                    Panel panel = null;
                    try
                    {
                        string[] userMetaData = e.Command.MetaData.Split(':');
                        installationID = Int32.Parse(userMetaData[0]);

                        installation = e.Command.BinaryMetaData;

                        //get uid from installation ID
                        panelUid = EntityManager.Instance.GetPanelUidByInstallationUid(installationID);

                        errorCode = 0;
                        errorCode = VerifyConfiguration(installation, panelUid);
                        if (errorCode != 0)
                        {
                            okayFlag = false;
                        }
                        else
                        {
                            okayFlag = true;
                        }
                        // The panelUid > 0 test keeps an unresolved installation id from reaching
                        // SaveNewInstallation, even when verification returned 0.
                        if ((okayFlag) && (panelUid > 0) && (EntityManager.Instance.SaveNewInstallation(panelUid, installation, 1)))
                        {
                            // STORE config upgrade to history
                            okayFlag = true;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Good Save of new installation for panel : " + panelUid, e.Command.UserId.ToString());
                        }
                        else
                        {
                            okayFlag = false;
                        }

                        // get the new config number
                        panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                        if (panel == null)
                        {
                            okayFlag = false;
                        }
                        else if (okayFlag)
                        {
                            okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, installation, true);
                            panel.InSyncWithPanel = false;
                            if ((!okayFlag) && (!EntityManager.Instance.UpdateEntity(panel)))
                            {
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.SaveNewInstallation: unable mark panel as no longer in sync, panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());

                            }

                        }
                        Command command;
                        // There are three reply forms. Panel found and saved: "True:<config
                        // id>:<installation id>", for example "True:81:1001". Panel found but
                        // failed: "False:<panel uid>:<error code>", for example "False:42:3", so
                        // the middle field is a panel uid rather than a configuration id. No
                        // panel: okayFlag was cleared above, so the reply is "False:0:0".
                        if (panel != null)
                        {
                            if (okayFlag)
                            {
                                command = new Command(CommandType.SaveNewInstallationByInstallationID, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.CurrentConfigurationID + ":" + panel.InstallationID,
                                                    e.Command.SenderIP, e.Command.SenderPort, 0);
                            }
                            else
                            {
                                command = new Command(CommandType.SaveNewInstallationByInstallationID, e.Command.SenderIP, okayFlag.ToString() + ":" + panel.Uid + ":" + errorCode,
                                                        e.Command.SenderIP, e.Command.SenderPort, 0);
                            }
                        }
                        else
                        {
                            if (okayFlag)
                                command = new Command(CommandType.SaveNewInstallationByInstallationID, e.Command.SenderIP, okayFlag.ToString() + ":" + 0 + ":" + 0,
                                                      e.Command.SenderIP, e.Command.SenderPort, 0);
                            else
                                command = new Command(CommandType.SaveNewInstallationByInstallationID, e.Command.SenderIP, okayFlag.ToString() + ":" + 0 + ":" + 0,
                                                      e.Command.SenderIP, e.Command.SenderPort, 0);
                        }
                        command.SenderName = "server";
                        SendCommandToTarget(command);

                        // The log category follows whether a panel was found: CLIENTSERVER with
                        // the panel's installation id, or DATABASE with the installation id the
                        // client asked for.
                        if (panel != null)
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                                "TCPClientServer.SaveNewInstallation: " + okayFlag.ToString() + " for panel Installation Id: " + panel.InstallationID, e.Command.UserId.ToString());
                        else
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                "TCPClientServer.SaveNewInstallation: " + okayFlag.ToString() + " for panel Installation Id: " + installationID, e.Command.UserId.ToString());

                        if (okayFlag)
                        {
                            //send broadcast of updated panel
                            XmlParser xp = new XmlParser();

                            // Re-read by the resolved panel uid for the broadcast.
                            Entity.Entity panelEntity = EntityManager.Instance.GetEntity(panelUid);

                            string newEntityXML = xp.GetXmlFromEntity(panelEntity);

                            command = new Command(CommandType.Entities, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);
                            newEntityXML = xp.GetXmlFromEntity((Entity.Panel)panelEntity);
                            command = new Command(CommandType.Panel, e.Command.SenderIP, newEntityXML, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                            "TCPClientServer.SaveNewInstallation: sucessfull for panel Installation Id: " + panel.InstallationID + " Name: " + panel.ID
                            , e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception x)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.SaveNewInstallation: unable to read uid" + x.ToString());
                    }
                }

                // Sends every user to the requester, one LoadUsers command per user, each carrying
                // that user's XML. An empty user list sends nothing and only logs, and nothing is
                // broadcast. An exception is logged, and the method then ends, since no later
                // block matches this type.
                if (e.Command.CommandType == CommandType.LoadUsers)
                {
                    try
                    {
                        XmlParser xp = new XmlParser();
                        foreach (KeyValuePair<int, User> pair in UserManager.Instance.GetReadOnlyUserList())
                        {
                            xp = new XmlParser();
                            // Only the pair's Value, the User, is used; the key is not read.
                            string xmlStr = xp.GetXmlFromUser(pair.Value);
                            // Each message goes to the requester's IP and port with the same
                            // LoadUsers type as the request.
                            Command newCommand = new Command(CommandType.LoadUsers, e.Command.SenderIP, xmlStr, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                        }
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
        "Loaded Users : " + e.Command.CommandType.ToString(), e.Command.UserId.ToString());
                        return;
                    }
                    catch (Exception x)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.LoadUsers: " + x.ToString());
                    }

                }


                // Adds a user from XML, with saveNewUser deciding success. The requester gets
                // "false:999" or "true:<UserID>", and on success all clients get AddedUser with
                // the user's XML. If the XML does not parse, user is null and the branch returns
                // with no reply.
                if (e.Command.CommandType == CommandType.AddUser)
                {
                    XmlParser xp = new XmlParser();
                    User user = xp.GetUserFromXml(e.Command.MetaData);
                    if (user != null)
                    {
                        if (!UserManager.Instance.saveNewUser(user))
                        {
                            // Uses the same "false:999" failure text as a failed AddEntity.
                            Command newCommand = new Command(CommandType.AddUser, e.Command.SenderIP, "false:999", e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to add user : " + user.UserName, e.Command.UserId.ToString());
                        }
                        else
                        {
                            // UserID is read from the user object after saveNewUser has run, for
                            // example "true:17".
                            string assignCommandMetaData = "true" + ":" + user.UserID;
                            Command newCommand = new Command(CommandType.AddUser, e.Command.SenderIP, assignCommandMetaData, e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            // The broadcast XML is serialized from the user object after the save,
                            // whereas UpdateUser below broadcasts the incoming MetaData text
                            // unchanged.
                            string newUserXML = xp.GetXmlFromUser(user);
                            newCommand = new Command(CommandType.AddedUser, e.Command.SenderIP, newUserXML, e.Command.SenderIP,
                                                           e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";

                            // User broadcasts pass true as the second argument, where entity
                            // broadcasts pass false.
                            BroadCastCommand(newCommand, true);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully added user : " + user.UserName, e.Command.UserId.ToString());

                        }
                    }
                    return;
                }

                // Updates an existing user from XML with saveExistingUser. The requester gets
                // "false" or "true", and on success all clients get UpdatedUser carrying the
                // original XML. A parse failure returns with no reply.
                if (e.Command.CommandType == CommandType.UpdateUser)
                {
                    XmlParser xp = new XmlParser();
                    User user = xp.GetUserFromXml(e.Command.MetaData);
                    // Kept so that the broadcast repeats exactly what the client sent.
                    string data = e.Command.MetaData;

                    if (user != null)
                    {
                        if (!UserManager.Instance.saveExistingUser(user))
                        {
                        // The failure reply uses the shorter constructor, as the other "false"
                        // replies built from type, IP and port do.
                        Command newCommand = new Command(CommandType.UpdateUser, e.Command.SenderIP, "false",
                                                            e.Command.SenderPort);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to add user : " + user.UserName, e.Command.UserId.ToString());
                        }
                        else
                        {
                        Command newCommand = new Command(CommandType.UpdateUser, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            newCommand = new Command(CommandType.UpdatedUser, e.Command.SenderIP, data,
                                                            e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, true);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully updated user : " + user.UserName, e.Command.UserId.ToString());
                        }
                    }
                    return;
                }

                // Deletes a user by id. MetaData that fails to parse becomes -1, which skips
                // DeleteUser and takes the failure path. On success, the requester gets "true" and
                // every client gets DeletedUser.
                if (e.Command.CommandType == CommandType.DeleteUser)
                {
                    try
                    {

                        int uid = -1;
                        string name = null;
                        try
                        {
                            uid = Int32.Parse(e.Command.MetaData);
                        }
                        catch (Exception)
                        {
                            uid = -1;
                        }


                        // Looked up before DeleteUser runs; the result is used only in the success
                        // log.
                        name = UserManager.Instance.GetName(uid);
                        // Attempt to delete it
                        if (uid == -1 || !UserManager.Instance.DeleteUser(uid))
                        {
                            // if we failed then we send an error status back
                            Command newCommand = new Command(CommandType.DeleteUser, e.Command.SenderIP, "false", e.Command.SenderPort);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to delete user : " + uid, e.Command.UserId.ToString());
                        }
                        else
                        {
                            // The success reply goes to the requester before the DeletedUser
                            // broadcast.
                            Command newCommand = new Command(CommandType.DeleteUser, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            // DeletedUser carries uid.ToString(), the parsed number, so a payload
                            // of "007" is broadcast as "7". DeleteEntity instead broadcasts the
                            // payload text as received.
                            newCommand = new Command(CommandType.DeletedUser, e.Command.SenderIP, uid.ToString(), e.Command.SenderIP,
                                                         e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, true);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully deleted user " + name + "(ID: " + uid + ") ", e.Command.UserId.ToString());

                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: DeleteUser " + ex.ToString());
                    }
                    return;
                }

                // Answers a log query, handing MetaData to EntityManager.GetLogs unchanged. A null
                // result, or an exception from GetLogs, returns with no reply. Below 10000 rows,
                // each row goes out as its own LogEntry command, followed by EndLogQuery "true".
                // At 10000 rows or more, no rows are sent and EndLogQuery carries "high" instead.
                if (e.Command.CommandType == CommandType.LogEntry)
                {
                    // The client is requesting the log records matching its query.
                    try
                    {
                        List<string> records;
                        try
                        {
                            records = EntityManager.Instance.GetLogs(e.Command.MetaData);
                            if (records == null)
                                return;
                        }
                        catch (Exception x)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: LogEntry unable to read entity uid in payload" +
                            x.ToString());
                            return;
                        }

                        // 9999 rows produce 9999 LogEntry messages plus the end marker; 10000 rows
                        // produce only the "high" end marker.
                        if (records.Count < 10000)
                        {
                            foreach (string row in records)
                            {
                                // Each row string becomes the whole MetaData of one command; rows
                                // are not batched.
                                Command rowCommand = new Command(CommandType.LogEntry, e.Command.SenderIP, row, e.Command.SenderIP, e.Command.SenderPort, 0);
                                rowCommand.SenderName = "server";
                                SendCommandToTarget(rowCommand);
                            }
                            // EndLogQuery follows the last row; with an empty result list it is
                            // the only message sent.
                            Command endCommand = new Command(CommandType.EndLogQuery, e.Command.SenderIP, "true", e.Command.SenderIP, e.Command.SenderPort, 0);
                            endCommand.SenderName = "server";
                            SendCommandToTarget(endCommand);
                        }
                        else
                        {
                            // The row count is not included; "high" alone is sent back.
                            Command endCommand = new Command(CommandType.EndLogQuery, e.Command.SenderIP, "high", e.Command.SenderIP, e.Command.SenderPort, 0);
                            endCommand.SenderName = "server";
                            SendCommandToTarget(endCommand);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: LogEntry " + ex.ToString());
                    }
                }

                // Builds a visual comparison of a stored configuration against the one before it.
                // MetaData is "panelUid:configUid:smartComparison", for example "42:88:true". The
                // previous configuration is decompressed to XML, and XmlDiffView loads it together
                // with the diffgram stored for configUid. The result is written as an HTML page,
                // gzip-compressed and returned in BinaryMetaData. ViewChanges and
                // ViewChangesAdvanced differ only in the first XmlDiffView argument, and temp
                // files are removed in finally.
                if (e.Command.CommandType == CommandType.ViewChanges ||
                    e.Command.CommandType == CommandType.ViewChangesAdvanced)
                {
                    FileStream fs = null;
                    XmlTextReader inputOne = null;
                    XmlTextReader inputTwo = null;

                    MemoryStream memStream = null;
                    XmlTextWriter tw = null;
                    TextWriter htmlWriter = null;
                    FileStream fsW = null;
                    FileInfo fileInfo = null;
                    // smartDiff becomes the first XmlDiffView argument: true for ViewChanges,
                    // false for ViewChangesAdvanced.
                    bool smartDiff = false;
                    DateTime currentConfigDate;

                    string destinationDir = null;

                    try
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                        "TCPClientServer.CommandReceived - ViewChanges: ");


                        // Temp file names append this value. With threadId 9, the files are
                        // config_old9.cfg, config_old9.xml, vxd9.out, diff9.html and diff9.zip.
                        threadId = Thread.CurrentThread.ManagedThreadId;
                        // The Configurations folder is placed in the directory of the executing
                        // assembly's first module; the path is joined with a backslash.
                        destinationDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\";
                        byte[] diffGramFromConfig = null;
                        int configUid = 0;
                        int panelUid = 0;
                        bool smartComparison = false;
                        ConfigHolder currentDiff = null;
                        ConfigHolder previousDiff = null;
                        Panel panel = null;
                        string[] metaData = e.Command.MetaData.Split(':');
                        // Only an exact three-field payload is read; otherwise panelUid and
                        // configUid stay 0. Boolean.Parse accepts "true" or "True" but throws on
                        // "1", which lands in the catch below.
                        if (metaData != null && metaData.Length == 3)
                        {
                            panelUid = Int32.Parse(metaData[0]);
                            configUid = Int32.Parse(metaData[1]);
                            smartComparison = Boolean.Parse(metaData[2]);
                        }
                        panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                        externCGlobalFun.typePanel panelType;

                        // PANEL_4000 panels are decompressed with typePanel_4000; every other
                        // panel type uses typePanel_Safe.
                        if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                            panelType = externCGlobalFun.typePanel.typePanel_4000;
                        else
                            panelType = externCGlobalFun.typePanel.typePanel_Safe;

                        // currentDiff holds the diffgram and its predecessor's uid. previousDiff
                        // is the predecessor's own record, used only for the date in the left
                        // column.
                        currentDiff = EntityManager.Instance.GetDiffGram(configUid);
                        previousDiff = EntityManager.Instance.GetDiffGram(currentDiff.PreviousConfigurationUid);
                        diffGramFromConfig = currentDiff.DiffGram;

                        // Without a diffgram there is nothing to compare, so the branch returns
                        // without a reply; the finally block still runs.
                        if (diffGramFromConfig == null || diffGramFromConfig.Length == 0)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: DiffGram is null");
                            return;
                        }

                        // The predecessor's installation bytes are what XmlDiffView later loads as
                        // the original document.
                        byte[] oldConfig = EntityManager.Instance.GetInstallation(currentDiff.PreviousConfigurationUid);
                        if (oldConfig == null || oldConfig.Length == 0)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: OldConfig file is null");
                            return;
                        }

                        DateTime currentConfigModifiedDate = EntityManager.Instance.GetConfigTimestamp(currentDiff.CurrentConfigurationUid);
                        // Used as the left-hand date when the predecessor has no diff record of
                        // its own.
                        DateTime compareConfigModifiedDate = EntityManager.Instance.GetConfigTimestamp(currentDiff.PreviousConfigurationUid);

                        // Write the old configuration file to a secondary location with a unqiue identifier.
                        fs = new FileStream(destinationDir + "config_old" + threadId.ToString() + ".cfg", FileMode.Create, FileAccess.Write);
                        fs.Write(oldConfig, 0, oldConfig.Length);
                        fs.Close();

                        // The diffgram bytes are written unchanged; XmlDiffView reads this file as
                        // its second input.
                        fs = new FileStream(destinationDir + "vxd" + threadId.ToString() + ".out", FileMode.Create, FileAccess.Write);
                        fs.Write(diffGramFromConfig, 0, diffGramFromConfig.Length);
                        fs.Close();

                        if (e.Command.CommandType == CommandType.ViewChanges)
                            smartDiff = true;
                        else
                            smartDiff = false;

                        XmlDiffView diffView = null;
                        if (smartComparison)
                        {
                            // SmartComparison and SimpleComparison are the two attribute
                            // comparers, and the smartComparison flag from MetaData chooses
                            // between them.
                            diffView = new XmlDiffView(smartDiff, new XmlDiffView.SmartAttributeComparison(SmartComparison));
                   }
                        else
                        {
                            diffView = new XmlDiffView(smartDiff, new XmlDiffView.SmartAttributeComparison(SimpleComparison));
                        }

                        // Decompress the old configuration file to a new file.
                        if (!_sigNETController.DecompressConfigurationFile(destinationDir + "config_old" + threadId.ToString() + ".cfg",
                        destinationDir + "config_old" + threadId.ToString() + ".xml", panelType))
                        {
                            // Decompression turns config_old<id>.cfg into config_old<id>.xml, the
                            // XML that XmlDiffView loads as the original. If it fails, the branch
                            // returns without a reply, and the finally block deletes the input
                            // files.
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                "TCPClientServer.CommandReceived - ViewChanges failed to decompress old config file for panel Installation Id: " +panel.InstallationID , e.Command.UserId.ToString());
                            return;
                        }

                        // The first reader is the original XML and the second is the diffgram;
                        // Load takes them in that order.
                        inputOne = new XmlTextReader(destinationDir + "config_old" + threadId.ToString() + ".xml");
                        inputTwo = new XmlTextReader(destinationDir + "vxd" + threadId.ToString() + ".out");

                        memStream = new MemoryStream();

                        tw = new XmlTextWriter(new StreamWriter(memStream));

                        // The page is written to diff<id>.html, because its length is needed later
                        // to size the buffer it is read back into.
                        htmlWriter = new StreamWriter(new FileStream(destinationDir + "diff" + threadId.ToString() + ".html", FileMode.Create, FileAccess.Write));

                        // Page header: styles, a title, a legend for the added, removed, changed,
                        // moved and ignored colours, then column headings for the previous and
                        // current files.
                        htmlWriter.WriteLine("<html><head>");
                        htmlWriter.WriteLine("<style TYPE='text/css' MEDIA='screen'>");
                        htmlWriter.Write(
                            "<!-- td { font-family: Courier New; font-size:14; } th { font-family: Arial; } p { font-family: Arial; } -->");

                        htmlWriter.WriteLine("</style></head>");

                        htmlWriter.WriteLine(
                            "<body><h3 style='font-family:Arial'>SPC Pro Panel Configuration compare</h3><table border='0'><tr><td><table border='0'>");
                        htmlWriter.WriteLine(
                            "<tr><td colspan='2' align='center'><b>Legend:</b> <font style='background-color: yellow' color='black'>added</font>&nbsp;&nbsp;<font style='background-color: red' color='black'>removed</font>&nbsp;&nbsp;<font style='background-color: lightgreen' color='black'>changed</font>&nbsp;&nbsp;<font style='background-color: red' color='blue'>moved from</font>&nbsp;&nbsp;<font style='background-color: yellow' color='blue'>moved to</font>&nbsp;&nbsp;<font style='background-color: white' color='#AAAAAA'>ignored</font></td></tr>");
                        htmlWriter.WriteLine("<tr><th>Previous Configuration File</th><th>Current Configuration File</th></tr><tr><td colspan=2><hr size=1></td></tr>");

                        // When the predecessor's record has a CurrentConfigurationUid of 0, the
                        // left date comes from GetConfigTimestamp; otherwise the record's DiffTime
                        // is used. The right column shows currentDiff.DiffTime.
                        if (previousDiff.CurrentConfigurationUid == 0)
                        {
                            currentConfigDate = compareConfigModifiedDate;
                        }
                        else
                            currentConfigDate = previousDiff.DiffTime;

                        htmlWriter.WriteLine("<tr><th>" + FormatDateTimeValue(currentConfigDate) +
                            "</th><th>" + FormatDateTimeValue(currentDiff.DiffTime) + "</th></tr><tr><td colspan=2><hr size=1></td></tr>");
                        htmlWriter.WriteLine("<tr><td colspan='2' align='middle'>Files compare.</td></tr>");

                        string smartString;
                        // When Load returns false, no HTML body is produced and the reply text is
                        // "2".
                        if (diffView.Load( inputOne, inputTwo ))
                        {
                        // When Load succeeds, the reply text is "True" if LoadSmartComparison
                        // returns true, otherwise "1".
                        if (LoadSmartComparison())
                        {
                            smartString = "True";
                        }
                        else
                            smartString = "1";

                            diffView.GetHtml( htmlWriter );
                            htmlWriter.WriteLine("</table></table></body></html>");

                            // Closing the writer flushes the page to disk before FileInfo reads
                            // its length; read before closing, the length could fall short of the
                            // content.
                            htmlWriter.Close();

                            // The page is read whole, gzip-compressed into diff<id>.zip, and that
                            // file is read back into diffGramFromConfig. The reply therefore
                            // carries gzip data despite the .zip name, and both files are deleted
                            // afterwards.
                            fileInfo = new FileInfo(destinationDir + "diff" + threadId.ToString() + ".html");
                            fs = new FileStream(destinationDir + "diff" + threadId.ToString() + ".html", FileMode.Open, FileAccess.Read);
                            diffGramFromConfig = new byte[fileInfo.Length];
                            fs.Read(diffGramFromConfig, 0, (int)fileInfo.Length);

                            fsW = new FileStream(destinationDir + "diff" + threadId.ToString() + ".zip", FileMode.Create, FileAccess.Write);
                            GZipStream compressedFileStream = new GZipStream(fsW, CompressionMode.Compress);
                            compressedFileStream.Write(diffGramFromConfig, 0, (int)fileInfo.Length);
                            // Closing the GZipStream writes its final block, and fsW is closed
                            // after it so that the block reaches the file.
                            compressedFileStream.Close();
                            fsW.Close();
                            fs.Close();

                            fileInfo.Delete();

                            fileInfo = new FileInfo(destinationDir + "diff" + threadId.ToString() + ".zip");
                            fs = new FileStream(destinationDir + "diff" + threadId.ToString() + ".zip", FileMode.Open, FileAccess.Read);
                            diffGramFromConfig = new byte[fileInfo.Length];
                            fs.Read(diffGramFromConfig, 0, (int)fileInfo.Length);
                            fs.Close();
                            fileInfo.Delete();

                        }
                        else
                    {
                        // When Load fails, diffGramFromConfig still holds the raw diffgram loaded
                        // from the store, and that is what the reply carries along with "2".
                        smartString = "2";
                        }

                        // Both request types are answered with the ViewChanges type.
                        Command command = new Command(CommandType.ViewChanges, e.Command.SenderIP, smartString, e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                        command.SenderName = "server";
                        command.BinaryMetaData = diffGramFromConfig;
                        SendCommandToTarget(command);

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                        "Sucessfully sent config changes Diffgram for panel installation id " + panel.InstallationID + " and installation uid " + configUid, e.Command.UserId.ToString());
                        return;
                    }
                    catch (Exception x)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: " + x.ToString(), e.Command.UserId.ToString());
                        return;
                    }
                    finally
                    {
                        // Calling Close again on a stream already closed above has no effect for
                        // these types, so each stream opened in the try is closed on any exit.
                        if (fs != null)
                            fs.Close();
                        if (inputOne != null)
                            inputOne.Close();
                        if (inputTwo != null)
                            inputTwo.Close();
                        if (memStream != null)
                            memStream.Close();
                        if (tw != null)
                            tw.Close();
                        if (htmlWriter != null)
                            htmlWriter.Close();
                        if (fsW != null)
                            fsW.Close();

                        // The three input files are deleted here once destinationDir has been set;
                        // the .html and .zip files are deleted in the success path above.
                        if (destinationDir != null)
                        {
                            fileInfo = new FileInfo(destinationDir + "config_old" + threadId.ToString() + ".xml");
                            if (fileInfo.Exists)
                                fileInfo.Delete();
                            fileInfo = new FileInfo(destinationDir + "vxd" + threadId.ToString() + ".out");
                            if (fileInfo.Exists)
                                fileInfo.Delete();
                            fileInfo = new FileInfo(destinationDir + "config_old" + threadId.ToString() + ".cfg");
                            if (fileInfo.Exists)
                                fileInfo.Delete();
                        }
                    }
                }

                // Returns a panel's configuration history as text. ConfigHistory takes
                // "start:end:panelUid", with start and end parsed as Int64, and calls
                // GetDiffHistory. ConfigHistoryTop20 takes "panelUid" and calls
                // GetTop20DiffHistory. Any exception while parsing or reading leaves records null.
                // Both request types are answered with the ConfigHistory type: "false" on failure,
                // or the text as bytes with empty MetaData.
                if (e.Command.CommandType == CommandType.ConfigHistory ||
                    e.Command.CommandType == CommandType.ConfigHistoryTop20)
                {
                    string records = null;
                    try
                    {
                        long startPeriod = 0;
                        long endPeriod = 0;
                        int panelUid = 0;
                        Entity.Panel panel = null;
                        try
                        {
                            string[] splitData = e.Command.MetaData.Split( ':' );
                            if (e.Command.CommandType == CommandType.ConfigHistory)
                            {
                                startPeriod = Int64.Parse( splitData[0] );
                                endPeriod = Int64.Parse( splitData[1] );
                                panelUid = Int32.Parse( splitData[2] );
                                // For example, "100:200:42" asks GetDiffHistory for panel 42
                                // between start 100 and end 200.
                                records = EntityManager.Instance.GetDiffHistory(startPeriod, endPeriod, panelUid);
                            }
                            else
                            {
                                panelUid = Int32.Parse(splitData[0]);
                                records = EntityManager.Instance.GetTop20DiffHistory(panelUid);
                            }
                            panel = (Panel)EntityManager.Instance.GetEntity( panelUid );
                        }
                        catch (Exception x)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: ConfigHistory " + x.ToString(), e.Command.UserId.ToString());
                            records = null;
                        }

                        if (records == null)
                        {
                            // The failure reply uses the ConfigHistory type for both request
                            // types, built with the shorter constructor.
                            Command command = new Command(CommandType.ConfigHistory, e.Command.SenderIP, "false", e.Command.SenderPort);
                            command.SenderName = "server";
                            SendCommandToTarget(command);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to send config history for panel installation ID " + panel.InstallationID, e.Command.UserId.ToString());
                        }
                        else
                        {
                            Command newCommand = new Command(CommandType.ConfigHistory, e.Command.SenderIP, "", e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            // Encoding.Unicode is UTF-16 little-endian, two bytes per character
                            // for most text, so "ab" becomes 4 bytes; the client has to decode
                            // with the same encoding.
                            Encoding u = Encoding.Unicode;
                            newCommand.BinaryMetaData = u.GetBytes(records);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully sent config history for Panel installation ID " + panel.InstallationID, e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: ConfigHistory " + ex.ToString(), e.Command.UserId.ToString());
                    }

                    return;
                }

                // Like ViewChanges, but the configuration is chosen by time. MetaData is
                // "compareTime:panelUid:smartDiff:smartComparison". GetDiffGram(panelUid,
                // compareTime) finds the record, and its predecessor becomes the original. The
                // same decompress, diff, HTML and gzip steps follow, and the result is sent as a
                // ViewChanges command whose MetaData is "true". A missing record, missing
                // predecessor bytes or a failed decompression returns without a reply.
                if (e.Command.CommandType == CommandType.HistoricChange)
                {
                    FileStream fs = null;
                    XmlTextReader inputOne = null;
                    XmlTextReader inputTwo = null;

                    MemoryStream memStream = null;
                    XmlTextWriter tw = null;
                    TextWriter htmlWriter = null;
                    FileStream fsW = null;
                    FileInfo fileInfo = null;
                    String destinationDir = null;
                    try
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 1,
                        "TCPClientServer.CommandReceived - HistoricChange: ", e.Command.UserId.ToString());

                        byte[] diffGramFromConfig = null;
                        bool smartDiff = false;
                        bool smartComparison = false;
                        long compareTime = 0;
                        int panelUid = 0;
                        Entity.Panel panel = null;
                        ConfigHolder compare = null;
                        ConfigHolder firstCompare = null;

                        threadId = Thread.CurrentThread.ManagedThreadId;

                        destinationDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\";
                

                        string[] metaData = e.Command.MetaData.Split(':');
                        // Only a four-field payload such as "1000:42:false:true" is read;
                        // otherwise the values keep their defaults.
                        if (metaData != null && metaData.Length == 4)
                        {
                            compareTime = Int64.Parse(metaData[0]);
                            panelUid = Int32.Parse(metaData[1]);
                            smartDiff = Boolean.Parse(metaData[2]);
                            smartComparison = Boolean.Parse(metaData[3]);
                        }
                        panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                        externCGlobalFun.typePanel panelType;

                        if (panel.PanelType == (int)SigNETPanelType.PANEL_4000)
                            panelType = externCGlobalFun.typePanel.typePanel_4000;
                        else
                            panelType = externCGlobalFun.typePanel.typePanel_Safe;


                        // Unlike ViewChanges, the diffgram record is located by panel and time
                        // rather than by configuration uid; a null result ends the branch.
                        compare = EntityManager.Instance.GetDiffGram(panelUid, compareTime);
                        if (compare == null)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: DiffGram is null for panel installation Id " + panel.InstallationID, e.Command.UserId.ToString());
                            return;
                        }
                        firstCompare = EntityManager.Instance.GetDiffGram(compare.PreviousConfigurationUid);
                        byte[] oldConfig = EntityManager.Instance.GetInstallation(compare.PreviousConfigurationUid);
                        if (oldConfig == null || oldConfig.Length == 0)
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: OldConfig file is null for panel installation Id " + panel.InstallationID, e.Command.UserId.ToString());
                            return;
                        }

                        // currentConfigModifiedDate
                        EntityManager.Instance.GetConfigTimestamp(compare.CurrentConfigurationUid);
                        DateTime compareConfigModifiedDate = EntityManager.Instance.GetConfigTimestamp(compare.PreviousConfigurationUid);
                        // Write the old configuration file to a secondary location with a unqiue identifier.
                        fs = new FileStream(destinationDir + "config_old" + threadId.ToString() + ".cfg", FileMode.Create, FileAccess.Write);
                        fs.Write(oldConfig, 0, oldConfig.Length);
                        fs.Close();

                        fs = new FileStream(destinationDir + "vxd" + threadId.ToString() + ".out", FileMode.Create, FileAccess.Write);
                        fs.Write(compare.DiffGram, 0, compare.DiffGram.Length);
                        fs.Close();

                        XmlDiffView diffView = null;
                        // The XmlDiffView flag is the inverse of the requested smartDiff: "true"
                        // in MetaData gives false here, and "false" gives true. In ViewChanges,
                        // the same flag is true for the ViewChanges type.
                        if (smartDiff)
                        {
                            if (smartComparison)
                                diffView = new XmlDiffView(false, new XmlDiffView.SmartAttributeComparison(SmartComparison));
                            else
                                diffView = new XmlDiffView(false, new XmlDiffView.SmartAttributeComparison(SimpleComparison));
                        }
                        else
                        {
                            if (smartComparison)
                                diffView = new XmlDiffView(true, new XmlDiffView.SmartAttributeComparison(SmartComparison));
                            else
                                diffView = new XmlDiffView(true, new XmlDiffView.SmartAttributeComparison(SimpleComparison));
                        }

                        // Decompress the old configuration file to a new file.
                        if (!_sigNETController.DecompressConfigurationFile(destinationDir + "config_old" + threadId.ToString() + ".cfg",
                        destinationDir + "config_old" + threadId.ToString() + ".xml", panelType))
                        {
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                "TCPClientServer.CommandReceived - ViewChanges failed to decompress old config file: for panel installation Id " + panel.InstallationID, e.Command.UserId.ToString());
                            return;
                        }

                        inputOne = new XmlTextReader(destinationDir + "config_old" + threadId.ToString() + ".xml");
                        inputTwo = new XmlTextReader(destinationDir + "vxd" + threadId.ToString() + ".out");

                        memStream = new MemoryStream();
                        tw = new XmlTextWriter(new StreamWriter(memStream));
                        htmlWriter = new StreamWriter(new FileStream(destinationDir + "diff" + threadId.ToString() + ".html", FileMode.Create, FileAccess.Write));

                        htmlWriter.WriteLine("<html><head>");
                        htmlWriter.WriteLine("<style TYPE='text/css' MEDIA='screen'>");
                        htmlWriter.Write(
                            "<!-- td { font-family: Courier New; font-size:14; } th { font-family: Arial; } p { font-family: Arial; } -->");

                        htmlWriter.WriteLine("</style></head>");

                        htmlWriter.WriteLine(
                            "<body><h3 style='font-family:Arial'>SPC Pro Panel Configuration compare</h3><table border='0'><tr><td><table border='0'>");
                        htmlWriter.WriteLine(
                            "<tr><td colspan='2' align='center'><b>Legend:</b> <font style='background-color: yellow' color='black'>added</font>&nbsp;&nbsp;<font style='background-color: red' color='black'>removed</font>&nbsp;&nbsp;<font style='background-color: lightgreen' color='black'>changed</font>&nbsp;&nbsp;<font style='background-color: red' color='blue'>moved from</font>&nbsp;&nbsp;<font style='background-color: yellow' color='blue'>moved to</font>&nbsp;&nbsp;<font style='background-color: white' color='#AAAAAA'>ignored</font></td></tr>");
                        htmlWriter.WriteLine("<tr><th>Previous Configuration File</th><th>Current Configuration File</th></tr><tr><td colspan=2><hr size=1></td></tr>");

                        DateTime currentConfigDate;
                        // Same date rule as in ViewChanges, applied to the predecessor record
                        // firstCompare.
                        if (firstCompare.CurrentConfigurationUid == 0)
                        {
                            currentConfigDate = compareConfigModifiedDate;
                        }
                        else
                            currentConfigDate = firstCompare.DiffTime;

                        htmlWriter.WriteLine("<tr><th>" + FormatDateTimeValue(currentConfigDate) +
    "</th><th>" + FormatDateTimeValue(compare.DiffTime) + "</th></tr><tr><td colspan=2><hr size=1></td></tr>");
                        htmlWriter.WriteLine("<tr><td colspan='2' align='middle'>Files compare.</td></tr>");

                        // Here the results of LoadSmartComparison and Load are not checked, and
                        // the reply text is "true" whatever they returned.
                        LoadSmartComparison();
                        diffView.Load( inputOne, inputTwo );
                        diffView.GetHtml( htmlWriter );
                        htmlWriter.WriteLine("</table></table></body></html>");

                        htmlWriter.Close();

                        fileInfo = new FileInfo(destinationDir + "diff" + threadId.ToString() + ".html");
                        fs = new FileStream(destinationDir + "diff" + threadId.ToString() + ".html", FileMode.Open, FileAccess.Read);
                        diffGramFromConfig = new byte[fileInfo.Length];
                        fs.Read(diffGramFromConfig, 0, (int)fileInfo.Length);

                        fsW = new FileStream(destinationDir + "diff" + threadId.ToString() + ".zip", FileMode.Create, FileAccess.Write);
                        GZipStream compressedFileStream = new GZipStream(fsW, CompressionMode.Compress);
                        compressedFileStream.Write(diffGramFromConfig, 0, (int)fileInfo.Length);
                        compressedFileStream.Close();
                        fsW.Close();
                        fs.Close();

                        fileInfo.Delete();

                        fileInfo = new FileInfo(destinationDir + "diff" + threadId.ToString() + ".zip");
                        fs = new FileStream(destinationDir + "diff" + threadId.ToString() + ".zip", FileMode.Open, FileAccess.Read);
                        diffGramFromConfig = new byte[fileInfo.Length];
                        fs.Read(diffGramFromConfig, 0, (int)fileInfo.Length);
                        fs.Close();
                        fileInfo.Delete();

                        Command command = new Command(CommandType.ViewChanges, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                   e.Command.SenderPort, 0);
                        command.SenderName = "server";
                        command.BinaryMetaData = diffGramFromConfig;
                        SendCommandToTarget(command);

                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                         "Send diff gram based on timestamp for panel installation Id " + panel.InstallationID , e.Command.UserId.ToString());
                        return;
                    }
                    catch (Exception x)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived - ViewChanges: " + x.ToString(), e.Command.UserId.ToString());
                        return;
                    }
                    finally
                    {
                        if (fs != null)
                            fs.Close();
                        if (inputOne != null)
                            inputOne.Close();
                        if (inputTwo != null)
                            inputTwo.Close();
                        if (memStream != null)
                            memStream.Close();
                        if (tw != null)
                            tw.Close();
                        if (htmlWriter != null)
                            htmlWriter.Close();
                        if (fsW != null)
                            fsW.Close();

                        if (destinationDir != null)
                        {
                            fileInfo = new FileInfo(destinationDir + "config_old" + threadId.ToString() + ".xml");
                            if(fileInfo.Exists)
                                fileInfo.Delete();
                            fileInfo = new FileInfo(destinationDir + "vxd" + threadId.ToString() + ".out");
                            if (fileInfo.Exists)
                                fileInfo.Delete();
                            fileInfo = new FileInfo(destinationDir + "config_old" + threadId.ToString() + ".cfg");
                            if (fileInfo.Exists)
                                fileInfo.Delete();
                        }
                    }
                }

                // Reads the configuration held by a panel into the server; MetaData is the panel
                // uid. CheckMedium picks Ethernet or a modem route, and over Ethernet the serial
                // number and device id are checked before "download" is sent. The received file is
                // saved as a RuntimeConfig installation stamped with the panel's time and recorded
                // in history, and the panel is marked in sync. The reply is "true:<config id>" or
                // "false:<error code>", success is broadcast as Entities and Panel messages, and
                // temp files are removed before returning.
                if (e.Command.CommandType == CommandType.DownloadConfiguration)
                {
                    int id = 0;
                    byte[] installation = null;
                    // Starts true. Each step that fails clears it, and later steps run only while
                    // it is still true.
                    bool okayFlag = true;
                    EthernetClient ec = null;
                    Panel panel = null;
                    ModemConnection mc = null;
                    string response = null;
                    string file = null;
                    // Stays at DateTime.MaxValue until the panel's time is read after a successful
                    // transfer.
                    DateTime panelUploadTime = DateTime.MaxValue;
                    // Set once "download" has been sent over Ethernet, so a failure after that
                    // point still sends the panel a ConfigFailed notice.
                    bool uploadValid = false;
                    string destinationDir = null;
                    // Codes set in this branch: 7 when the Ethernet connect fails, the
                    // CheckSerialNumber result when it is not SerialNumbersMatch, 3 when the
                    // device id check fails, and 6 when the download result is not ID 0. Otherwise
                    // it stays 0.
                    int errorCode = 0;

                    try
                    {
                        try
                        {
                            threadId = Thread.CurrentThread.ManagedThreadId;
                            destinationDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\";

                            id = Int32.Parse(e.Command.MetaData);

                            panel = (Panel)EntityManager.Instance.GetEntity(id);

                            // first establish what routes are available.
                            MediumType medium = CheckMedium(panel);
                            // There are three routes: Ethernet, or a modem on phone 1 or phone 2.
                            // Any other result from CheckMedium throws, the inner catch clears
                            // okayFlag, and the reply is "false:0".
                            if (medium == MediumType.Ethernet)
                            {
                                Encryption encrypt = new Encryption();
                                // The password stored on the panel is decrypted before it is given
                                // to EthernetClient, together with the panel's IP address, port
                                // and _readWait.
                                ec = new EthernetClient(panel.IPAddress, panel.Port,
                                                        encrypt.decryptStr(panel.Password), _readWait);
                                if (!ec.ConnectIP())
                                {
                                    okayFlag = false;
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                        "TCPClientServer.DownloadConfiguration - failed to connect to panel installation id : " + panel.InstallationID);
                                    errorCode = 7;
                                }
                                // Sets the same path on the client and in file. With
                                // InstallationID 1001, the name is "download1001" followed by the
                                // current tick count and ".cfg"; the tick count keeps repeat
                                // downloads of one panel from sharing a file. It is set even when
                                // the connect failed, so the cleanup at the end has a path to
                                // delete.
                                file = ec.pathAndFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\download" + panel.InstallationID + DateTime.Now.Ticks + ".cfg";
                                if (okayFlag)
                                {
                                    // Any result other than SerialNumbersMatch stops the download
                                    // and is sent back unchanged as the error code.
                                    errorCode = CheckSerialNumber(ec, panel);
                                    if (errorCode == (int)PanelVerificationResult.SerialNumbersMatch)
                                    {
                                        okayFlag = true;
                                    }
                                    else
                                    {
                                        okayFlag = false;
                                    }
                                }
                                if (okayFlag)
                                {
                                     if (CheckDeviceID(ec, panel))
                                    {
                                        okayFlag = true;
                                    }
                                    else
                                    {
                                        okayFlag = false;
                                        errorCode = 3;
                                    }
                                }

                                if (okayFlag)
                                {
                                    response = ec.SocketSendReceive( "download" );
                                    // The transfer counts as done only when the panel's response
                                    // contains RESULT ID="0"; any other response sets error 6.
                                    if (!response.Contains("RESULT ID=\"0\""))
                                    {
                                        okayFlag = false;
                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE,
                                            1,
                                            "TCPClientServer.DownloadConfiguration - failed to upload configuration from panel installation ID: " + panel.InstallationID);
                                        errorCode = 6;
                                    }
                                    uploadValid = true;
                                }

                                if (okayFlag)
                                {
                                    // The panel's answer to "info_time" is kept in response and
                                    // turned into panelUploadTime once the file has been read.
                                    response = ec.SocketSendReceive("info_time");
                                }
                            }
                            else if (medium == MediumType.ModemPhone1 || medium == MediumType.ModemPhone2)
                            {
                                // The modem route builds a ModemConnection from config.xml beside
                                // the assembly and the decrypted panel password, then dials the
                                // panel.
                                mc = null;
                                bool connectionToSwitch = false;
                                try
                                {
                                    Encryption encrypt = new Encryption();
                                    string configPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                                    mc = new ModemConnection(Path.Combine(configPath, ".\\config.xml"), encrypt.decryptStr(panel.Password),false,false);
                                    //if modem listening, then take it out before continuing or if its in use return error
                                    if (mc.responseStatus == (int)ModemConnection.modemComm.IN_USE)
                                    {
                                        // A modem that is in use but only listening, with outgoing
                                        // calls enabled and a response already received, is taken
                                        // out of listening for this call. Any other in-use state
                                        // fails the request.
                                        if ((mc.modemOutEn) && (mc.modemStat == ModemTag.modemStatus.listening) && (mc.responseStatus != (int)ModemConnection.modemComm.NO_RESPONSE_YET))
                                        {
                                            mc.stopListening();
                                            // Remembered so that the listening state can be
                                            // restored after the call.
                                            connectionToSwitch = true;
                                            mc.Password = encrypt.decryptStr(panel.Password);
                                            okayFlag = true;
                                        }
                                        else
                                        {
                                            okayFlag = false;
                                            mc.responseStatus = (int)ModemConnection.modemComm.IN_USE;
                                        }
                                    }

                                    try
                                    {
                                        if (mc.modemStat == ModemTag.modemStatus.disconnected)
                                        {
                                            // On this route the file name is "download" plus
                                            // threadId and ".cfg", with no folder, unlike the full
                                            // path used over Ethernet. FileCleanUp at the end is
                                            // given the Configurations folder and the thread id.
                                            file = mc.PathAndFileM = "download" + threadId.ToString() + ".cfg";
                                            // Dialing order: phone 1, then phone 2 if phone 1
                                            // fails and phone 2 is set. With phone 1 empty, phone
                                            // 2 is dialed alone; with both empty, the request
                                            // fails.
                                            if (panel.PhoneNumber1.Length != 0)
                                            {
                                                if (!mc.connectModemSP(panel.PhoneNumber1))
                                                {
                                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                        "TCPClientServer.DownloadConfiguration Modem - unable to dial phone number 1 for panel installation ID " + panel.InstallationID);
                                                    if ((panel.PhoneNumber2.Length != 0) && (!mc.connectModemSP(panel.PhoneNumber2)))
                                                    {
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                            "TCPClientServer.DownloadConfiguration Modem - unable to dial phone number 2 for panel installation ID " + panel.InstallationID);
                                                        okayFlag = false;
                                                    }
                                                }
                                            }
                                            else if (panel.PhoneNumber2.Length != 0)
                                            {
                                                if (!mc.connectModemSP(panel.PhoneNumber2))
                                                {
                                                    okayFlag = false;
                                                }
                                            }
                                            else
                                            {
                                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                    "TCPClientServer.DownloadConfiguration Modem- unable to find phone number fpr panel installation id: " + panel.InstallationID, e.Command.UserId.ToString());
                                                okayFlag = false;
                                            }

                                            // The command sequence runs only once the modem
                                            // reports an outgoing connection:
                                            // engineer_mode_enable, then download, then
                                            // engineer_mode_disable, each checked for an OK
                                            // status.
                                            if (mc.modemStat == ModemTag.modemStatus.outConnected)
                                            {
                                                mc.sendDataSP( "engineer_mode_enable", false);

                                                if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                {
                                                    okayFlag = false;
                                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                        "TCPClientServer.DownloadConfiguration (Modem) - failed set engineer mode for panel installation ID : " + panel.InstallationID, e.Command.UserId.ToString());
                                                }

                                                if (okayFlag)
                                                {
                                                    mc.sendDataSP("download", false);

                                                    if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                    {
                                                        okayFlag = false;
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                            "TCPClientServer.DownloadConfiguration (Modem) - failed to download for panel installation ID : " + panel.InstallationID, e.Command.UserId.ToString());
                                                    }
                                                }
                                                if (okayFlag)
                                                {
                                                    mc.sendDataSP("engineer_mode_disable", false);
                                                    if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                    {
                                                        okayFlag = false;
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                        "TCPClientServer.DownloadConfiguration (Modem) - failed unset engineer mode for panel installation ID : " + panel.InstallationID);
                                                    }
                                                }
                                                // Waits at most 15 rounds of 500 ms, 7.5 seconds in
                                                // all, while the status is still NO_RESPONSE_YET;
                                                // loop++ < 15 allows loop values 0 to 14. A final OK
                                                // status sets okayFlag true.
                                                int loop = 0;
                                                while ((mc.responseStatus == (int)ModemConnection.modemComm.NO_RESPONSE_YET) && (loop++ < 15))
                                                {
                                                    Thread.Sleep(500);
                                                }
                                                if (mc.responseStatus == (int)ModemConnection.modemComm.OK)
                                                {
                                                    okayFlag = true;
                                                }
                                            }
                                            else
                                            {
                                                okayFlag = false;
                                            }
                                        }
                                        else
                                        {
                                            okayFlag = false;
                                        }
                                    }
                                    catch (ModemConnException ex) 
                                    {
                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                "TCPClientServer.DownloadConfiguration modem connection exception for panel installation ID " + panel.InstallationID + " : " + ex.ToString(), e.Command.UserId.ToString());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                            "TCPClientServer.DownloadConfiguration modem connection exception for panel installation ID: " + panel.InstallationID  + " : " + ex.ToString());
                                }

                                // After a modem attempt the line is disconnected, the port freed,
                                // and the thread paused for 5 seconds. If listening was stopped
                                // above and the modem is neither listening nor on an inbound call,
                                // listening is restarted.
                                if (mc != null)
                                {
                                    mc.DisconnectSP();
                                    mc.freePort();


                                    Thread.Sleep(5000);

                                    if (connectionToSwitch)
                                    {
                                        if ((mc.modemStat != ModemTag.modemStatus.listening) && (mc.modemStat != ModemTag.modemStatus.inConnected))
                                        {
                                            mc.listening();
                                        }
                                        connectionToSwitch = false;
                                    }
                                    mc = null;
                                }
                            }
                            else
                            {
                                // With no Ethernet or modem route, the inner catch clears
                                // okayFlag; errorCode is still 0, so the reply is "false:0".
                                throw new Exception("No IP or modem route specified for panel");
                            }

                            // IF it was successful, then get the file and add it to the database.
                            if (okayFlag)
                            {
                                panelUploadTime = DateTime.MaxValue;
                                // Converts the "info_time" response into the time stamped on the
                                // saved installation.
                                panelUploadTime = ConvertPanelTimetoDateTime(response);

                                //have to read the file from ethernet client or modem
                                FileInfo f1 = new FileInfo(file);
                                // The whole file is read into memory, with its length from
                                // FileInfo sizing the buffer.
                                installation = new byte[f1.Length];
                                FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read);
                                f.Read(installation, 0, installation.Length);
                                f.Close();

                                // Saved as ConfigType.RuntimeConfig together with the panel's
                                // time.
                                if (!EntityManager.Instance.SaveNewInstallation(id, installation, (int)ConfigType.RuntimeConfig, panelUploadTime))
                                {
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                            "TCPClientServer.DownloadConfiguration - failed to save new config to d/b: for panel installation ID: " + panel.InstallationID, e.Command.UserId.ToString());
                                    if (ec != null)
                                    {
                                        // Over Ethernet the panel is told the outcome through
                                        // SocketSendReceive_PSComplete; downloads pass 2 as the
                                        // first argument and uploads pass 1.
                                        ec.SocketSendReceive_PSComplete(2, (int)TypeProgramStatus.ConfigFailed, "0");
                                    }
                                    okayFlag = false;
                                }
                                else
                                {
                                    // The panel time is converted by
                                    // ConvertDateTimeToSecsSince2000 and sent as text with the
                                    // ConfigOk status.
                                    ulong currentPanelTime = ConvertDateTimeToSecsSince2000(panelUploadTime);
                                    if (ec != null)
                                    {
                                        ec.SocketSendReceive_PSComplete(2, (int)TypeProgramStatus.ConfigOk, currentPanelTime.ToString());
                                    }
                                }
                            }
                            else
                            {
                                if (uploadValid)
                                {
                                    // Reached only after "download" was sent, the one place
                                    // uploadValid becomes true, so ec has been created by then.
                                    ec.SocketSendReceive_PSComplete(2, (int)TypeProgramStatus.ConfigFailed, "0");
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                "TCPClientServer.DownloadConfiguration - error : " + x.ToString(), e.Command.UserId.ToString());
                        }

                        if (okayFlag)
                        {
                            // History gets the panel's time as its extra argument, tying the entry
                            // to when the panel was read.
                            okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, installation, true, panelUploadTime);
                            // The panel is flagged as matching the stored configuration.
                            panel.InSyncWithPanel = true;
                            if ((!okayFlag) && (!EntityManager.Instance.UpdateEntity(panel)))
                            {
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.DownloadConfiguration: unable mark panel as no now in sync for panel installation ID: " + panel.InstallationID, e.Command.UserId.ToString());

                            }
                            // The reply carries CurrentConfigurationID from the panel object, for
                            // example "true:81".
                            Command newCommand = new Command(CommandType.DownloadConfiguration, e.Command.SenderIP, "true:" + panel.CurrentConfigurationID.ToString(), e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                            //Get new values for panels and broadcast them to users
                            XmlParser xp = new XmlParser();
                            string entity = xp.GetXmlFromEntity((Entity.Entity)panel);
                            newCommand = new Command(CommandType.Entities, e.Command.SenderIP, entity, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, false);

                            entity = xp.GetXmlFromEntity(panel);
                            newCommand = new Command(CommandType.Panel, e.Command.SenderIP, entity, e.Command.SenderIP,
                                                     e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully download of configuration to panel, installation ID : " + panel.InstallationID + " Name: " + panel.ID
                                , e.Command.UserId.ToString());

                        }//end ok flag
                        else
                        {
                            // For example "false:3" after a device id mismatch, or "false:0" when
                            // the failing step set no code.
                            Command newCommand = new Command(CommandType.DownloadConfiguration, e.Command.SenderIP, "false:" + errorCode, e.Command.SenderIP,
                                                     e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed download of configuration to panel, installation ID : " + panel.InstallationID + " Name: " + panel.ID
                                , e.Command.UserId.ToString());
                        }//end failed
                        // The downloaded file is removed, then FileCleanUp is called with the
                        // folder and the thread id.
                        DeleteFileIfExists(file);
                        FileCleanUp(destinationDir, threadId);
                        return;
                    }
                    catch (Exception exc)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.DownloadConfiguration - error : " + exc.ToString(), e.Command.UserId.ToString());
                        // An exception escaping the inner work, such as one while building the
                        // reply, is answered with "false:0", and the downloaded file is still
                        // removed.
                        Command failedCommand = new Command(CommandType.DownloadConfiguration, e.Command.SenderIP, "false:0", e.Command.SenderIP,
                                                 e.Command.SenderPort, 0);
                        failedCommand.SenderName = "server";
                        SendCommandToTarget(failedCommand);
                        DeleteFileIfExists(file);
                        return;
                    }
                }//end command

                // Sends the server's current configuration for a panel to the panel; MetaData is
                // the panel uid. The stored installation is first written to a temp file. Over
                // Ethernet, access state, serial number and device id are checked before "upload",
                // and the panel clock may be set. Over a modem, the engineer-mode sequence wraps
                // "upload". After an Ethernet upload the configuration is read straight back, and
                // the reply is "true" or "false:<error code>".
                if (e.Command.CommandType == CommandType.UploadConfiguration)
                {
                    int id = 0;
                    byte[] installation = null;
                    bool okayFlag = true;
                    EthernetClient ec = null;
                    Panel panel = null;
                    ModemConnection mc = null;
                    string response = null;
                    string dirFileAndPath = null;
                    // Codes set here: 7 for a failed connect, 1 when access_state answers "false",
                    // the CheckSerialNumber result, 3 for a device id mismatch, 4 when the upload
                    // result is not ID 0, and 5 when the read-back fails.
                    int errorCode = 0;

                    try
                    {
                        try
                        {
                            threadId = Thread.CurrentThread.ManagedThreadId;
                            id = Int32.Parse(e.Command.MetaData);

                            panel = (Panel)EntityManager.Instance.GetEntity(id);
                            // For example, InstallationID 1001 gives "upload_1001" followed by the
                            // tick count and ".cfg" in the Configurations folder.
                            dirFileAndPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Configurations\upload_" + panel.InstallationID + DateTime.Now.Ticks + ".cfg";
                            installation = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);
                            // Written before any connection attempt, so both routes send from the
                            // same file.
                            FileStream f1 = new FileStream(dirFileAndPath, FileMode.Create, FileAccess.Write);
                            f1.Write(installation, 0, installation.Length);
                            f1.Close();
                            // first establish what routes are available.
                            MediumType medium = CheckMedium(panel);
                            if (medium == MediumType.Ethernet)
                            {
                                Encryption encrypt = new Encryption();
                                ec = new EthernetClient(panel.IPAddress, panel.Port,
                                                        encrypt.decryptStr(panel.Password), _readWait);
                                if (!ec.ConnectIP())
                                {
                                    okayFlag = false;
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                        "TCPClientServer.UploadConfiguration - failed to unset engineer mode for panel installation ID: " + panel.InstallationID, e.Command.UserId.ToString());
                                    //add error 7, unable to connect to panel
                                    errorCode = 7;
                                }
                                // Set after the connect attempt whether or not it succeeded; the
                                // client sends the file named here.
                                ec.pathAndFile = dirFileAndPath;

                                // Check access state
                                if (okayFlag)
                                {
                                    response = ec.SocketSendReceive("access_state");
                                    // Only the exact text "false" blocks the upload with error 1;
                                    // any other response lets it continue.
                                    if (response == "false")
                                    {
                                        okayFlag = false;
                                        errorCode = 1;
                                        response = null;
                                    }
                                    else
                                    {
                                        okayFlag = true;
                                        response = null;
                                    }
                                }

                                if (okayFlag)
                                {
                                    errorCode = CheckSerialNumber(ec, panel);
                                    if (errorCode == (int)PanelVerificationResult.SerialNumbersMatch)
                                    {
                                        okayFlag = true;
                                    }
                                    else
                                    {
                                        okayFlag = false;
                                    }
                                }
                                if (okayFlag)
                                {
                                    if (CheckDeviceID(ec, panel))
                                    {
                                        okayFlag = true;
                                    }
                                    else
                                    {
                                        okayFlag = false;
                                        errorCode = 3;
                                    }
                                }

                                if (okayFlag)
                                {
                                    response = ec.SocketSendReceive("upload");
                                    if(!response.Contains("RESULT ID=\"0\""))
                                    {
                                        okayFlag = false;
                                        errorCode = 4;
                                    }
                                    // If enabled syncronize the panel time
                                    if (_timeSyncState.Equals("1"))
                                    {
                                        if ((panel.TimeSync) && (ec.SocketSendReceive("settime") == "false"))
                                        {
                                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                "TCPClientServer.UpConfiguration - failed to set time for panel installation id : " + panel.InstallationID);
                                        }
                                    }
                                    // On failure the panel is told through
                                    // SocketSendReceive_PSComplete, with 1 as the first argument
                                    // and ConfigFailed.
                                    if (!okayFlag)
                                    {
                                        ec.SocketSendReceive_PSComplete(1, (int)TypeProgramStatus.ConfigFailed, "0");
                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                        "TCPClientServer.UploadConfiguration - failed to upload configuration to panel installation ID: " + panel.InstallationID, e.Command.UserId.ToString());
                                    }
                                }
                            }
                            else if ((medium == MediumType.ModemPhone1) ||
                                     (medium == MediumType.ModemPhone2))
                            {
                                mc = null;
                                bool connectionToSwitch = false;
                                try
                                {
                                    Encryption encrypt = new Encryption();
                                    string configPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                                    mc = new ModemConnection(Path.Combine(configPath, ".\\config.xml"), encrypt.decryptStr(panel.Password), false, false);
                                    //if modem listening, then take it out before continuing or if its in use return error

                                    if (mc.responseStatus == (int)ModemConnection.modemComm.IN_USE)
                                    {
                                        if ((mc.modemOutEn) && (mc.modemStat == ModemTag.modemStatus.listening) && (mc.responseStatus != (int)ModemConnection.modemComm.NO_RESPONSE_YET))
                                        {
                                            mc.stopListening();
                                            connectionToSwitch = true;
                                            mc.Password = encrypt.decryptStr(panel.Password);
                                            okayFlag = true;
                                        }
                                        else
                                        {
                                            okayFlag = false;
                                            mc.responseStatus = (int)ModemConnection.modemComm.IN_USE;
                                        }
                                    }
                                    try
                                    {
                                        if (mc.modemStat == ModemTag.modemStatus.disconnected)
                                        {
                                            // Unlike downloads, the modem route here uses the full
                                            // path of the file already written.
                                            mc.PathAndFileM = dirFileAndPath;

                                            if (panel.PhoneNumber1.Length != 0)
                                            {
                                                if (!mc.connectModemSP(panel.PhoneNumber1))
                                                {
                                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                        "TCPClientServer.DownloadConfiguration Modem - unable to dial phone number 1 for panel installation ID " + panel.InstallationID, e.Command.UserId.ToString());
                                                    if ((panel.PhoneNumber2.Length != 0) && (!mc.connectModemSP(panel.PhoneNumber2)))
                                                    {
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                            "TCPClientServer.DownloadConfiguration Modem - unable to dial phone number 2 for panel installation ID" + panel.InstallationID, e.Command.UserId.ToString());
                                                        okayFlag = false;
                                                    }
                                                }
                                            }
                                            else if (panel.PhoneNumber2.Length != 0)
                                            {
                                                if (!mc.connectModemSP(panel.PhoneNumber2))
                                                {
                                                    okayFlag = false;
                                                }
                                            }
                                            else
                                            {
                                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                    "TCPClientServer.DownloadConfiguration Modem- unable to find phone number for panel installation ID" + panel.InstallationID, e.Command.UserId.ToString());
                                                okayFlag = false;
                                            }

                                            if (mc.modemStat == ModemTag.modemStatus.outConnected)
                                            {
                                                mc.sendDataSP("engineer_mode_enable", false);

                                                if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                {
                                                    okayFlag = false;
                                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                        "TCPClientServer.DownloadConfiguration (Modem) - failed to download for panel installation ID" + panel.InstallationID, e.Command.UserId.ToString());
                                                }
                                                if (okayFlag)
                                                {
                                                    mc.sendDataSP("upload", false);

                                                    if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                    {
                                                        okayFlag = false;
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                            "TCPClientServer.DownloadConfiguration (Modem) - failed to download for panel installation ID" + panel.InstallationID, e.Command.UserId.ToString());
                                                    }
                                                }
                                                if (okayFlag)
                                                {
                                                    mc.sendDataSP("engineer_mode_disable", false);
                                                    if (mc.responseStatus != (int)ModemConnection.modemComm.OK)
                                                    {
                                                        okayFlag = false;
                                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                            "TCPClientServer.DownloadConfiguration (Modem) - failed to download for panel installation ID" + panel.InstallationID, e.Command.UserId.ToString());
                                                    }
                                                }
                                                // Same wait as in downloads: up to 15 rounds of 500
                                                // ms while no response has arrived.
                                                int loop = 0;
                                                while ((mc.responseStatus == (int)ModemConnection.modemComm.NO_RESPONSE_YET) && (loop++ < 15))
                                                {
                                                    Thread.Sleep(500);
                                                }
                                                if (mc.responseStatus == (int)ModemConnection.modemComm.OK)
                                                {
                                                    okayFlag = true;
                                                }
                                            }
                                            else
                                            {
                                                okayFlag = false;
                                            }
                                        }
                                        else
                                        {
                                            okayFlag = false;
                                        }
                                    }
                                    catch (ModemConnException ex)
                                    {
                                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                                "TCPClientServer.DownloadConfiguration modem connection exception: " + ex.ToString() + " for panel installation ID " + panel.InstallationID, e.Command.UserId.ToString());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                            "TCPClientServer.DownloadConfiguration modem connection exception: " + ex.ToString() + " for panel installation ID " + panel.InstallationID, e.Command.UserId.ToString());
                                }

                                // Same teardown as in downloads: disconnect, free the port, pause,
                                // and restore listening if it was stopped.
                                if (mc != null)
                                {
                                    mc.DisconnectSP();
                                    mc.freePort();

                                    Thread.Sleep(5000);

                                    if (connectionToSwitch)
                                    {
                                        if ((mc.modemStat != ModemTag.modemStatus.listening) && (mc.modemStat != ModemTag.modemStatus.inConnected))
                                        {
                                            mc.listening();
                                        }
                                        connectionToSwitch = false;
                                    }
                                    mc = null;
                                }
                            }
                            else
                            {
                                // With no route, the inner catch clears okayFlag; errorCode stays
                                // 0, so the reply is "false:0".
                                throw new Exception("No IP or modem route specified for panel");
                            }
                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                "TCPClientServer.UploadConfiguration - error : " + x.ToString(), e.Command.UserId.ToString());
                        }

                        //If the upload was successful, then lets get the configuration back from the panel and store it into the database.
                        // (over the IP connection; the modem route has none to read it back through)
                        if (okayFlag && ec != null)
                        {
                            // Reuses the open EthernetClient to read the configuration back, so
                            // the stored copy is what the panel now holds. A failure there sets
                            // error 5.
                            if (!DownloadConfiguration(id, e.Command.UserId, e.Command, ec))
                            {
                                okayFlag = false;
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.UploadConfiguration - FAILEd to rx configuration back immediately from panel for accurate copy : " + id, e.Command.UserId.ToString());
                                errorCode = 5;
                            }
                            else
                            {
                                okayFlag = true;
                            }
                        }

                        if (okayFlag)
                        {
                            // The panel is flagged as matching the stored configuration after the
                            // upload.
                            panel.InSyncWithPanel = true;
                            if (!EntityManager.Instance.UpdateEntity(panel))
                            {
                                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                                    "TCPClientServer.UploadConfiguration: unable mark panel as no now in sync for panel installation Id " + panel.InstallationID, e.Command.UserId.ToString());

                            }
                            Command command = new Command(CommandType.UploadConfiguration, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                       e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            SendCommandToTarget(command);

                            //Get new values for panels and broadcast them to users
                            XmlParser xp = new XmlParser();
                            EntityManager.Instance.GetEntity(panel.Uid);
                            // Base overload through the cast, as in the other broadcasts.
                            string entity = xp.GetXmlFromEntity((Entity.Entity)panel);
                            command = new Command(CommandType.Entities, e.Command.SenderIP, entity, e.Command.SenderIP,
                                                             e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            entity = xp.GetXmlFromEntity(panel);
                            command = new Command(CommandType.Panel, e.Command.SenderIP, entity, e.Command.SenderIP,
                                                     e.Command.SenderPort, 0);
                            command.SenderName = "server";
                            BroadCastCommand(command, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully upload of configuration to panel, installation id : " + panel.InstallationID
                                , e.Command.UserId.ToString());
                        }//end ok
                        else
                        {
                          Command nextCommand = new Command(CommandType.UploadConfiguration, e.Command.SenderIP, "false:" + errorCode, e.Command.SenderIP,
                                                     e.Command.SenderPort, 0);

                          // Error 1 comes from access_state answering "false". In that case the
                          // current configuration bytes are attached to the reply, and a failure
                          // to load them is logged without stopping the reply.
                          if (errorCode == 1)
                          {
                            try
                            {
                              nextCommand.BinaryMetaData = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);
                            }
                            catch(Exception)
                            {
                              LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                  "Failed attach configuration for Eng.Mode in upload of configuration to panel, installation id : " + panel.InstallationID
                                  + " Name: " + panel.ID, e.Command.UserId.ToString());
                            }
                          }
                            nextCommand.SenderName = "server";
                            SendCommandToTarget(nextCommand);
                          
                          LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed upload of configuration to panel, installation id : " + panel.InstallationID
                                + " Name: " + panel.ID, e.Command.UserId.ToString());
                        }//end fail
                        // Removes the upload temp file on both the success and failure paths.
                        DeleteFileIfExists(dirFileAndPath);
                        return;
                    }
                    catch (Exception exc)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.UploadConfiguration - error : " + exc.ToString(), e.Command.UserId.ToString());
                        // The outer catch replies "false" with no error code, unlike the
                        // "false:<code>" of the normal failure path.
                        Command failedCommand = new Command(CommandType.UploadConfiguration, e.Command.SenderIP, "false", e.Command.SenderIP,
                                                 e.Command.SenderPort, 0);
                        failedCommand.SenderName = "server";
                        SendCommandToTarget(failedCommand);
                        DeleteFileIfExists(dirFileAndPath);
                        return;
                    }
                }//end command

                // Changes the system-wide time sync setting. MetaData is parsed as an integer and
                // passed to UpdateSystemWideTimeSync, whose bool result decides the reply. Both
                // replies carry _timeSyncState as it stands after the attempt, as "true:<state>"
                // or "false:<state>". On success, every client also gets AdjustedTimeSync with the
                // state, the same type sent at the end of an Entities load. A non-numeric payload
                // counts as a failure.
                if (e.Command.CommandType == CommandType.AdjustTimeSync)
                {

                    try
                    {
                        bool okayFlag = false;
                        try
                        {
                            okayFlag = UpdateSystemWideTimeSync(Int32.Parse(e.Command.MetaData));
                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity unable to read entity uid in payload " +
                            x.ToString(), e.Command.UserId.ToString());
                        }
                        if (!okayFlag)
                        {
                            // The failure reply uses the shorter constructor, with the current
                            // state appended after "false:".
                            Command newCommand = new Command(CommandType.AdjustTimeSync, e.Command.SenderIP, "false:" + _timeSyncState, e.Command.SenderPort);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to update system wide time sync ", e.Command.UserId.ToString());
                        }
                        else
                        {
                            Command newCommand = new Command(CommandType.AdjustTimeSync, e.Command.SenderIP, "true:" + _timeSyncState, e.Command.SenderIP,
                                                                e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            newCommand = new Command(CommandType.AdjustedTimeSync, e.Command.SenderIP, _timeSyncState, e.Command.SenderIP,
                                                           e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully to update system wide time sync ", e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: DeleteEntity " + ex.ToString());
                    }
                    return;
                }

                // Makes the previous configuration of a panel current again; MetaData is the panel
                // uid. After RevertToPreviousConfigUid succeeds, the panel is read back, and its
                // now-current installation is loaded and recorded in history. The reply is
                // "true:<panel uid>:<config id>", for example "true:42:80", or "false:0:0".
                // Success also broadcasts the panel, as a Panel message only, with no Entities
                // message.
                if (e.Command.CommandType == CommandType.RevertConfig)
                {
                    try
                    {
                        bool okayFlag = false;
                        int panelUid = 0;
                        Panel panel = null;

                        try
                        {
                            panelUid = Int32.Parse(e.Command.MetaData);

                            okayFlag = EntityManager.Instance.RevertToPreviousConfigUid(panelUid);
                            // Read after the revert, so CurrentConfigurationID is the reverted one
                            // used for loading and for the reply.
                            panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                            byte[] installation = null;

                            if (okayFlag)
                            {
                                installation = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);
                                okayFlag = StoreConfigChanges(panel.CurrentConfigurationID, panel.Uid, installation, true);
                            }

                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.RevertConfig: unable to read panel entity uid in payload " +
                            x.ToString(), e.Command.UserId.ToString());
                        }
                        if (!okayFlag)
                        {
                            // The failure reply carries no ids, so "false:0:0" has the same field
                            // count as the success form.
                            Command newCommand = new Command(CommandType.RevertConfig, e.Command.SenderIP, "false:0:0", e.Command.SenderPort);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to revert configuration for panel installation ID: " + panel.InstallationID, e.Command.UserId.ToString());
                        }
                        else
                        {
                            Command newCommand = new Command(CommandType.RevertConfig, e.Command.SenderIP, "true:" + panelUid + ":" + panel.CurrentConfigurationID.ToString(), e.Command.SenderIP, e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            // Send back the new panel entity
                            XmlParser xp = new XmlParser();
                            string entity = xp.GetXmlFromEntity(panel);
                            CommandType panelCommandType = CommandType.Panel;
                            newCommand = new Command(panelCommandType, e.Command.SenderIP, entity, e.Command.SenderIP,
                                                         e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            BroadCastCommand(newCommand, false);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfull Update on Configuration. Reverted for panel installation ID : " + panel.InstallationID, e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: RevertConfig " + ex.ToString());
                    }
                    return;
                }

                // Sends every panel's current configuration to the requester. For each panel
                // entity with CurrentConfigurationID above 0 and stored bytes, one Installation
                // command goes out, with the bytes in BinaryMetaData and the panel's connection
                // details in MetaData; the loop then waits _interExportWait. After the loop and a
                // 3 second pause, ConfigExportComplete "true" or "false" ends the export. An
                // exception stops the loop; commands already sent stay sent, and the end marker
                // says "false".
                if (e.Command.CommandType == CommandType.ExportAllConfigs)
                {
                    try
                    {
                        bool okayFlag = false;
                        Panel panel = null;
                        byte[] installation = null;
                        try
                        {
                            foreach (KeyValuePair<int, Entity.Entity> pair in EntityManager.Instance.GetReadOnlyEntityList())
                            {
                                if (pair.Value.Type == Entity.Entity.entityType.PANEL)
                                {
                                    panel = (Panel)pair.Value;
                                    // A panel whose configuration id is 0 or less is skipped
                                    // without a message.
                                    if (panel.CurrentConfigurationID > 0)
                                    {
                                        installation = EntityManager.Instance.GetInstallation(panel.CurrentConfigurationID);
                                        if (installation != null)
                                        {
                                            // Installation plus the meta-data needed to connect to the panel.
                                            StringBuilder metaSB = new StringBuilder();
                                            // MetaData has 13 colon-separated fields in this
                                            // order: installation id, ID, Address1, Address2, long
                                            // panel type, long firmware version, 0, 0, IP address,
                                            // phone 1, phone 2, the Password value as stored on
                                            // the entity, and port. A field whose value contains
                                            // ':' adds fields when the string is split on ':',
                                            // shifting those after it.
                                            metaSB.Append(panel.InstallationID);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.ID);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.Address1);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.Address2);
                                            metaSB.Append(":");
                                            metaSB.Append(EntityManager.Instance.GetLongPanelType(panel.PanelType));
                                            metaSB.Append(":");
                                            metaSB.Append(EntityManager.Instance.GetLongPanelVersion(panel.FirmwareVersion));
                                            // The ":0:" and "0" appends together produce the two
                                            // fixed zero fields.
                                            metaSB.Append(":0:");
                                            metaSB.Append("0");
                                            metaSB.Append(":");
                                            metaSB.Append(panel.IPAddress);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.PhoneNumber1);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.PhoneNumber2);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.Password);
                                            metaSB.Append(":");
                                            metaSB.Append(panel.Port);
                                            Command newCommand = new Command(CommandType.Installation, e.Command.SenderIP, metaSB.ToString(),
                                                                           e.Command.SenderIP,
                                                                           e.Command.SenderPort, 0);
                                            newCommand.BinaryMetaData = installation;
                                            newCommand.SenderName = "server";
                                            SendCommandToTarget(newCommand);

                                            //Pausing quickly between exports to allow client to process
                                            Thread.Sleep(_interExportWait);
                                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                                "Good Send of installation as part of exportall for panel installation id : " + panel.CurrentConfigurationID +
                                                " and panel Installation ID: " + panel.InstallationID, e.Command.UserId.ToString());
                                        }
                                    }
                                }
                            }
                            // Reached only when the whole loop ran without throwing.
                            okayFlag = true;
                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity unable to read entity uid in payload " +
                            x.ToString(), e.Command.UserId.ToString());
                        }
                        //ADDED TO WAIT UNTIL ALL PROCESSING IS COMPLETE
                        Thread.Sleep(3000);

                        if (!okayFlag)
                        {
                            // The failure marker is built with the shorter constructor; the
                            // success marker uses the longer one.
                            Command newCommand = new Command(CommandType.ConfigExportComplete, e.Command.SenderIP, "false", e.Command.SenderPort);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to export all configurations ", e.Command.UserId.ToString());
                        }
                        else
                        {
                            // Send back to client a completed indicator.
                            Command newCommand = new Command(CommandType.ConfigExportComplete, e.Command.SenderIP, "true", e.Command.SenderIP,
                                                            e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);

                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully exported all configurations ", e.Command.UserId.ToString());
                        }

                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: ExportAllConfigs " + ex.ToString());
                    }
                    return;
                }

                // Clears a panel's stored serial number; MetaData is the panel uid.
                // ResetPanelSerialNum decides success, and on success the panel object from
                // GetEntity also gets an empty SerialNumber. The requester gets "true" or "false",
                // and nothing is broadcast.
                if (e.Command.CommandType == CommandType.ResetSerialNumber)
                {
                    
                    // Declared outside the try so that the outer catch can log which panel was
                    // involved; it is 0 if parsing failed.
                    int panelUid = 0;
                    try
                    {
                        bool okayFlag = false;
                        
                        try
                        {
                            panelUid = Int32.Parse(e.Command.MetaData);
                            okayFlag = EntityManager.Instance.ResetPanelSerialNum(panelUid);
                            if (okayFlag)
                            {
                                Panel panel = (Panel)EntityManager.Instance.GetEntity(panelUid);
                                panel.SerialNumber = "";
                            }
                        }
                        catch (Exception x)
                        {
                            okayFlag = false;
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                            "TCPClientServer.CommandReceived: DeleteEntity unable to read entity uid in payload " +
                            x.ToString(), e.Command.UserId.ToString());
                        }
                        if (!okayFlag)
                        {
                            Command newCommand = new Command(CommandType.ResetSerialNumber, e.Command.SenderIP, "false", e.Command.SenderIP,e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 2,
                                "Failed to reset password for panel Uid: " + panelUid, e.Command.UserId.ToString());
                        }
                        else
                        {
                            Command newCommand = new Command(CommandType.ResetSerialNumber, e.Command.SenderIP, "true", e.Command.SenderIP,e.Command.SenderPort, 0);
                            newCommand.SenderName = "server";
                            SendCommandToTarget(newCommand);
                            LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                                "Sucessfully Reset password for panel Uid: " + panelUid, e.Command.UserId.ToString());
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.DATABASE, 1,
                        "TCPClientServer.CommandReceived: Reset Password for panel Uid: " + panelUid + ex.ToString());
                    }
                    return;
                }

            }
            catch (Exception ex)
            {
                // Catches exceptions that no branch handled itself. They are logged under
                // CLIENTSERVER at level 2 with the user id, and the client receives nothing.
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.CLIENTSERVER, 2,
                    "TCPClientServer.CommandReceived: " + ex.ToString(), e.Command.UserId.ToString());
            }
        }

    }
}
