/*
 * Exception for ymodem transfers whose Message comes from its own message field rather than from
 * the base class. The string constructor expects a reply that contains XML. It cuts the text from
 * the first '<' to the last '>', loads it, reads the ID attribute of the first RESULT element into
 * code and picks a fixed text for that code. Codes without a case keep their number but get a
 * generic text. If any of these steps throws, the message becomes the raw input followed by a note
 * that it is not valid XML.
 */
using System;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    internal class ymodemException : Exception
    {
        public string message;
        public int code;

        public override string Message
        {
            get { return message; }
        }

        public ymodemException()
        {
            message = "1 ymodemException occurred.";
        }

        /// <summary>
        /// The inner exception is passed to the base class, and the text is also copied into
        /// message because Message reads only that field.
        /// </summary>
        public ymodemException(string message_, Exception inner) : base(message_, inner)
        {
            message = message_;
        }

        public ymodemException(string yEx)
        {
            try
            {
                // A string without '<' makes IndexOf return -1, so Remove throws and control goes
                // to the catch; a null string ends there too. Example: "OK<R><RESULT
                // ID="2021"/></R>xx" is cut to "<R><RESULT ID="2021"/></R>" by this line and the
                // trim below, and code 2021 gives "bad password provided".
                string xmlString = yEx.Remove(0, yEx.IndexOf('<'));
                int pos = xmlString.LastIndexOf('>');
                xmlString = xmlString.Remove(pos + 1, xmlString.Length - pos - 1);
                System.Xml.XmlDataDocument xd = new System.Xml.XmlDataDocument();
                xd.LoadXml(xmlString);
                // If there is no RESULT element, Item(0) is null and the next line throws; a
                // non-numeric ID makes int.Parse throw and leaves code at 0.
                System.Xml.XmlNodeList elemList = xd.GetElementsByTagName("RESULT");
                code = int.Parse(elemList.Item(0).Attributes["ID"].Value);
                switch (code)
                {
                    case 0:
                        message = "RESULT ok";
                        break;
                    case 1005:
                        message = "socket connection lost";
                        break;
                    case 1006:
                        message = "socket connection closed";
                        break;
                    case 1007:
                        message = "modem carrier lost";
                        break;
                    case 1008:
                        message = "command times out";
                        break;
                    case 1009:
                        message = "could not allocate memory";
                        break;
                    case 1010:
                        message = "could not decompress";
                        break;
                    case 1011:
                        message = "received wrong decompressed size";
                        break;
                    case 1013:
                        message = "file reception failed (at PC side)";
                        break;
                    case 2001:
                        message = "panel not in engineer mode";
                        break;
                    case 2009:
                        message = "could not allocate memory";
                        break;
                    case 2019:
                        message = "SigNETpro access is disabled at controller";
                        break;
                    case 2020:
                        message = "engineer access not allowed at controller";
                        break;
                    case 2021:
                        message = "bad password provided";
                        break;
                    case 2022:
                        message = "Mode is 1 and already in engineer mode";
                        break;
                    case 2023:
                        message = "Mode is 0 and unable to exit engineer mode due to faults and tampers present";
                        break;
                    case 2024:
                        message = "Mode is 0 and not in engineer mode";
                        break;
                    case 2032:
                        message = "file transmission failed (at controller side)";
                        break;
                    default:
                        message = "ymodemError occurred"; 
                        break;
                }
            }
            catch
            {
                message = yEx + "   IS a WRONG XML String";
            }
        }

    }
}
