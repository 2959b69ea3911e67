// Stands in for Microsoft XML Diff and Patch (XmlDiffView), written from its callers
// (TCPClientServer.CommandReceived.cs ViewChanges, ViewChangesAdvanced and HistoricChange).
// Load applies a diffgram written by XmlDiff.Compare to its source document; GetHtml writes the
// changes as two-column table rows (previous | current) into the page the caller writes around them.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
    public class XmlDiffView
    {
        // Asked for each changed attribute: true means the old and new values count as equal,
        // so the change is not shown. id is the element's ID attribute, null when it has none.
        public delegate bool SmartAttributeComparison(string element, string attribute, string oldValue, string newValue, string id);

        private class Row
        {
            public string Path;
            public string Colour;
            public string Element;
            public string Attribute;
            public string Id;
            public string Old;
            public string New;
        }

        private readonly SmartAttributeComparison _comparison;
        private readonly List<Row> _rows = new List<Row>();

        // The callers pass true for the ViewChanges command and false for the advanced views;
        // both get the same rows here.
        public XmlDiffView(bool simpleView, SmartAttributeComparison comparison)
        {
            _comparison = comparison;
        }

        // Applies the diffgram to the source; false when the diffgram does not fit the source
        // (an element it names is missing or a value it replaces differs).
        public bool Load(XmlReader source, XmlReader diffgram)
        {
            _rows.Clear();
            XmlDocument document = new XmlDocument();
            document.Load(source);
            XmlDocument changes = new XmlDocument();
            changes.Load(diffgram);
            if (changes.DocumentElement == null || changes.DocumentElement.Name != "xmldiff")
                return false;
            return Apply(document, changes.DocumentElement, "");
        }

        private bool Apply(XmlNode target, XmlElement entry, string path)
        {
            Dictionary<string, XmlElement> children = XmlDiff.KeyedChildren(target);
            XmlElement element = target as XmlElement;
            string id = element != null && element.HasAttribute("ID") ? element.GetAttribute("ID") : null;
            foreach (XmlElement change in entry.SelectNodes("*[name() != 'node']"))
            {
                Row row = new Row();
                row.Path = path;
                row.Element = target.LocalName;
                row.Id = id;
                if (change.Name == "attr" || change.Name == "text")
                {
                    if (element == null)
                        return false;
                    row.Old = change.HasAttribute("old") ? change.GetAttribute("old") : null;
                    row.New = change.HasAttribute("new") ? change.GetAttribute("new") : null;
                    row.Colour = row.Old == null ? "yellow" : row.New == null ? "red" : "lightgreen";
                }
                if (change.Name == "attr")
                {
                    row.Attribute = change.GetAttribute("name");
                    XmlAttribute current = element.GetAttributeNode(row.Attribute);
                    if ((current == null) != (row.Old == null) || (current != null && current.Value != row.Old))
                        return false;
                    if (row.New == null)
                        element.RemoveAttribute(row.Attribute);
                    else
                        element.SetAttribute(row.Attribute, row.New);
                }
                else if (change.Name == "text")
                {
                    if (XmlDiff.Text(element) != row.Old)
                        return false;
                    foreach (XmlNode text in element.SelectNodes("text()"))
                        element.RemoveChild(text);
                    element.AppendChild(element.OwnerDocument.CreateTextNode(row.New));
                }
                else if (change.Name == "add")
                {
                    XmlDocument owner = target as XmlDocument ?? target.OwnerDocument;
                    XmlNode added = target.AppendChild(owner.ImportNode(change.SelectSingleNode("*"), true));
                    row.New = added.OuterXml;
                    row.Colour = "yellow";
                }
                else if (change.Name == "remove")
                {
                    XmlElement removed;
                    if (!children.TryGetValue(KeyOf(change), out removed))
                        return false;
                    target.RemoveChild(removed);
                    row.Old = removed.OuterXml;
                    row.Colour = "red";
                }
                _rows.Add(row);
            }
            foreach (XmlElement node in entry.SelectNodes("node"))
            {
                XmlElement child;
                if (!children.TryGetValue(KeyOf(node), out child))
                    return false;
                string label = node.GetAttribute("name");
                if (node.HasAttribute("id"))
                    label += "[ID=" + node.GetAttribute("id") + "]";
                if (node.GetAttribute("n") != "1")
                    label += "[" + node.GetAttribute("n") + "]";
                if (!Apply(child, node, path + "/" + label))
                    return false;
            }
            return true;
        }

        private static string KeyOf(XmlElement change)
        {
            return XmlDiff.Key(change.GetAttribute("name"), change.GetAttribute("id"), int.Parse(change.GetAttribute("n")));
        }

        // Writes one header row per element with shown changes, then one row per change:
        // removed (red), added (yellow), changed (light green) with the old value left and the new right.
        public void GetHtml(TextWriter htmlOutput)
        {
            string lastPath = null;
            foreach (Row row in _rows)
            {
                if (row.Attribute != null && row.Old != null && row.New != null
                    && _comparison(row.Element, row.Attribute, row.Old, row.New, row.Id))
                    continue;
                if (row.Path != lastPath)
                {
                    htmlOutput.WriteLine("<tr><td colspan='2'><b>" + WebUtility.HtmlEncode(row.Path.Length == 0 ? "/" : row.Path) + "</b></td></tr>");
                    lastPath = row.Path;
                }
                htmlOutput.WriteLine("<tr>" + Cell(row, row.Old) + Cell(row, row.New) + "</tr>");
            }
        }

        private static string Cell(Row row, string value)
        {
            if (value == null)
                return "<td></td>";
            if (row.Attribute != null)
                value = row.Attribute + "=\"" + value + "\"";
            return "<td style='background-color: " + row.Colour + "'>" + WebUtility.HtmlEncode(value) + "</td>";
        }
    }
}
