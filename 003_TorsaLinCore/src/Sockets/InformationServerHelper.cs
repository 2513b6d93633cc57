/*
 * Wraps an HttpServerHelper on the prefix given to Init, so Init must come before Start. A second
 * Start returns early while the helper exists, and Stop leaves the helper in place, so Start after
 * Stop does not restart it.
 */
using System.Net;
using TorsaLin.Utilities;
using TorsaLin.Utilities.BaseSocket;

namespace TorsaLin.Core.Sockets
{
    public class InformationServerHelper
    {
        private string _prefix;
        HttpServerHelper _helper;
        public void Init(string prefix)
        {
            _prefix = prefix;
        }

        public void Start()
        {
            if (_helper != null) return;
            _helper = new HttpServerHelper();
            _helper.Init(CallBack);
            _helper.Start(_prefix);
        }

        public void Stop()
        {
            if (_helper !=null)
                _helper.Stop();
        }


        private void CallBack(HttpListenerContext context)
        {
        }
    }
}
