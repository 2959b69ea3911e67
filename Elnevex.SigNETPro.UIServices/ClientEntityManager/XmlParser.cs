/*
 * Converts between server XML and the client-side entity model held by ClientEntityManager. Each
 * parse method rewrites every ampersand, streams the string through an XmlReader and reads the
 * attributes of one element name. It then adds or updates the matching object in the manager, or
 * registers a uid and name pair for firmware versions and panel types. Parsing is stateful: the
 * last entity built or looked up is kept in a shared field, which GetCurrentEntity returns and
 * which the entity parsers reset to null when they fail. The GetXmlFromEntity overloads go the
 * other way, writing one self-closing Entity element per object and passing string values through
 * EscapeAttribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.Utility;

namespace Elnevex.SigNETPro.UIServices.ClientEntityManager
{
  /// <summary>
  /// class used to parse the xml returned from the server into entities
  /// </summary>
  public class XmlParser
  {
    /// <summary>
    /// Last entity built or looked up by a parse method. It is shared by every caller of the
    /// singleton and kept between calls, so GetCurrentEntity reads whatever the most recent parse
    /// left. The failure paths of the entity parsers reset it to null.
    /// </summary>
    private Entity _entity;

    /// <summary>
    /// Marked volatile so that a thread that sees a non-null reference outside the lock also sees a
    /// fully constructed instance.
    /// </summary>
    private static volatile XmlParser _instance;
    /// <summary>
    /// Guards only the creation of the instance; the parse methods take no lock, so concurrent
    /// calls share _entity.
    /// </summary>
    private static object _syncLock = new Object();
    /// <summary>
    /// Double-checked lazy creation: the unlocked test skips the lock once the instance exists.
    /// </summary>
    public static XmlParser Instance
    {
      get
      {
        if (_instance == null)
        {
          lock (_syncLock)
          {
            // Tested again inside the lock because another thread may have created the instance
            // while this one waited, and without this check two threads that both saw null would
            // each create one.
            if (_instance == null)
              _instance = new XmlParser();
          }
        }

        return _instance;
      }
    }

    #region Public Methods

    /// <summary>
    /// creates an entity from parsing the xml string
    /// </summary>
    /// <param name="xml"></param>
    /// <returns>true if parsing was successful</returns>
    public bool GetEntityFromXml(string xml, bool single)
    {
      // Both readers are declared outside the try so the finally block can close whichever were
      // created, including when a return inside the try ends the method early.
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;
      try
      {
        // Holds the Uid attribute until the Type case uses it. Attributes are handled in document
        // order, so Uid must come before Type. The value also persists across Entity elements, so
        // an element without a Uid takes the previous element's uid.
        int uid = 0;

        // Fetched once before reading; it decides below whether each parsed Uid is new and
        // supplies the parent lookups.
        ReadOnlyDictionary<int, Entity> oldList = ClientEntityManager.Instance.GetReadOnlyEntityDict();

        // Every '&' is rewritten, including the ones already written as entities, so an incoming
        // "&amp;" reaches the reader as "&amp;amp;" and its value is read back as the literal
        // "&amp;". Server strings are therefore assumed to carry raw ampersands only.
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        // The StringReader feeds the XmlReader, and both are closed in the finally block.
        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);
        // Read visits every node, but only Entity start elements that have attributes are acted
        // on. A document with no such element returns true and changes nothing.
        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            if (reader.Name.Equals("Entity") && reader.AttributeCount > 0)
            {
              // The first MoveToNextAttribute call moves from the element to its first attribute,
              // so the loop visits each attribute once, in document order.
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  // A failure on any single attribute ends the whole call. Entities already added
                  // or updated for earlier Entity elements stay in the manager.
                  try
                  {
                    // Attribute names are matched case-sensitively, and unknown names are ignored.
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        uid = Int32.Parse(reader.Value);
                        break;
                      case ("Type"):
                        // Type creates a fresh object for this element, so Type must come before
                        // every other entity attribute except Uid. Values met before it are
                        // written to whatever _entity held from the previous element or call.
                        int type = Int32.Parse(reader.Value);
                        switch (type)
                        {
                          case (int)Entity.entityType.GENERIC:
                            _entity = new Generic();
                            break;
                          case (int)Entity.entityType.PANEL:
                            _entity = new Panel();
                            break;
                          case (int)Entity.entityType.CLIENT:
                            _entity = new Client();
                            break;
                          case (int)Entity.entityType.SERVICECOMPANY:
                            _entity = new ServiceCompany();
                            break;
                        }

                        // Uid is assigned here rather than in its own case because the object does
                        // not exist until Type is read. For example, Uid="42" followed by the
                        // panel type code gives a new Panel with Uid 42.
                        _entity.Uid = uid;
                        break;
                      case ("ParentUID"):
                        _entity.ParentID = Int32.Parse(reader.Value);
                        break;
                      case ("ID"):
                        _entity.ID = reader.Value;
                        break;
                      case ("IconX"):
                        // The icon position and size attributes must be integer text; anything
                        // else throws FormatException, which is caught below and fails the call.
                        _entity.IconX = Int32.Parse(reader.Value);
                        break;
                      case ("IconY"):
                        _entity.IconY = Int32.Parse(reader.Value);
                        break;
                      case ("IconHeight"):
                        _entity.IconHeight = Int32.Parse(reader.Value);
                        break;
                      case ("IconWidth"):
                        _entity.IconWidth = Int32.Parse(reader.Value);
                        break;
                      case ("Icon"):
                        _entity.Icon = reader.Value;
                        break;
                      case ("Description"):
                        _entity.Description = reader.Value;
                        break;
                      case ("Deleted"):
                        // Only the exact string "0" means not deleted; "1", "True" and even "00"
                        // all set Deleted to true.
                        _entity.Deleted = ((reader.Value == "0") ? false : true);
                        break;
                      case ("Background"):
                        _entity.Background = reader.Value;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetEntityFromXml, error parsing xml vlaues " + e.ToString());
                    // Cleared so that GetCurrentEntity reports no entity after a failed parse.
                    _entity = null;
                    return false;
                  }
                }
              }

              // True when this Uid is not a key in the manager's dictionary; it chooses between
              // addEntity and updateEntity below.
              bool isNew = !(oldList.ContainsKey(_entity.Uid));

              // required if entity is retrieved from a different parent to the original one
              if ((_entity.ParentID != 0) && (!isNew || single))
              {
                // The re-parenting step runs only for non-root entities, and only when the Uid is
                // already known or the caller passed single. In the single case, the stored object
                // with this Uid is taken out of its previous parent and its children are copied
                // onto the new object, so the subtree moves with it.
                if (single)
                {
                  // When GetEntity yields nothing for this Uid, no children are carried over and
                  // no old parent is touched.
                  Entity oldEnt = ClientEntityManager.Instance.GetEntity(_entity.Uid);
                  if (oldEnt != null)
                  {
                    // Children of the stored object, copied one by one onto the new object below.
                    List<Entity> newChildren = oldEnt.GetChildList();

                    Entity oldParent = ClientEntityManager.Instance.GetEntity(oldEnt.ParentID);
                    if (oldParent != null)
                    {
                      // The null check covers an old ParentID that has no entity in the manager.
                      oldParent.RemoveChild(oldEnt);
                    }
                    // Called even when oldParent is null.
                    _entity.UnsetParent(oldParent);

                    // retrieve children of the one being updated and set them in the new entity
                    foreach (Entity child in newChildren)
                    {
                      _entity.SetChild(child);
                    }
                  }
                }

                // Linear search of the dictionary for the key equal to ParentID. Keys are unique,
                // so there is at most one match and the loop stops at it. UnsetParent is then
                // called with that entity.
                foreach (KeyValuePair<int, Entity> pair in oldList)
                {
                  if (pair.Key == _entity.ParentID)
                  {
                    _entity.UnsetParent(pair.Value);
                    break;
                  }
                }
              }

              if (isNew) // new entity to entity dictionary
              {
                // The second argument is false in every call this class makes to addEntity,
                // updateEntity and ContainsEntity.
                ClientEntityManager.Instance.addEntity(_entity, false);
              }
              else // entity needs updating
              {
                // ensure that the entities children are added
                if (_entity.ParentID == 0)
                {
                  // A root entity (ParentID 0) takes its child list from the stored entity with
                  // the same Uid, so replacing the object keeps its children. For non-root
                  // entities, children are carried over only by the single branch above.
                  _entity.SetChildList(ClientEntityManager.Instance.GetEntity(_entity.Uid).GetChildList());
                }
                ClientEntityManager.Instance.updateEntity(_entity, false);
              }
            }
          }
        }
        // Reached only after the last node has been read without an exception.
        return true;
      }
      catch (Exception e)
      {
        // Covers malformed XML thrown by Read, including XML met after some elements were already
        // applied, and failures inside the re-parenting, add and update steps.
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetEntityFromXml, error parsing xml vlaues " + e.ToString());
        _entity = null;
        return false;
      }
      finally
      {
        // Runs on every exit, including the early returns from the inner catch.
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// creates a client from parsing an xml string
    /// </summary>
    /// <param name="xml"></param>
    /// <returns>true if parsing was successful</returns>
    public bool GetClientFromXml(string xml)
    {
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;

      try
      {
        // Same ampersand rewrite as in GetEntityFromXml, with the same effect on values that
        // already hold entity references.
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);
        // Stays null until an EntityUid attribute is read, so EntityUid must be the first
        // attribute of a Client element. Any attribute before it throws on the null reference, and
        // the call returns false.
        Client clientUpdate = null;


        // Kept across Client elements; it holds the EntityUid of the element being handled.
        int entityUID = 0;
        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            // Only Client elements with attributes are processed; every other element is passed
            // over.
            if (reader.Name.Equals("Client") && reader.AttributeCount > 0)
            {
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  try
                  {
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        // Stores the client record's own key in ClientUid; the entity is chosen by
                        // EntityUid instead.
                        clientUpdate.ClientUid = Int32.Parse(reader.Value);
                        break;
                      case ("AccountNumber"):
                        clientUpdate.AccountNumber = Int32.Parse(reader.Value);
                        break;
                      case ("Name"):
                        clientUpdate.Name = reader.Value;
                        break;
                      case ("Address1"):
                        clientUpdate.Address1 = reader.Value;
                        break;
                      case ("Address2"):
                        clientUpdate.Address2 = reader.Value;
                        break;
                      case ("Address3"):
                        clientUpdate.Address3 = reader.Value;
                        break;
                      case ("Town"):
                        clientUpdate.Town = reader.Value;
                        break;
                      case ("PostCode"):
                        clientUpdate.PostCode = reader.Value;
                        break;
                      case ("Country"):
                        clientUpdate.Country = reader.Value;
                        break;
                      case ("Fax"):
                        clientUpdate.Fax = reader.Value;
                        break;
                      case ("Email"):
                        clientUpdate.Email = reader.Value;
                        break;
                      case ("ContactName"):
                        clientUpdate.ContactName = reader.Value;
                        break;
                      case ("ContactPhoneNumber1"):
                        clientUpdate.ContactPhoneNumber1 = reader.Value;
                        break;
                      case ("ContactPhoneNumber2"):
                        clientUpdate.ContactPhoneNumber2 = reader.Value;
                        break;
                      case ("ContactEmail"):
                        clientUpdate.ContactEmail = reader.Value;
                        break;
                      case ("Notes"):
                        clientUpdate.Notes = reader.Value;
                        break;
                      case ("EntityUid"):
                        entityUID = Int32.Parse(reader.Value);
                        // Looks up the existing entity and edits it in place, so the attributes
                        // that follow are written onto the returned object rather than a new one.
                        // A non-Client entity fails the cast, and a lookup that returns null fails
                        // on the next line; both end in the inner catch.
                        _entity = ClientEntityManager.Instance.GetEntity(entityUID);
                        clientUpdate = (Client)_entity;
                        clientUpdate.EntityUid = entityUID;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetClientFromXml, error parsing xml vlaues " + e.ToString());
                    _entity = null;
                    return false;
                  }
                }
              }

              // Decided from _entity, the looked-up object, through ContainsEntity rather than by
              // checking dictionary keys as GetEntityFromXml does.
              bool isNew = !(ClientEntityManager.Instance.ContainsEntity(_entity, false));

              // required if entity is retrieved from a different parent to the original one
              if ((_entity.ParentID != 0) && (!isNew))
              {
                // The dictionary is fetched again for each Client element. The loop finds the
                // entry keyed by ParentID and calls UnsetParent with it.
                foreach (KeyValuePair<int, Entity> pair in ClientEntityManager.Instance.GetReadOnlyEntityDict())
                {
                  if (pair.Key == _entity.ParentID)
                  {
                    _entity.UnsetParent(pair.Value);
                    break;
                  }
                }
              }

              if (isNew) // new entity to entity dictionary
              {
                ClientEntityManager.Instance.addEntity(clientUpdate, false);
              }
              else // entity needs updating
              {
                // The same object that was edited above is passed back to the manager.
                ClientEntityManager.Instance.updateEntity(clientUpdate, false);
              }
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetClientFromXml, error parsing xml vlaues " + e.ToString());
        _entity = null;
        return false;
      }
      finally
      {
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// creates a panel from parsing an xml string
    /// </summary>
    /// <param name="xml"></param>
    /// <returns>true if parsing was successful</returns>
    public bool GetPanelFromXml(string xml)
    {
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;

      try
      {
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);
        // Null until EntityUid is read, so EntityUid must come first among a Panel element's
        // attributes, or the first assignment throws and the call returns false.
        Panel panelUpdate = null;

        int entityUID = 0;
        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            if (reader.Name.Equals("Panel") && reader.AttributeCount > 0)
            {
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  try
                  {
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        // PanelUid is the panel record's own key, separate from EntityUid, which
                        // selects the object.
                        panelUpdate.PanelUid = Int32.Parse(reader.Value);
                        break;
                      case ("InstallationID"):
                        panelUpdate.InstallationID = Int32.Parse(reader.Value);
                        break;
                      case ("ClientID"):
                        panelUpdate.ClientID = Int32.Parse(reader.Value);
                        break;
                      case ("PanelType"):
                        panelUpdate.PanelType = Int32.Parse(reader.Value);
                        break;
                      case ("FirmwareVersion"):
                        panelUpdate.FirmwareVersion = Int32.Parse(reader.Value);
                        break;
                      case ("ServiceCompany"):
                        // The ServiceCompany attribute fills ServiceCompanyID, under the same
                        // attribute name that GetXmlFromEntity(Panel) writes.
                        panelUpdate.ServiceCompanyID = Int32.Parse(reader.Value);
                        break;
                      case ("IPAddress"):
                        panelUpdate.IPAddress = reader.Value;
                        break;
                      case ("Port"):
                        panelUpdate.Port = Int32.Parse(reader.Value);
                        break;
                      case ("PhoneNumber1"):
                        panelUpdate.PhoneNumber1 = reader.Value;
                        break;
                      case ("PhoneNumber2"):
                        panelUpdate.PhoneNumber2 = reader.Value;
                        break;
                      case ("Name"):
                        panelUpdate.Name = reader.Value;
                        break;
                      case ("Address1"):
                        panelUpdate.Address1 = reader.Value;
                        break;
                      case ("Address2"):
                        panelUpdate.Address2 = reader.Value;
                        break;
                      case ("Address3"):
                        panelUpdate.Address3 = reader.Value;
                        break;
                      case ("Town"):
                        panelUpdate.Town = reader.Value;
                        break;
                      case ("PostCode"):
                        panelUpdate.PostCode = reader.Value;
                        break;
                      case ("Country"):
                        panelUpdate.Country = reader.Value;
                        break;
                      case ("OnSiteLocation"):
                        panelUpdate.OnSiteLocation = reader.Value;
                        break;
                      case ("CurrentConfigurationID"):
                        panelUpdate.CurrentConfigurationID = Int32.Parse(reader.Value);
                        break;
                      case ("TimeZone"):
                        panelUpdate.TimeZone = Int32.Parse(reader.Value);
                        break;
                      case ("Notes"):
                        panelUpdate.Notes = reader.Value;
                        break;
                      case ("Password"):
                        panelUpdate.Password = reader.Value;
                        break;
                      case ("InSyncWithPanel"):
                        // Parsed as an integer: 0 gives false and any other integer gives true.
                        // Non-numeric text such as "true" throws and fails the call.
                        if (Int32.Parse(reader.Value) == 0)
                          panelUpdate.InSyncWithPanel = false;
                        else
                          panelUpdate.InSyncWithPanel = true;
                        break;
                      case ("TimeSync"):
                        if (Int32.Parse(reader.Value) == 0)
                          panelUpdate.TimeSync = false;
                        else
                          panelUpdate.TimeSync = true;
                        break;
                      case ("LastEventLogEntry"):
                        // Values are DateTime tick counts, matching the Ticks written by
                        // GetXmlFromEntity(Panel). "0" gives DateTime.MinValue, and a negative
                        // count or one above DateTime.MaxValue.Ticks throws
                        // ArgumentOutOfRangeException, which is caught below. The result has Kind
                        // Unspecified.
                        panelUpdate.LastEventLogEntry = new DateTime(Int64.Parse(reader.Value));
                        break;
                      case ("StartWindow"):
                        panelUpdate.StartWindow = new DateTime(Int64.Parse(reader.Value));
                        break;
                      case ("EndWindow"):
                        panelUpdate.EndWindow = new DateTime(Int64.Parse(reader.Value));
                        break;
                      case ("EntityUid"):
                        entityUID = Int32.Parse(reader.Value);
                        // Selects the stored panel so that every later attribute of this element
                        // edits it in place.
                        _entity = ClientEntityManager.Instance.GetEntity(entityUID);
                        panelUpdate = (Panel)_entity;
                        panelUpdate.EntityUid = entityUID;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetPanelFromXml, error parsing xml vlaues " + e.ToString());
                    _entity = null;
                    return false;
                  }
                }
              }

              // Same new-or-existing test as in GetClientFromXml, made on the looked-up panel.
              bool isNew = !(ClientEntityManager.Instance.ContainsEntity(_entity, false));

              // required if entity is retrieved from a different parent to the original one
              if ((_entity.ParentID != 0) && (!isNew))
              {
                foreach (KeyValuePair<int, Entity> pair in ClientEntityManager.Instance.GetReadOnlyEntityDict())
                {
                  if (pair.Key == _entity.ParentID)
                  {
                    _entity.UnsetParent(pair.Value);
                    break;
                  }
                }
              }

              if (isNew) // new entity to entity dictionary
              {
                ClientEntityManager.Instance.addEntity(panelUpdate, false);
              }
              else // entity needs updating
              {
                ClientEntityManager.Instance.updateEntity(panelUpdate, false);
              }
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetPanelFromXml, error parsing xml vlaues " + e.ToString());
        _entity = null;
        return false;
      }
      finally
      {
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// creates a service company from parsing an xml string
    /// </summary>
    /// <param name="xml"></param>
    /// <returns>true if parsing was successful</returns>
    public bool GetServiceCompanyFromXml(string xml)
    {
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;
      try
      {
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);

        // Null until EntityUid is read, so EntityUid must come before the other ServiceCompany
        // attributes.
        ServiceCompany scUpdate = null;
        int entityUID = 0;
        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            if (reader.Name.Equals("ServiceCompany") && reader.AttributeCount > 0)
            {
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  try
                  {
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        scUpdate.ServiceCompanyUid = Int32.Parse(reader.Value);
                        break;
                      case ("CompanyID"):
                        scUpdate.CompanyID = Int32.Parse(reader.Value);
                        break;
                      case ("CompanyName"):
                        scUpdate.CompanyName = reader.Value;
                        break;
                      case ("Address1"):
                        scUpdate.Address1 = reader.Value;
                        break;
                      case ("Address2"):
                        scUpdate.Address2 = reader.Value;
                        break;
                      case ("Address3"):
                        scUpdate.Address3 = reader.Value;
                        break;
                      case ("Town"):
                        scUpdate.Town = reader.Value;
                        break;
                      case ("PostCode"):
                        scUpdate.PostCode = reader.Value;
                        break;
                      case ("Country"):
                        scUpdate.Country = reader.Value;
                        break;
                      case ("Phone"):
                        scUpdate.Phone = reader.Value;
                        break;
                      case ("Fax"):
                        scUpdate.Fax = reader.Value;
                        break;
                      case ("Email"):
                        scUpdate.Email = reader.Value;
                        break;
                      case ("Notes"):
                        scUpdate.Notes = reader.Value;
                        break;
                      case ("EntityUid"):
                        entityUID = Int32.Parse(reader.Value);
                        _entity = ClientEntityManager.Instance.GetEntity(entityUID);
                        // A stored entity that is not a ServiceCompany throws
                        // InvalidCastException, and the call returns false.
                        scUpdate = (ServiceCompany)_entity;
                        scUpdate.EntityUid = entityUID;
                        break;
                      // The position of a case in the switch does not matter; only the order of
                      // attributes in the element matters.
                      case ("CompanyLogo"):
                        scUpdate.CompanyLogo = reader.Value;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetServiceCompanyFromXml, error parsing xml vlaues " + e.ToString());
                    _entity = null;
                    return false;
                  }
                }
              }

              // Same new-or-existing test and re-parenting as for clients and panels.
              bool isNew = !(ClientEntityManager.Instance.ContainsEntity(_entity, false));

              // required if entity is retrieved from a different parent to the original one
              if ((_entity.ParentID != 0) && (!isNew))
              {
                foreach (KeyValuePair<int, Entity> pair in ClientEntityManager.Instance.GetReadOnlyEntityDict())
                {
                  if (pair.Key == _entity.ParentID)
                  {
                    _entity.UnsetParent(pair.Value);
                    break;
                  }
                }
              }

              if (isNew) // new entity to entity dictionary
              {
                ClientEntityManager.Instance.addEntity(scUpdate, false);
              }
              else // entity needs updating
              {
                ClientEntityManager.Instance.updateEntity(scUpdate, false);
              }
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetServiceCompanyFromXml, error parsing xml vlaues " + e.ToString());
        _entity = null;
        return false;
      }
      finally
      {
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// creates an xml string for an entity
    /// </summary>
    /// <param name="entity">entity to be converted</param>
    /// <returns></returns>
    public String GetXmlFromEntity(Entity entity)
    {
      try
      {
        // Builds one self-closing Entity element by string concatenation; spaces around each '='
        // are legal XML.
        StringBuilder sb = new StringBuilder();

        sb.Append("<Entity EntityUid = \"");
        // Uid is written under the attribute name EntityUid.
        sb.Append(entity.Uid.ToString());
        sb.Append("\" Type = \"");
        // The type is written as its integer value.
        sb.Append(((int)entity.Type).ToString());
        sb.Append("\" ParentUID = \"");
        sb.Append(entity.ParentID.ToString());
        sb.Append("\" ID = \"");
        // ID and Description are not checked for null here; a null value throws on ToString, and
        // the method returns an empty string.
        sb.Append(EscapeAttribute(entity.ID.ToString()));
        sb.Append("\" Description = \"");
        sb.Append(EscapeAttribute(entity.Description.ToString()));
        sb.Append("\" IconX = \"");
        sb.Append(entity.IconX.ToString());
        sb.Append("\" IconY = \"");
        sb.Append(entity.IconY.ToString());
        sb.Append("\" IconWidth = \"");
        sb.Append(entity.IconWidth.ToString());
        sb.Append("\" IconHeight = \"");
        sb.Append(entity.IconHeight.ToString());
        sb.Append("\" Deleted = \"");
        // bool.ToString writes "True" or "False".
        sb.Append(entity.Deleted.ToString());
        sb.Append("\" Icon = \"");
        // A null Icon or Background is replaced on the passed entity itself, so this call changes
        // the object as well as reading it.
        if (entity.Icon == null)
          entity.Icon = String.Empty;
        sb.Append(EscapeAttribute(entity.Icon.ToString()));
        sb.Append("\" Background = \"");
        if (entity.Background == null)
          entity.Background = String.Empty;
        sb.Append(EscapeAttribute(entity.Background.ToString()));
        sb.Append("\"/>");

        return sb.ToString();
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetXmlFromEntity - Entity, error parsing entity to xml " + e.ToString());
        // The empty string is the failure result; a successful call always returns at least the
        // element's tags and attribute names.
        return String.Empty;
      }
    }

    /// <summary>
    /// creates an xml string for a panel
    /// </summary>
    /// <param name="panel">panel to be converted</param>
    /// <returns></returns>
    public String GetXmlFromEntity(Panel panel)
    {
      // The overload is chosen at compile time by the argument's static type, so a Panel held in
      // an Entity variable goes to the Entity overload and is written without its panel
      // attributes.
      try
      {
        StringBuilder sb = new StringBuilder();

        sb.Append("<Entity EntityUid = \"");
        sb.Append(panel.EntityUid.ToString());
        sb.Append("\" Type = \"");
        sb.Append(((int)panel.Type).ToString());
        sb.Append("\" ParentUID = \"");
        sb.Append(panel.ParentID.ToString());
        sb.Append("\" ID = \"");
        // In this overload, null strings are written as empty values instead of throwing.
        if (panel.ID == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.ID.ToString()));
        sb.Append("\" Description = \"");
        if (panel.Description == null)
          sb.Append("");
        else
        sb.Append(EscapeAttribute(panel.Description.ToString()));
        sb.Append("\" ServiceCompany = \"");
        sb.Append(panel.ServiceCompanyID.ToString());

        // Uid carries PanelUid, which GetPanelFromXml reads back into PanelUid.
        sb.Append("\" Uid = \"");
        sb.Append(panel.PanelUid.ToString());
        sb.Append("\" InstallationID = \"");
        sb.Append(panel.InstallationID.ToString());
        sb.Append("\" ClientID = \"");
        sb.Append(panel.ClientID.ToString());
        sb.Append("\" FirmwareVersion = \"");
        sb.Append(panel.FirmwareVersion.ToString());
        sb.Append("\" IPAddress = \"");
        if (panel.IPAddress == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.IPAddress.ToString()));
        sb.Append("\" Port = \"");
        // Numeric fields go out unescaped because integer text contains no quote or angle bracket.
        sb.Append(panel.Port.ToString());
        sb.Append("\" PhoneNumber1 = \"");
        if (panel.PhoneNumber1 == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.PhoneNumber1.ToString()));
        sb.Append("\" PhoneNumber2 = \"");
        if (panel.PhoneNumber2 == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.PhoneNumber2.ToString()));
        sb.Append("\" Name = \"");
        if (panel.Name == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Name.ToString()));
        sb.Append("\" Address1 = \"");
        if (panel.Address1 == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Address1.ToString()));
        sb.Append("\" Address2 = \"");
        if (panel.Address2 == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Address2.ToString()));
        sb.Append("\" Address3 = \"");
        if (panel.Address3 == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Address3.ToString()));
        sb.Append("\" Town = \"");
        if (panel.Town == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Town.ToString()));
        sb.Append("\" PostCode = \"");
        if (panel.PostCode == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.PostCode.ToString()));
        sb.Append("\" Country = \"");
        if (panel.Country == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Country.ToString()));
        sb.Append("\" OnSiteLocation = \"");
        if (panel.OnSiteLocation == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.OnSiteLocation.ToString()));
        sb.Append("\" CurrentConfigurationID = \"");
        sb.Append(panel.CurrentConfigurationID.ToString());
        sb.Append("\" TimeZone = \"");
        sb.Append(panel.TimeZone.ToString());
        sb.Append("\" Notes = \"");
        if (panel.Notes == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Notes.ToString()));
        sb.Append("\" LastEventLogEntry = \"");
        // Dates are written as tick counts, so new DateTime(ticks) in GetPanelFromXml restores the
        // same instant; only DateTimeKind is not carried.
        sb.Append(panel.LastEventLogEntry.Ticks.ToString());
        sb.Append("\" StartWindow = \"");
        sb.Append(panel.StartWindow.Ticks.ToString());
        sb.Append("\" EndWindow = \"");
        sb.Append(panel.EndWindow.Ticks.ToString());
        sb.Append("\" PanelType = \"");
        sb.Append(panel.PanelType.ToString());
        sb.Append("\" Password = \"");
        if (panel.Password == null)
          sb.Append("");
        else
          sb.Append(EscapeAttribute(panel.Password.ToString()));
        sb.Append("\" InSyncWithPanel = \"");
        // Booleans are written as "1" or "0", which GetPanelFromXml maps back through its integer
        // test.
        if (panel.InSyncWithPanel)
          sb.Append("1");
        else
          sb.Append("0");
        sb.Append("\" TimeSync = \"");
        if (panel.TimeSync)
          sb.Append("1");
        else
          sb.Append("0");
        sb.Append("\"/>");

        return sb.ToString();
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetXmlFromEntity - Panel, error parsing entity to xml " + e.ToString());
        return String.Empty;
      }
    }

    /// <summary>
    /// creates an xml string for a client
    /// </summary>
    /// <param name="client">client to be converted</param>
    /// <returns></returns>
    public String GetXmlFromEntity(Client client)
    {
      try
      {
        // Every string property here is dereferenced without a null check. A single null field
        // throws, and the catch returns an empty string for the whole element.
        StringBuilder sb = new StringBuilder();

        sb.Append("<Entity EntityUid = \"");
        sb.Append(client.EntityUid.ToString());
        sb.Append("\" Type = \"");
        sb.Append(((int)client.Type).ToString());
        sb.Append("\" ParentUID = \"");
        sb.Append(client.ParentID.ToString());
        sb.Append("\" ID = \"");
        sb.Append(EscapeAttribute(client.ID.ToString()));
        sb.Append("\" Description = \"");
        sb.Append(EscapeAttribute(client.Description.ToString()));

        sb.Append("\" Uid = \"");
        // Uid carries ClientUid, while EntityUid above carries the entity key.
        sb.Append(client.ClientUid.ToString());
        sb.Append("\" AccountNumber = \"");
        sb.Append(client.AccountNumber.ToString());
        sb.Append("\" Name = \"");
        sb.Append(EscapeAttribute(client.Name.ToString()));
        sb.Append("\" Address1 = \"");
        sb.Append(EscapeAttribute(client.Address1.ToString()));
        sb.Append("\" Address2 = \"");
        sb.Append(EscapeAttribute(client.Address2.ToString()));
        sb.Append("\" Address3 = \"");
        sb.Append(EscapeAttribute(client.Address3.ToString()));
        sb.Append("\" Town = \"");
        sb.Append(EscapeAttribute(client.Town.ToString()));
        sb.Append("\" PostCode = \"");
        sb.Append(EscapeAttribute(client.PostCode.ToString()));
        sb.Append("\" Country = \"");
        sb.Append(EscapeAttribute(client.Country.ToString()));
        sb.Append("\" Fax = \"");
        sb.Append(EscapeAttribute(client.Fax.ToString()));
        sb.Append("\" Email = \"");
        sb.Append(EscapeAttribute(client.Email.ToString()));
        sb.Append("\" ContactName = \"");
        sb.Append(EscapeAttribute(client.ContactName.ToString()));
        sb.Append("\" ContactPhoneNumber1 = \"");
        sb.Append(EscapeAttribute(client.ContactPhoneNumber1.ToString()));
        sb.Append("\" ContactPhoneNumber2 = \"");
        sb.Append(EscapeAttribute(client.ContactPhoneNumber2.ToString()));
        sb.Append("\" ContactEmail = \"");
        sb.Append(EscapeAttribute(client.ContactEmail.ToString()));
        sb.Append("\" Notes = \"");
        sb.Append(EscapeAttribute(client.Notes.ToString()));
        sb.Append("\"/>");

        return sb.ToString();
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetXmlFromEntity, error parsing entity to xml - Client " + e.ToString());
        return String.Empty;
      }
    }

    /// <summary>
    /// creates an xml string for a service company
    /// </summary>
    /// <param name="serviceCompany">service company to be converted</param>
    /// <returns></returns>
    public String GetXmlFromEntity(ServiceCompany serviceCompany)
    {
      try
      {
        // As with the Client overload, a null string property other than CompanyLogo throws, and
        // the method returns an empty string.
        StringBuilder sb = new StringBuilder();

        sb.Append("<Entity EntityUid = \"");
        sb.Append(serviceCompany.EntityUid.ToString());
        sb.Append("\" Type = \"");
        sb.Append(((int)serviceCompany.Type).ToString());
        sb.Append("\" ParentUID = \"");
        sb.Append(serviceCompany.ParentID.ToString());
        sb.Append("\" ID = \"");
        sb.Append(EscapeAttribute(serviceCompany.ID.ToString()));
        sb.Append("\" Description = \"");
        sb.Append(EscapeAttribute(serviceCompany.Description.ToString()));

        sb.Append("\" Uid = \"");
        // Uid carries ServiceCompanyUid, which GetServiceCompanyFromXml reads back into the same
        // property.
        sb.Append(serviceCompany.ServiceCompanyUid.ToString());
        sb.Append("\" CompanyID = \"");
        sb.Append(serviceCompany.CompanyID.ToString());
        sb.Append("\" CompanyName = \"");
        sb.Append(EscapeAttribute(serviceCompany.CompanyName.ToString()));
        sb.Append("\" Address1 = \"");
        sb.Append(EscapeAttribute(serviceCompany.Address1.ToString()));
        sb.Append("\" Address2 = \"");
        sb.Append(EscapeAttribute(serviceCompany.Address2.ToString()));
        sb.Append("\" Address3 = \"");
        sb.Append(EscapeAttribute(serviceCompany.Address3.ToString()));
        sb.Append("\" Town = \"");
        sb.Append(EscapeAttribute(serviceCompany.Town.ToString()));
        sb.Append("\" PostCode = \"");
        sb.Append(EscapeAttribute(serviceCompany.PostCode.ToString()));
        sb.Append("\" Country = \"");
        sb.Append(EscapeAttribute(serviceCompany.Country.ToString()));
        sb.Append("\" Phone = \"");
        sb.Append(EscapeAttribute(serviceCompany.Phone.ToString()));
        sb.Append("\" Fax = \"");
        sb.Append(EscapeAttribute(serviceCompany.Fax.ToString()));
        sb.Append("\" Email = \"");
        sb.Append(EscapeAttribute(serviceCompany.Email.ToString()));
        sb.Append("\" Notes = \"");
        sb.Append(EscapeAttribute(serviceCompany.Notes.ToString()));
        sb.Append("\" CompanyLogo = \"");
        // CompanyLogo is the only string checked for null in this overload.
        if (serviceCompany.CompanyLogo != null)
          sb.Append(EscapeAttribute(serviceCompany.CompanyLogo.ToString()));
        else
          sb.Append(String.Empty);
        sb.Append("\"/>");


        return sb.ToString();
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetXmlFromEntity - Service Company, error parsing entity to xml " + e.ToString());
        return String.Empty;
      }
    }

    /// <summary>
    /// Registers the Uid and Name of each FirmwareVersion element with the manager. It returns
    /// false on the first bad value or on malformed XML, and registrations made for earlier
    /// elements are kept.
    /// </summary>
    public bool GetFirmwareVersionFromXml(string xml)
    {
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;
      // Declared outside the loop, so an element that lacks Uid or Name reuses the previous
      // element's value. A first element with neither attribute registers 0 and an empty name.
      int uid = 0;
      string name = string.Empty;

      try
      {
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);

        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            if (reader.Name.Equals("FirmwareVersion") && reader.AttributeCount > 0)
            {
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  try
                  {
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        uid = Int32.Parse(reader.Value);
                        break;
                      case ("Name"):
                        name = reader.Value;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetFirmwareVersionFromXml,  " + e.ToString());
                    return false;
                  }
                }
              }
              // Called once per element, after all its attributes, whether or not Uid or Name were
              // present.
              ClientEntityManager.Instance.addFirmwareVersion(uid, name);
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetFirmwareVersionFromXml,  " + e.ToString());
        return false;
      }
      finally
      {
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// Same scheme as GetFirmwareVersionFromXml, applied to PanelType elements and registered
    /// through addPanelType.
    /// </summary>
    public bool GetPanelTypeFromXml(string xml)
    {
      System.Xml.XmlReader reader = null;
      System.IO.StringReader sreader = null;
      // Kept across elements, so a PanelType element without one of these attributes inherits the
      // value from the element before it.
      int uid = 0;
      string name = string.Empty;

      try
      {
        xml = xml.Replace("&", "&amp;"); // fix illegal characters

        sreader = new System.IO.StringReader(xml);
        reader = System.Xml.XmlReader.Create(sreader);


        while (reader.Read())
        {
          if (reader.NodeType == System.Xml.XmlNodeType.Element)
          {
            if (reader.Name.Equals("PanelType") && reader.AttributeCount > 0)
            {
              for (int i = 0; i < reader.AttributeCount; ++i)
              {
                if (reader.MoveToNextAttribute())
                {
                  try
                  {
                    switch (reader.Name)
                    {
                      case ("Uid"):
                        uid = Int32.Parse(reader.Value);
                        break;
                      case ("Name"):
                        name = reader.Value;
                        break;
                    }
                  }
                  catch (Exception e)
                  {
                    LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetPanelTypeFromXml,  " + e.ToString());
                    return false;
                  }
                }
              }
              // Integer text is required for Uid; for example, Uid="3" Name="X" registers 3 with
              // "X", while Uid="three" throws and returns false.
              ClientEntityManager.Instance.addPanelType(uid, name);
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "XmlParser.GetPanelTypeFromXml,  " + e.ToString());
        return false;
      }
      finally
      {
        if (reader != null)
          reader.Close();
        if (sreader != null)
          sreader.Close();
      }
    }

    /// <summary>
    /// returns last entity parsed by GetEntityFromXml
    /// </summary>
    /// <returns></returns>
    public Entity GetCurrentEntity()
    {
      // Returns the shared field as the latest parse on any thread left it: the built or looked-up
      // object after success and null after a failed entity parse. If the last call matched no
      // element, the earlier value is returned.
      return _entity;
    }

    #endregion Public Methods

    /// <summary>
    /// encodes the characters that would end or break a double-quoted attribute value
    /// </summary>
    private static string EscapeAttribute(string value)
    {
      // A null value becomes an empty attribute value.
      if (value == null)
        return String.Empty;
      // '&' is deliberately left alone because every parser in this class turns each '&' into
      // "&amp;" before reading. Escaping it here as well would come back doubled. Quote and angle
      // brackets are encoded so the value cannot close the attribute or open a tag.
      return value.Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
    }
  }
}
