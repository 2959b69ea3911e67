/*
 * Hosts a COM control in a Windows Forms window and passes its command-completion, trace and
 * transfer-progress callbacks on to .NET subscribers. Each callback has its own delegate type and
 * a small argument class whose public fields carry the values unchanged. The internal Raise
 * methods are the only way these events fire.
 */
using System;
using System.Windows.Forms;
namespace AxPMANCTRLLib
{
    public delegate void _DPManCtrlEvents_CommandCompleteEventHandler(object sender, _DPManCtrlEvents_CommandCompleteEvent e);
    public delegate void _DPManCtrlEvents_TraceEventHandler(object sender, _DPManCtrlEvents_TraceEvent e);
    public delegate void _DPManCtrlEvents_TransferProgressEventHandler(object sender, _DPManCtrlEvents_TransferProgressEvent e);

    /// <summary>
    /// Windows Forms host of the panel's ActiveX control; the control's events reach it through
    /// AxPManCtrlEventMulticaster and are raised again as .NET events.
    /// </summary>
    [AxHost.Clsid("{0d5a1ef1-18fa-4686-aedb-62aa9ab0adf2}")]
    public class AxPManCtrl : AxHost
    {
        public event _DPManCtrlEvents_CommandCompleteEventHandler CommandComplete;
        public event _DPManCtrlEvents_TraceEventHandler Trace;
        public event _DPManCtrlEvents_TransferProgressEventHandler TransferProgress;

        /// <summary>
        /// Passes the same class id as the Clsid attribute, so the host creates that COM control.
        /// </summary>
        public AxPManCtrl() : base("0d5a1ef1-18fa-4686-aedb-62aa9ab0adf2")
        {
        }

        /// <summary>
        /// Calls the subscribers synchronously on whatever thread calls this method. With no
        /// subscriber attached, the call returns and the result is dropped.
        /// </summary>
        internal void RaiseOnCommandComplete(object sender, _DPManCtrlEvents_CommandCompleteEvent e)
        {
            if (CommandComplete != null)
            {
                CommandComplete(sender, e);
            }
        }

        /// <summary>
        /// Works like RaiseOnCommandComplete. A trace message that arrives while no handler is
        /// attached is lost.
        /// </summary>
        internal void RaiseOnTrace(object sender, _DPManCtrlEvents_TraceEvent e)
        {
            if (Trace != null)
            {
                Trace(sender, e);
            }
        }

        /// <summary>
        /// Works like RaiseOnCommandComplete. Position and total are passed on without checking
        /// that position lies within total.
        /// </summary>
        internal void RaiseOnTransferProgress(object sender, _DPManCtrlEvents_TransferProgressEvent e)
        {
            if (TransferProgress != null)
            {
                TransferProgress(sender, e);
            }
        }
    }

    public class _DPManCtrlEvents_CommandCompleteEvent
    {
        public string resultData;

        public _DPManCtrlEvents_CommandCompleteEvent(string resultData)
        {
            this.resultData = resultData;
        }
    }

    public class _DPManCtrlEvents_TraceEvent
    {
        public string msg;

        public _DPManCtrlEvents_TraceEvent(string msg)
        {
            this.msg = msg;
        }
    }

    public class _DPManCtrlEvents_TransferProgressEvent
    {
        public int position;
        public int total;

        public _DPManCtrlEvents_TransferProgressEvent(int position, int total)
        {
            this.position = position;
            this.total = total;
        }
    }
}
