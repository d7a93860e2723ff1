// Stand-in for the game's server, which can't be had here: a POST to /login answers a new random
// session id, anything else 404.
using System;
using System.IO;
using System.Net;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:8080/");
        listener.Start();
        Console.WriteLine("Game server stand-in listening on " + string.Join(" ", listener.Prefixes));
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            context.Request.InputStream.CopyTo(Stream.Null);
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/login"))
            {
                byte[] session = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N"));
                context.Response.OutputStream.Write(session, 0, session.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }
}
