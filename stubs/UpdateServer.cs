// Stand-in for the maker's update server (a server that can't be had). Whoever runs it hands it
// the address to answer on (a loopback URL such as the program's PublicAPI), the latest version
// and the zip that holds the installer. It answers GET <address>version with that version and the
// download URL as JSON, and GET <address>download with the zip.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SketchmanStudio.ISV.PublicApi
{
    public class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string address;
        private readonly string version;
        private readonly string zipPath;

        public UpdateServer(string address, string version, string zipPath)
        {
            this.address = address.TrimEnd('/') + "/";
            this.version = version;
            this.zipPath = zipPath;
            listener.Prefixes.Add(this.address);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                    byte[] body;
                    if (path.EndsWith("/version"))
                    {
                        response.ContentType = "application/json";
                        body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new UpdateInfo { version = version, downloadUrl = address + "download" }));
                    }
                    else if (path.EndsWith("/download"))
                    {
                        response.ContentType = "application/zip";
                        body = File.ReadAllBytes(zipPath);
                    }
                    else
                    {
                        response.StatusCode = 404;
                        body = new byte[0];
                    }
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
