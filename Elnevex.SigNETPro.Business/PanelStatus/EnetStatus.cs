/*
 * Holds a panel's Ethernet status as private strings: overall status, nodes online and offline,
 * switch ID error, transaction statistics, end nodes and attributes.
 */
using Elnevex.SigNETPro.Business.ClientServerComms;

namespace Elnevex.SigNETPro.Business.PanelStatus
{
    class EnetStatus
    {
        private string _status;
        private string _nodesOnline1, _nodesOffline1, _nodesOnline2, _nodesOffline2, _nodesOffline;
        private string _switchIDError;
        private string _statsTps;
        private string _statstpsFailed;
        private string _statsTotalFailed;
        private string _endNode1, _endNode2;
        private string _attributes;
    }
}
