using System;
using System.Threading;

namespace NASA.PROCNASA.BackgroundTask
{
    /// <summary>
    /// Raises GralCallBack on the thread that created the callback, and waits for it, so that a
    /// worker's steps reach that thread in order.
    /// </summary>
    public class CLS_BackgroundCallBack
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();

        public event EventHandler<CLS_BackgroundResponse> GralCallBack;

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            CLS_BackgroundResponse response = new CLS_BackgroundResponse { Response = info };
            context.Send(state => GralCallBack?.Invoke(this, response), null);
        }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponseInfo Response { get; set; }
    }

    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public int IntValue { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
        public string MssgError { get; set; }
    }
}
