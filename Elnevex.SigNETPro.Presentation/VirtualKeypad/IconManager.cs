/*
 * Builds a fixed lookup of two bitmap icons, keyed "door" and "arrow", once at construction, and
 * returns them by key. Each icon pairs a width and height constant with a byte table. An unknown
 * key yields null rather than an exception, and any failure is logged rather than passed to the
 * caller.
 */
using System;
using System.Collections.Generic;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    class IconManager
    {
        private const int ICON_EXIT_DOOR_WIDTH = 0x01;
        private const int ICON_EXIT_DOOR_HEIGHT = 0x16;
        private const int ICON_EXIT_ARROW_WIDTH = 0x02;
        private const int ICON_EXIT_ARROW_HEIGHT = 0x08;
        
        // Collection of icons that displayed within the keypad LCD area
        private Dictionary<string, Icon> _iconCollection;

        // Default constructor
        public IconManager()
        {
            init();
        }

        // Initialise supported icon collection
        private void init()
        {
            try
            {
                // The dictionary is created before anything is added, so if an Add throws (for
                // example on a duplicate key) it is left partly filled but not null, and GetIcon
                // still works.
                _iconCollection = new Dictionary<string, Icon>();

                Icon icon = new Icon(ICON_EXIT_DOOR_WIDTH, ICON_EXIT_DOOR_HEIGHT,
                    new byte[] { 0xc0, 0xf0, 0xfc, 0xfe, 0xbe, 0xbe, 0x9e, 0x9e, 0x9e, 0x9e, 0x9e, 0x9e, 0xbe, 0x9e, 0x9e, 0x9e, 0x5e, 0x5e, 0x32, 0x30, 0x10, 0x10});
                _iconCollection.Add("door", icon);
                icon = new Icon(ICON_EXIT_ARROW_WIDTH, ICON_EXIT_ARROW_HEIGHT,
                    new byte[] { 0x01, 0xE0, 0x00, 0x78, 0x00, 0x1E, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x1E, 0x00, 0x78, 0x01, 0xE0 });
                _iconCollection.Add("arrow", icon);
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "IconManager.init " + ex.Message.ToString());
            }
        }

        // Retrieves icon from within the collection
        public Icon GetIcon(string key)
        {
            try
            {
                Icon icon;

                // A null key makes TryGetValue throw ArgumentNullException, which the catch turns
                // into a logged error and a null result.
                if (_iconCollection.TryGetValue(key, out icon))
                {
                    return icon;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "IconManager.GetIcon " + ex.Message.ToString());
                return null;
            }
        }
    }
}
