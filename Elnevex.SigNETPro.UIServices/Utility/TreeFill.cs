/*
 * Fills a WinForms TreeView from the entity hierarchy held by ClientEntityManager, and walks that
 * hierarchy upward. FillTree clears the view, takes the first entity with ParentID 0 as the root,
 * records its Uid in RootUid and calls FindChildren. FindChildren adds child nodes depth-first,
 * stores each entity's Uid in the node's Tag and selects the node whose Uid matches the one
 * requested. FindParentOfType climbs Parent links to the nearest entity of a given type. Errors
 * are logged and reported through return values instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.UIServices.ClientEntityManager;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.UIServices.Utility
{
    public class TreeFill
    {
        /// <summary>
        /// Keeps its last value when a later FillTree finds no root, because only a successful root
        /// lookup overwrites it.
        /// </summary>
        private int _rootUid;
        
        public TreeFill()
        {
            _rootUid = -1;  // -1 until established
        }

        // get the UID of the root node as it appears in the tree
        public int RootUid
        {
            get { return _rootUid; }
        }


        // to be called without lock dictionary
        public bool FillTree(System.Windows.Forms.TreeView treeView, int selectedUid)
        {
            TreeNode node;
            bool success = false;
            bool retValue;

            try
            {
                // clear all
                treeView.Nodes.Clear();
                // find root

                foreach(KeyValuePair<int, Entity> kvp in ClientEntityManager.ClientEntityManager.Instance.GetReadOnlyEntityDict())
                {                    
                    // If more than one entity has ParentID 0, dictionary enumeration order decides
                    // which becomes the root; the break stops after the first one.
                    if (kvp.Value.ParentID == 0)
                    {
                        success = true;
                        // The root uses image index 0, while children use indices offset from
                        // their entity type.
                        node = new TreeNode(kvp.Value.ID, 0, 0);
                        node.Tag = kvp.Value.Uid;

                        _rootUid = kvp.Value.Uid;

                        // add root
                        treeView.Nodes.Add(node);
                        // After Clear, the root is the only top-level node, so index 0 is the node
                        // just added.
                        node = treeView.Nodes[0];

                        // find and add children of root
                        FindChildren(treeView, node, kvp.Value, selectedUid);

                        break;
                    }
                }
                // False when no entity has ParentID 0. Errors inside FindChildren are swallowed
                // there, so a partly filled tree still returns true.
                retValue = success;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "TreeFill.FillTree,  " + e.ToString());
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Only descendants are compared with selectedUid, so passing the root's Uid selects
        /// nothing. Each recursion level has its own catch, so an exception stops only the
        /// remaining siblings at that level, and the nodes already added stay in the tree.
        /// </summary>
        public void FindChildren(TreeView treeView, TreeNode treeNode, Entity parent, int selectedUid)
        {
            try
            {
                List<Entity> children = parent.GetChildList();

                TreeNode newNode;

                for (int i = 0; i < children.Count; i++)
                {
                    Entity entity = children[i];

                    // A panel in sync with its device shifts the image index by 4 instead of 1.
                    // For example, a type value of 2 gives image 3, or image 6 for a synced panel.
                    if (entity.Type == Entity.entityType.PANEL && ((Elnevex.SigNETPro.Business.Entity.Panel)entity).InSyncWithPanel)
                        newNode = new TreeNode(entity.ID, (int)entity.Type + 4, (int)entity.Type + 4);
                    else
                        newNode = new TreeNode(entity.ID, (int)entity.Type + 1, (int)entity.Type + 1);

                    // store UID hidden away in the node
                    newNode.Tag = entity.Uid;

                    // Add to tree
                    treeNode.Nodes.Add(newNode);

                    // Check if entity is selected node
                    if (entity.Uid == selectedUid)
                    {
                        treeView.SelectedNode = newNode;
                    }

                    // Recursively build the tree
                    FindChildren(treeView, newNode, entity, selectedUid);
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "TreeFill.FindChildren,  " + e.ToString());
            }
        }

        /// <summary>
        /// Returns the entity's own Uid if it already has the type, otherwise the Uid of the
        /// nearest matching ancestor. Returns 0 when the climb reaches a parent whose Uid is 0, or
        /// when an exception is thrown, such as a null Parent at the top.
        /// </summary>
        public int FindParentOfType(Entity.entityType type, Entity entity)
        {
            try
            {
                if (entity.Type == type)
                    return entity.Uid;

                Entity parent = entity.Parent;
                if (parent.Type == type)
                    return parent.Uid;

                // if we are at the root, return 0
                if (parent.Uid == 0)
                    return 0;

                // Each call moves one level up, so the recursion depth equals the distance to the
                // match.
                return FindParentOfType(type, parent);
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 1, "TreeFill.FindChildren,  " + e.ToString());
                return 0;   // 0 not found
            }
        }        

    }
}
