// Stands in for Microsoft XML Diff and Patch (XmlDiff, XmlDiffOptions), written from its callers
// (TCPClientServer.ConfigChanges.cs StoreConfigChanges).
//
// Diffgram written by Compare (read back by XmlDiffView.Load):
//   <xmldiff>                                   one entry per document or element with changes below it
//     <node name="CFG" id="DEVICE-ID" n="1">    element found in both; id = its ID attribute (absent if none),
//                                               n = its place among siblings with the same name and id
//       <attr name="VALUE" old="1" new="2"/>    changed attribute; no old = added, no new = removed
//       <text old="a" new="b"/>                 changed text content
//       <add><CFG ID="X" VALUE="3"/></add>      element only in the changed document
//       <remove name="CFG" id="Y" n="1"/>       element only in the source document
//     </node>
//   </xmldiff>
using System;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
    [Flags]
    public enum XmlDiffOptions
    {
        IgnoreChildOrder = 1,
        IgnoreComments = 2,
        IgnorePI = 4,
        IgnoreWhitespace = 8,
        IgnoreNamespaces = 16,
        IgnorePrefixes = 32,
        IgnoreXmlDecl = 64,
        IgnoreDtd = 128,
    }

    public class XmlDiff
    {
        // The only caller passes all of the flags above, so the comparison always works that way:
        // elements are matched by name, ID attribute and occurrence whatever their order, names
        // are compared without prefix or namespace, and only elements, attributes and text count
        // (comments, processing instructions, whitespace, declaration and DTD are left out).
        public XmlDiff(XmlDiffOptions options)
        {
        }

        // Writes the diffgram of changedFile against sourceFile and returns true when they are
        // identical. The callers compare whole documents (fragments false).
        public bool Compare(string sourceFile, string changedFile, bool bFragments, XmlWriter diffgramWriter)
        {
            XmlDocument source = LoadDocument(sourceFile);
            XmlDocument changed = LoadDocument(changedFile);
            XmlDocument diffgram = new XmlDocument();
            XmlElement root = diffgram.CreateElement("xmldiff");
            diffgram.AppendChild(root);
            bool identical = !CompareChildren(source, changed, root);
            root.WriteTo(diffgramWriter);
            diffgramWriter.Flush();
            return identical;
        }

        private static XmlDocument LoadDocument(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                document.Load(reader);
            }
            return document;
        }

        // Child elements by key "name|id|n" (id empty when the element has no ID attribute).
        internal static Dictionary<string, XmlElement> KeyedChildren(XmlNode parent)
        {
            Dictionary<string, XmlElement> children = new Dictionary<string, XmlElement>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlElement element = child as XmlElement;
                if (element == null)
                    continue;
                string id = element.HasAttribute("ID") ? element.GetAttribute("ID") : "";
                int n = 1;
                while (children.ContainsKey(Key(element.LocalName, id, n)))
                    n++;
                children.Add(Key(element.LocalName, id, n), element);
            }
            return children;
        }

        internal static string Key(string name, string id, int n)
        {
            return name + "|" + id + "|" + n;
        }

        internal static string Text(XmlNode node)
        {
            string text = "";
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                    text += child.Value;
            }
            return text.Trim();
        }

        // Writes into entry what differs between the children of the two nodes; returns true if anything does.
        private static bool CompareChildren(XmlNode source, XmlNode changed, XmlElement entry)
        {
            bool different = false;
            XmlDocument diffgram = entry.OwnerDocument;
            Dictionary<string, XmlElement> sourceChildren = KeyedChildren(source);
            Dictionary<string, XmlElement> changedChildren = KeyedChildren(changed);
            foreach (KeyValuePair<string, XmlElement> pair in sourceChildren)
            {
                XmlElement match;
                XmlElement node = diffgram.CreateElement(changedChildren.TryGetValue(pair.Key, out match) ? "node" : "remove");
                node.SetAttribute("name", pair.Value.LocalName);
                if (pair.Value.HasAttribute("ID"))
                    node.SetAttribute("id", pair.Value.GetAttribute("ID"));
                node.SetAttribute("n", pair.Key.Substring(pair.Key.LastIndexOf('|') + 1));
                if (match == null || CompareElements(pair.Value, match, node))
                {
                    entry.AppendChild(node);
                    different = true;
                }
            }
            foreach (KeyValuePair<string, XmlElement> pair in changedChildren)
            {
                if (sourceChildren.ContainsKey(pair.Key))
                    continue;
                XmlElement add = diffgram.CreateElement("add");
                add.AppendChild(diffgram.ImportNode(pair.Value, true));
                entry.AppendChild(add);
                different = true;
            }
            return different;
        }

        private static bool CompareElements(XmlElement source, XmlElement changed, XmlElement node)
        {
            bool different = false;
            foreach (XmlAttribute attribute in source.Attributes)
            {
                if (IsNamespaceDeclaration(attribute))
                    continue;
                XmlAttribute other = changed.Attributes[attribute.Name];
                if (other != null && other.Value == attribute.Value)
                    continue;
                XmlElement attr = AddAttr(node, attribute.Name);
                attr.SetAttribute("old", attribute.Value);
                if (other != null)
                    attr.SetAttribute("new", other.Value);
                different = true;
            }
            foreach (XmlAttribute attribute in changed.Attributes)
            {
                if (IsNamespaceDeclaration(attribute) || source.Attributes[attribute.Name] != null)
                    continue;
                AddAttr(node, attribute.Name).SetAttribute("new", attribute.Value);
                different = true;
            }
            if (Text(source) != Text(changed))
            {
                XmlElement text = node.OwnerDocument.CreateElement("text");
                text.SetAttribute("old", Text(source));
                text.SetAttribute("new", Text(changed));
                node.AppendChild(text);
                different = true;
            }
            return CompareChildren(source, changed, node) || different;
        }

        private static XmlElement AddAttr(XmlElement node, string name)
        {
            XmlElement attr = node.OwnerDocument.CreateElement("attr");
            attr.SetAttribute("name", name);
            node.AppendChild(attr);
            return attr;
        }

        private static bool IsNamespaceDeclaration(XmlAttribute attribute)
        {
            return attribute.Name == "xmlns" || attribute.Prefix == "xmlns";
        }
    }
}
