/*
 * Receives the three _DPManCtrlEvents callbacks and forwards each one to the delegate held in its
 * matching public field, doing nothing when that field is null. The constructor only clears the
 * fields, so callers assign the delegates afterwards.
 */
namespace PMANCTRLLib
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Hidden from type library browsing, and ClassInterfaceType.None generates no class interface,
    /// so COM clients reach the object only through _DPManCtrlEvents.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DPManCtrlEvents_SinkHelper : _DPManCtrlEvents
    {
        public _DPManCtrlEvents_CommandCompleteEventHandler m_CommandCompleteDelegate;
        public _DPManCtrlEvents_TraceEventHandler m_TraceDelegate;
        public _DPManCtrlEvents_TransferProgressEventHandler m_TransferProgressDelegate;
        /// <summary>
        /// Starts at zero, and nothing in this class reads or changes it afterwards.
        /// </summary>
        public int m_dwCookie;

        internal _DPManCtrlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_CommandCompleteDelegate = null;
            this.m_TraceDelegate = null;
            this.m_TransferProgressDelegate = null;
        }

        public void CommandComplete(ref string a)
        {
            if (this.m_CommandCompleteDelegate != null)
            {
                // Because a is passed by reference, a handler can replace the string, and the new
                // value flows back to whoever called CommandComplete.
                this.m_CommandCompleteDelegate(ref a);
            }
        }

        public void Trace(string a)
        {
            if (this.m_TraceDelegate != null)
            {
                this.m_TraceDelegate(a);
            }
        }

        public void TransferProgress(int a, int b)
        {
            if (this.m_TransferProgressDelegate != null)
            {
                this.m_TransferProgressDelegate(a, b);
            }
        }
    }
}
