/*
 * Holds the data shared by every node in a tree of entities: identity, display text, icon
 * placement and a deleted flag. It also keeps two-way links between a node and its parent.
 * UnsetParent moves a node to a new parent in two steps: RemoveChild takes it out of the old
 * parent's child list, then SetChild adds it to the new one. Both methods match children by Uid
 * rather than by reference. The numeric ParentID is stored apart from the Parent link and neither
 * updates the other. Errors in the child-list methods are logged through LogManager rather than
 * thrown, and each subclass supplies its own super uid.
 */
using System;
using System.Collections.Generic;

using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.Business.Entity
{
    public abstract class Entity
    {
        /// <summary>
        /// Key that SetChild and RemoveChild compare to tell children apart, so two distinct
        /// objects with equal Uid count as the same child.
        /// </summary>
        protected int _uid;
        /// <summary>
        /// Stored parent key exposed as ParentID; UnsetParent and the Parent setter change _parent
        /// only, never this value.
        /// </summary>
        protected int _parentUid;
        protected string _id;
        protected string _description;
        protected string _icon;
        protected string _background;
        protected int _iconX;
        protected int _iconY;
        protected int _iconWidth;
        protected int _iconHeight;
        protected entityType _type;
        protected bool _deleted;
        protected Entity _parent;
        /// <summary>
        /// Child nodes; SetChild keeps at most one entry per Uid, but lists handed in through
        /// SetChildList are not checked.
        /// </summary>
        protected List<Entity> _children;
        
        /// <summary>
        /// Values are numbered explicitly, so each member keeps its number if members are
        /// reordered.
        /// </summary>
        public enum entityType
        {
            GENERIC = 0,
            PANEL = 1,
            CLIENT = 2,
            SERVICECOMPANY = 3
        };

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        public int IconHeight
        {
            get
            {
                return _iconHeight;
            }
            set
            {
                _iconHeight = value;
            }
        }

        public int IconWidth
        {
            get
            {
                return _iconWidth;
            }
            set
            {
                _iconWidth = value;
            }
        }

        public int IconX
        {
            get
            {
                return _iconX;
            }
            set
            {
                _iconX = value;
            }
        }

        public int IconY
        {
            get
            {
                return _iconY;
            }
            set
            {
                _iconY = value;
            }
        }

        public int ParentID
        {
            get
            {
                return _parentUid;
            }
            set
            {
                _parentUid = value;
            }
        }

        public entityType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public int Uid
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
            }
        }

        public bool Deleted
        {
            get
            {
                return _deleted;
            }
            set
            {
                _deleted = value;
            }
        }

        /// <summary>
        /// Assigns the reference only; it does not touch either parent's child list, unlike
        /// UnsetParent.
        /// </summary>
        public Entity Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Type stays at its default, GENERIC, unless a subclass sets it.
        /// </summary>
        public Entity()
        {
            _children = new List<Entity>();
        }

        public Entity( int uid, int parentUid, String id, String description, String icon, String background,
                      int iconX, int iconY, int iconWidth, int iconHeight, entityType type, bool deleted)
        {
            _children = new List<Entity>();
            _uid = uid;
            _parentUid = parentUid;
            _id = id;
            _description = description;
            _icon = icon;
            _background = background;
            _iconX = iconX;
            _iconY = iconY;
            _iconWidth = iconWidth;
            _iconHeight = iconHeight;
            _type = type;
            _deleted = deleted;
        }

        /// <summary>
        /// Adding a child whose Uid is already present changes nothing and still returns true, so a
        /// true result does not mean a new entry was added; false only follows a logged exception.
        /// </summary>
        public bool SetChild(Entity child)
        {
            try
            {
                foreach (Entity c in _children)
                {
                    if (c.Uid == child.Uid)
                    {
                        return true;
                    }
                }
                _children.Add(child);
                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "Entity.SetChild: exception : " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes only the first entry whose Uid matches and then stops; if no entry matches, the
        /// list is left as it was.
        /// </summary>
        public void RemoveChild( Entity child)
        {
            try
            {
                if (child == null) { return; }

                Entity c;
                int i = 0;
                for (; i < _children.Count; i++)
                {
                    c = _children[i];
                    if (c.Uid == child.Uid)
                    {
                        _children.RemoveAt(i);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "Entity.RemoveChild: exception : " + e.ToString());
                return;
            }
        }

        /// <summary>
        /// Reattaches this node under parent, detaching it from its current parent first so the
        /// node is never listed under two parents.
        /// </summary>
        public void UnsetParent(Entity parent)
        {
            try
            {
                // Same parent, including null when already detached: returning here avoids
                // removing and re-adding the node.
                if (_parent == parent) { return; }
                if (_parent != null)
                {
                    // Passes this node, and RemoveChild matches it by Uid, so any sibling with the
                    // same Uid would be the one removed.
                    _parent.RemoveChild(this);
                }
                // With null or this, the entity ends up detached, with no parent.
                if (parent == null || parent == this) { _parent = null; return; }
                _parent = parent;
                if (_parent != null)
                {
                    // Registers this node with the new parent; SetChild skips it if a child with
                    // the same Uid is already there.
                    _parent.SetChild(this);
                }
                return;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "Entity.UnsetParent: exception : " + e.ToString());
                return;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers skip SetChild's Uid check.
        /// </summary>
        public List<Entity> GetChildList()
        {
            return _children;
        }

        /// <summary>
        /// Replaces the list outright; the children's own Parent links are not updated.
        /// </summary>
        public void SetChildList(List<Entity> list)
        {
            _children = list;
        }

        public abstract void SetSuperUid(int val);
        public abstract int GetSuperUid();

    }
}
