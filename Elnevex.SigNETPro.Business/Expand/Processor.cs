/*
 * Decodes a hex data string into an HTML table of labelled bits by passing it along a chain of
 * Processor objects. ProcessRequest wraps an XmlBitMap into XmlBitMapEventArgs and hands it to
 * OnXmlBitMap. A processor whose Element, SubElement and Attribute match renders one row per
 * description added with AddBitMap and sends the table to its SetHtml delegate. Otherwise it
 * clears its own output and forwards the args to its Successor. Each processor needs its delegate
 * set through SetHtmlDelegate, and its descriptions added, before a request reaches it.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Elnevex.SigNETPro.Business.Expand
{    
    public class Processor
    {

        #region fields
        /// <summary>
        /// Next processor in the chain; when it is null, unmatched args stop here and no output is
        /// sent.
        /// </summary>
        protected Processor successor;
        /// <summary>
        /// Output callback set by SetHtmlDelegate; each link uses its own, and it receives either
        /// the table or an empty string.
        /// </summary>
        private SetHtml _setHtml;
        /// <summary>
        /// Second way to match an attribute: one non-digit, then digits, then ATTRIB; it is used
        /// only when the first character also equals that of the configured attribute.
        /// </summary>
        private Regex _regex;
        private string _element;
        private string _subElement;
        private string _attribute;
        /// <summary>
        /// Descriptions in bit order: the first added labels bit 0 of the rightmost hex byte, the
        /// ninth labels bit 0 of the byte to its left, and so on.
        /// </summary>
        private List<string> _bitMap;
        
        #endregion



        #region delegate binding and events

        public delegate void SetHtml(string html);

        public void SetHtmlDelegate(SetHtml method)
        {
            _setHtml = method;
        }


        /// <summary>
        /// Successors are reached through this virtual entry point, so an override in a subclass
        /// also changes how forwarded args are handled.
        /// </summary>
        public virtual void OnXmlBitMap(XmlBitMapEventArgs e)
        {

            XmlBitMap(e);
        }        


        #endregion





        #region function
        private void XmlBitMap(XmlBitMapEventArgs e)
        {
            string data = string.Empty; 
            int index = 0;
            int byteIndex = 0;
            int bitIndex = 1;
            byte byteValue = 0;
            string value = string.Empty;

            //element/subElement/attribute matches, then do the parsing and display it.
            if (e.Element == Element && e.SubElement == _subElement)
            {
                // Example: a configured A1ATTRIB accepts A7ATTRIB, since both start with A and the
                // incoming name fits the regex. An empty incoming attribute throws here, and
                // ProcessRequest turns that into empty output.
                if (e.Attribute == _attribute || (e.Attribute[0] == _attribute[0] && _regex.IsMatch(e.Attribute)))
                {
                    // Short data is left padded to a quarter of the description count plus two
                    // digits, so every byte the loop reads exists; with 16 descriptions, data 5
                    // becomes 000005.
                    if (e.Data.Length < _bitMap.Count / 4)
                    {
                        value = e.Data.PadLeft(_bitMap.Count / 4 + 2, '0');
                    }
                    else
                    {
                        // Otherwise only a single digit needs padding, so that the first
                        // two-character read is valid.
                        value = e.Data.PadLeft(2, '0');
                    }

                    // Bytes are read from the right: index points at the last digit, so the first
                    // byte is the last two digits, for example 05 from 000005.
                    index = value.Length - 1;                    
                    byteValue = Convert.ToByte(value.Substring(index - 1, 2), 16);
                    
                    data += "<table style=\"width:100%;\">";

                    foreach (string desc in _bitMap)
                    {
                        data += "<tr><td style=\"width:30%;\"></td>";
                        data += "<td style=\"width:70%;\">";
                        data += desc;

                        // bitIndex runs 1, 2, 4 up to 128, so a description shows 1 when its bit
                        // in the current byte is set.
                        if ((byteValue & bitIndex) > 0)
                        {
                            data += "1";
                        }
                        else
                        {
                            data += "0";
                        }
                        data += "</td></tr>";

                        bitIndex <<= 1;
                        byteIndex++;

                        // After eight descriptions, the byte two digits further left is loaded; in
                        // 000005 that is 00 at index 3, then 00 at index 1. Once index reaches 0
                        // or below, every later description shows 0.
                        if(byteIndex == 8)
                        {
                            byteIndex = 0;
                            index-=2;
                            bitIndex = 1;
                            byteValue = index > 0 ? Convert.ToByte(value.Substring(index - 1, 2), 16) : (byte)0;
                        }
                    }

                    data += "</table>";

                    _setHtml(data);
                    return;
                }
            }

            // No match: this processor's output is cleared before the args pass on, so only the
            // matching link shows a table.
            if (successor != null)
            {
                _setHtml("");
                successor.OnXmlBitMap(e);
            }
        }


        #endregion



        #region events
        public void ProcessRequest(XmlBitMap xmlBitMap)
        {
            try
            {
                // Exceptions from any link, such as non-hex data failing Convert.ToByte, reach
                // this catch and leave this processor's output empty.
                OnXmlBitMap(new XmlBitMapEventArgs(xmlBitMap.Element,
                                           xmlBitMap.SubElement,
                                           xmlBitMap.Attribute,
                                           xmlBitMap.Data));
            }
            catch (Exception)
            {
                _setHtml(string.Empty);

            }
        }

        #endregion



        #region propeties
        /// <summary>
        /// set successor
        /// </summary>
        public Processor Successor
        {
            set { successor = value; }
        }        

        public string Element
        {
            get { return _element; }
            set { _element = value; }
        }

        public string SubElement
        {
            get { return _subElement; }
            set { _subElement = value; }
        }

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        #endregion



        #region constructor
        /// <summary>
        /// Starts with no descriptions, so a match before any AddBitMap call renders an empty
        /// table.
        /// </summary>
        public Processor()
        {
            _bitMap = new List<string>();
            _regex = new Regex("^\\D\\d+ATTRIB$");
        }

        public void AddBitMap(string val)
        {
            _bitMap.Add(val);
        }
        #endregion

    }

    /// <summary>
    /// Request input for ProcessRequest: the names to match plus the hex data string.
    /// </summary>
    public class XmlBitMap
    {

        #region Fields
        /// <summary>
        /// element
        /// </summary>
        private string _element;

        /// <summary>
        /// subElement
        /// </summary>
        private string _subElement;

        /// <summary>
        /// attribute
        /// </summary>
        private string _attribute;

        /// <summary>
        /// data
        /// </summary>
        private string _data;
        #endregion



        #region Contructor
        /// <summary>
        /// Holds all neccessary information required to carry out the replacement of the current element, subElement and attribute as deen in the XML,
        /// with more useful info to then be displayed as a message in the activity log.
        /// </summary> 
        /// <param name="element">element</param>
        /// <param name="subElement">subElement</param>
        /// <param name="attribute">attribute</param>
        /// <param name="data">data</param>
        public XmlBitMap(string element, string subElement, string attribute, string data)
        {
            _element = element;
            _subElement = subElement;            
            _attribute = attribute;
            _data = data;         
        }
        #endregion

        #region Propeties


       public string Element
        {
            get { return _element; }
            set { _element = value; }
        }

        public string SubElement
        {
            get { return _subElement; }
            set { _subElement = value; }
        }

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        #endregion
    }

    /// <summary>
    /// Carries the same four values as XmlBitMap and is passed unchanged from link to link.
    /// </summary>
    public class XmlBitMapEventArgs : EventArgs
    {

        #region Fields
        /// <summary>
        /// element
        /// </summary>
        private string _element;

        /// <summary>
        /// subElement
        /// </summary>
        private string _subElement;

        /// <summary>
        /// attribute
        /// </summary>
        private string _attribute;

        /// <summary>
        /// data
        /// </summary>
        private string _data;
        #endregion


        #region Contructor
        /// <summary>
        /// Holds all neccessary information required to carry out the replacement of the current element, subElement and attribute as deen in the XML,
        /// with more useful info to then be displayed as a message in the activity log.
        /// </summary> 
        /// <param name="element">element</param>
        /// <param name="subElement">subElement</param>
        /// <param name="attribute">attribute</param>
        /// <param name="data">data</param>
        public XmlBitMapEventArgs(string element, string subElement, string attribute, string data)
        {
            _element = element;
            _subElement = subElement;
            _attribute = attribute;
            _data = data;
        }
        #endregion
 
        #region Propeties


        public string Element
        {
            get { return _element; }
            set { _element = value; }
        }

        public string SubElement
        {
            get { return _subElement; }
            set { _subElement = value; }
        }

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        #endregion
    }        
}
