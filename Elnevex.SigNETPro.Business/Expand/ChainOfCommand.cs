/*
 * Builds a single shared chain of processors from XML bitmap definitions and runs expansion
 * requests through it. Init, called once from the private constructor, links each processor to the
 * next and gives each a delegate back to SetHtml. FindAndExpand wraps its arguments in an
 * XmlBitMap and hands it to the head of the chain. Results come back through that delegate into
 * _html, which callers then read from Html.
 */
using System;
using System.Collections.Generic;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.Business.Expand
{
    internal class ChainOfCommand
    {
        #region methods and variables

        private static volatile ChainOfCommand _instance;
        List<Processor> theChain;

        public static ChainOfCommand Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock makes only one thread construct the
                    // instance.
                    lock (_syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ChainOfCommand();

                        }

                    }
                }

                return _instance;
            }

        }

        /// <summary>
        /// Shared by all callers of the singleton and holds the result of the most recent request.
        /// </summary>
        private string _html;
        public string Html
        {
            get { return _html; }
        }

        private ChainOfCommand()
        {
            Init();
        }

        public void SetHtml(string html)
        {
            this._html = html;
        }

        public void Init()
        {
            try
            {
                XmlBitMapParser parser = new XmlBitMapParser();

                theChain = parser.GetBitMapsFromXml();

                // The loop stops one short, so with three processors it links 0 to 1 and 1 to 2,
                // and the last one gets no successor.
                for (int x = 0; x < theChain.Count - 1; x++)
                {
                    this.theChain[x].Successor = theChain[x + 1];
                }

                for (int x = 0; x < theChain.Count; x++)
                {
                    this.theChain[x].SetHtmlDelegate(new Processor.SetHtml(SetHtml));
                }

               

            }
            catch(Exception ex)
            {
                // If the parser throws, theChain stays unset, and later requests fail into the
                // catch in FindAndExpand.
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ChainOfCommand.Init error " + ex.ToString());
            }
            
        }

        public void FindAndExpand(string element, string subElement, string attribute, string data)
        {
            try
            {
                XmlBitMap bitMap = new XmlBitMap(element, subElement, attribute, data);

                // With an empty or unset chain this throws, and the catch below handles it.
                this.theChain[0].ProcessRequest(bitMap);



            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ChainOfCommand.Init error " + ex.ToString());
                // Cleared so that Html does not return an earlier request's result after a
                // failure.
                _html = string.Empty;
            }

        }

        #endregion

        #region instance variables
        private static object _syncLock = new Object();
        #endregion
    }
}
