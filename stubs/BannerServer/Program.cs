// Stand-in for the banner server (the maker's server, which can't be had): serves a folder over HTTP on this machine.
//
//   dotnet run --project stubs/BannerServer -- <folder> <port>
//
// Folder layout (the server makes up nothing; the folder holds what a run serves):
//   <folder>/market/<N>.xml   the catalogue of app N, answered for /market?name=N (GET, or POST with the form)
//   <folder>/<path>           answered for any other path, e.g. /banners/b1.png -> <folder>/banners/b1.png
// Every answer carries an ETag made from the file's content (quoted SHA-1); a request whose If-None-Match equals it
// gets 304 with no body; a missing file gets 404. Requests in proxy form (absolute URL in the request line, as sent
// through HTTP_PROXY=http://127.0.0.1:<port>) and in origin form are both taken. Bound to 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    static string _root;

    static void Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: BannerServer <folder> <port>");
            Environment.Exit(2);
        }
        _root = Path.GetFullPath(args[0]);
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
        listener.Start();
        Console.WriteLine("Banner server stand-in: serving " + _root + " on http://127.0.0.1:" + args[1]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    // One request per connection; the connection closes after the answer.
    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                string[] lines = ReadHead(stream).Split("\r\n");
                string[] request = lines[0].Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 1; i < lines.Length; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    if (colon > 0)
                    {
                        headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                    }
                }
                // Read the body (the form is not needed) so that closing the connection does not reset it.
                string length;
                if (headers.TryGetValue("Content-Length", out length))
                {
                    stream.ReadExactly(new byte[int.Parse(length)]);
                }
                // Proxy form: "http://banners.apps.example/market?name=X"; origin form: "/market?name=X".
                Uri uri = new Uri(new Uri("http://localhost/"), request[1]);
                string path = Uri.UnescapeDataString(uri.AbsolutePath);
                if (path == "/market")
                {
                    string name = "";
                    foreach (string pair in uri.Query.TrimStart('?').Split('&'))
                    {
                        if (pair.StartsWith("name="))
                        {
                            name = Uri.UnescapeDataString(pair.Substring(5).Replace('+', ' '));
                        }
                    }
                    path = "/market/" + Path.GetFileName(name) + ".xml";
                }
                string file = Path.GetFullPath(Path.Combine(_root, path.TrimStart('/')));
                int status = 404;
                byte[] body = new byte[0];
                string etag = null, match;
                if (file.StartsWith(_root + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    etag = "\"" + Convert.ToHexString(SHA1.HashData(body)).ToLowerInvariant() + "\"";
                    status = 200;
                    if (headers.TryGetValue("If-None-Match", out match) && match == etag)
                    {
                        status = 304;
                        body = new byte[0];
                    }
                }
                Console.WriteLine(request[0] + " " + request[1] + " -> " + status);
                var head = new StringBuilder("HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 304 ? "Not Modified" : "Not Found") + "\r\n");
                if (etag != null)
                {
                    head.Append("ETag: " + etag + "\r\n");
                }
                if (status == 200)
                {
                    head.Append("Content-Type: " + ContentType(file) + "\r\n");
                }
                head.Append((status == 304 ? "" : "Content-Length: " + body.Length + "\r\n") + "Connection: close\r\n\r\n");
                stream.Write(Encoding.ASCII.GetBytes(head.ToString()));
                stream.Write(body);
            }
            catch (Exception e)
            {
                Console.WriteLine("Bad request: " + e.Message);
            }
        }
    }

    // The request line and headers, up to the empty line.
    static string ReadHead(NetworkStream stream)
    {
        var head = new StringBuilder();
        while (!head.ToString().EndsWith("\r\n\r\n"))
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                throw new IOException("connection closed");
            }
            head.Append((char)b);
        }
        return head.ToString(0, head.Length - 4);
    }

    static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".xml": return "application/xml";
            case ".png": return "image/png";
            case ".jpg": case ".jpeg": return "image/jpeg";
            default: return "application/octet-stream";
        }
    }
}
