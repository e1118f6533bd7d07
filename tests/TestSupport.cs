/*
 * Test helpers: a loopback HTTP server whose answers each test chooses, and a reflection call for
 * non-public instance methods.
 */
namespace SocialMediaStream.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers every request with answer(request, body).
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalServer(Func<HttpListenerRequest, string, string> answer)
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is then
            // released and given to the HttpListener.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Requests are served one at a time on a background task; once Dispose closes the
            // listener, the pending GetContext throws and the loop ends.
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    var context = _listener.GetContext();
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    using (var writer = new StreamWriter(context.Response.OutputStream))
                    {
                        writer.Write(answer(context.Request, body));
                    }
                }
            });
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// Calls the private members that the sign-in window and the providers' own loops call.
    /// </summary>
    public static class Private
    {
        public static object Call(object target, string method, params object[] arguments)
        {
            // Only non-public instance methods are found; an unknown name makes GetMethod return
            // null, and exceptions thrown by the method arrive wrapped in
            // TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
        }
    }
}
