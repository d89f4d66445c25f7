/*
 * Runs a local HTTP server that answers every request with status 401 and an XML error body. It
 * then calls EMSWrapper's feature lookup against that server and checks three things: the refusal
 * comes back both as the out status and as an EMSException with the same status, and the request
 * was a GET on the versioned feature path.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ValmevexWrappers.Http.Resource;
using ValmevexWrappers.Util.ExceptionHandling;
using Xunit;

namespace AddIns.Tests
{
    // Stand-in for the licence back-office (entitlement) server: it answers every request with a
    // refusal (401), whatever the token or the call. It listens where App.config's httpPath points.
    internal sealed class RefusingEmsServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string LastRequest;

        public RefusingEmsServer()
        {
            listener.Prefixes.Add("http://127.0.0.1:47613/ems/");
            listener.Start();
            // Requests are served on a background thread so the test thread is free to call the
            // wrapper, and the thread does not keep the process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the loop and the
                // thread.
                try { context = listener.GetContext(); } catch { return; }
                // Only the latest method and path are kept; each request overwrites them.
                LastRequest = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                byte[] body = Encoding.UTF8.GetBytes("<error><code>401</code><message>Not authorized</message></error>");
                context.Response.StatusCode = 401;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class EmsWrapperTests
    {
        [Fact]
        public void FeatureLookupReachesTheServerAndIsRefused()
        {
            using (RefusingEmsServer server = new RefusingEmsServer())
            {
                EMSWrapper<string> wrapper = new EMSWrapper<string>();
                string status = null;

                EMSException e = Assert.Throws<EMSException>(() => wrapper.getFeatureUsingfeatureId2_9(new EMSToken("no-session"), 42, out status));

                Assert.Equal("401", status);
                Assert.Equal("401", e.Status);
                Assert.Equal("GET /ems/v2_9/ws/feature/42.ws", server.LastRequest);
            }
        }
    }
}
