using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Foundation.Core
{
    /// <summary>
    /// The web pages of the account and the store (sign-up confirmation, web login, trial
    /// verification, purchase) send the browser back to RedirectUri with the user's id and session;
    /// this listens on that loopback address and hands them on through WebLoginRedirect.
    /// </summary>
    public class LoopbackController
    {
        private readonly object _lock = new object();
        private Task _receiving;

        public LoopbackController()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            RedirectUri = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
        }

        public string RedirectUri { get; }

        public event Action<ResponseUrlModel> WebLoginRedirect;

        /// <summary>
        /// Waits for one redirect. A call while a wait is open joins it.
        /// </summary>
        public Task ReceiveCodeAsync()
        {
            lock (_lock)
            {
                if (_receiving == null || _receiving.IsCompleted)
                    _receiving = ReceiveAsync();
                return _receiving;
            }
        }

        private async Task ReceiveAsync()
        {
            ResponseUrlModel model;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(RedirectUri);
                listener.Start();
                var context = await listener.GetContextAsync();
                model = new ResponseUrlModel
                {
                    UserId = context.Request.QueryString["userid"],
                    Session = context.Request.QueryString["session"]
                };
                var page = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body><p>You can close this page and return to the app.</p></body></html>");
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(page);
                context.Response.Close();
            }
            WebLoginRedirect?.Invoke(model);
        }
    }

    /// <summary>
    /// The user id and session that a redirect to the loopback address carries.
    /// </summary>
    public class ResponseUrlModel
    {
        public string UserId { get; set; }

        public string Session { get; set; }
    }
}
