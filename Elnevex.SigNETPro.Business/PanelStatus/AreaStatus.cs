/*
 * Groups an area's active value, status, description and number as private strings.
 */
namespace Elnevex.SigNETPro.Business.PanelStatus
{
    class AreaStatus
    {
        private string _active;
        private string _status;
        private string _description;
        private string _areaNum;
        public AreaStatus()
        {
        }
    }
}
