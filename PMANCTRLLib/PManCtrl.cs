namespace PMANCTRLLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the control: its dispatch interface together with its events.
    /// </summary>
    [ComImport, Guid("105BD9F0-7896-444B-AA50-C34133EA0269"), CoClass(typeof(PManCtrlClass))]
    public interface PManCtrl : _DPManCtrl, _DPManCtrlEvents_Event
    {
    }
}
