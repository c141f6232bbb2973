// Stand-in for the CDN that GameConfig names, not the CDN: a static file server that answers GET
// by the URL's path, also in the full-URL form that a proxy receives, so the program reaches it
// through the http_proxy setting with GameConfig's URLs unchanged.
// Usage: Cdn <root folder> <port>; it serves until it is stopped.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class CdnServer : IDisposable
{
    private readonly HttpListener m_kListener = new HttpListener();
    private readonly string m_strRoot;

    public CdnServer(string root, int port)
    {
        m_strRoot = Path.GetFullPath(root);
        m_kListener.Prefixes.Add("http://+:" + port + "/");
        m_kListener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (m_kListener.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = await m_kListener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string strFile = Path.GetFullPath(Path.Combine(m_strRoot, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
            Console.WriteLine("CDN: GET " + ctx.Request.Url);
            if (ctx.Request.HttpMethod == "GET" && strFile.StartsWith(m_strRoot) && File.Exists(strFile))
            {
                byte[] data = File.ReadAllBytes(strFile);
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        m_kListener.Close();
    }

    public static void Main(string[] args)
    {
        using (new CdnServer(args[0], int.Parse(args[1])))
        {
            Console.WriteLine("CDN: serving " + args[0] + " on port " + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
