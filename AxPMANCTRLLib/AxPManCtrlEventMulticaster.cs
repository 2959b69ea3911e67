/*
 * Receives COM event callbacks and re-raises each on the owning AxPManCtrl, wrapping the arguments
 * in an event-args object with the parent as sender.
 */
using System.Runtime.InteropServices;
namespace AxPMANCTRLLib
{
    [ClassInterface(ClassInterfaceType.None)]
    public class AxPManCtrlEventMulticaster : PMANCTRLLib._DPManCtrlEvents
    {
        private AxPManCtrl parent;

        public AxPManCtrlEventMulticaster(AxPManCtrl parent)
        {
            this.parent = parent;
        }

        public virtual void CommandComplete(ref string resultData)
        {
            _DPManCtrlEvents_CommandCompleteEvent e = new _DPManCtrlEvents_CommandCompleteEvent(resultData);
            parent.RaiseOnCommandComplete(parent, e);
            // Copies the value back through the ref parameter, so a handler that changed
            // e.resultData returns it to the COM caller.
            resultData = e.resultData;
        }

        public virtual void Trace(string msg)
        {
            _DPManCtrlEvents_TraceEvent e = new _DPManCtrlEvents_TraceEvent(msg);
            parent.RaiseOnTrace(parent, e);
        }

        public virtual void TransferProgress(int position, int total)
        {
            _DPManCtrlEvents_TransferProgressEvent e = new _DPManCtrlEvents_TransferProgressEvent(position, total);
            parent.RaiseOnTransferProgress(parent, e);
        }
    }
}
