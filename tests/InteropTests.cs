/*
 * Checks both event paths of the ActiveX wrapper types: AxPManCtrlEventMulticaster raising
 * CommandComplete on an AxPManCtrl, and _DPManCtrlEvents_SinkHelper handing each callback to its
 * delegate field.
 */
using AxPMANCTRLLib;
using PMANCTRLLib;
using Xunit;

namespace Tests
{
    public class InteropTests
    {
        [Fact]
        public void CommandCompleteReachesAxHandlerAndCarriesItsChangeBack()
        {
            AxPManCtrl ax = new AxPManCtrl();
            string seen = null;
            ax.CommandComplete += (sender, e) => { seen = e.resultData; e.resultData = "<RESULT ID=\"0\"/>"; };
            string data = "<RKD/>";
            // CommandComplete takes data by ref. The handler sees "<RKD/>" through e.resultData,
            // and whatever it writes back into resultData is in data after the call.
            new AxPManCtrlEventMulticaster(ax).CommandComplete(ref data);
            Assert.Equal("<RKD/>", seen);
            Assert.Equal("<RESULT ID=\"0\"/>", data);
        }

        [Fact]
        public void SinkHelperForwardsEachCallbackAndDropsOneWithoutDelegate()
        {
            _DPManCtrlEvents_SinkHelper sink = new _DPManCtrlEvents_SinkHelper();
            string data = "in";
            // No delegate is assigned yet, so these three calls must return without throwing and
            // leave data as "in". The later "in-out" shows only the second CommandComplete changed
            // it.
            sink.CommandComplete(ref data);
            sink.Trace("dropped");
            sink.TransferProgress(1, 2);
            string trace = null;
            int position = 0, total = 0;
            sink.m_CommandCompleteDelegate = (ref string a) => a = a + "-out";
            sink.m_TraceDelegate = msg => trace = msg;
            sink.m_TransferProgressDelegate = (p, t) => { position = p; total = t; };
            sink.CommandComplete(ref data);
            sink.Trace("line");
            sink.TransferProgress(3, 9);
            Assert.Equal("in-out", data);
            Assert.Equal("line", trace);
            Assert.Equal(3, position);
            Assert.Equal(9, total);
        }
    }
}
