namespace PMANCTRLLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The control's events as .NET events, one for each member of _DPManCtrlEvents.
    /// </summary>
    [ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DPManCtrlEvents_Event
    {
        event _DPManCtrlEvents_CommandCompleteEventHandler CommandComplete;
        event _DPManCtrlEvents_TraceEventHandler Trace;
        event _DPManCtrlEvents_TransferProgressEventHandler TransferProgress;
    }
}
