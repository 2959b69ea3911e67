/*
 * Concrete entity of type GENERIC that has no super uid.
 */
using System;

namespace Elnevex.SigNETPro.Business.Entity
{
    public class Generic : Entity
    {
        public Generic()
        {
            Type = entityType.GENERIC;
        }

        public Generic( int uid, int parentUid, String id, String description, String icon, String background,
                      int iconX, int iconY, int iconWidth, int iconHeight, entityType type, bool deleted, 
                      int ServiceCompanyID)
            : base( uid, parentUid, id, description, icon, background, 
                    iconX, iconY, iconWidth, iconHeight, type, deleted )
        {
            // The type argument is overridden, so a Generic is GENERIC after either constructor.
            Type = entityType.GENERIC;
        }

        /// <summary>
        /// The value is discarded, and GetSuperUid returns 0 every time.
        /// </summary>
        public override void SetSuperUid(int val)
        {   
        }

        public override int GetSuperUid()
        {
            return 0;
        }
    }
}
