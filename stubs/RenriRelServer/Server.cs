// Stand-in for the RenriRel ticket server: its upload page IntakeTemp.aspx only. It takes the
// multipart POST of one file, stores the file under a new key in a folder and answers
// <ServerResponse>KEY</ServerResponse>; a request that holds no file gets FileUploadError.
namespace RenriRelServer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        // Listens at the loopback address given as the pages' base, e.g. http://127.0.0.1:8085/upload/
        public Server(string baseUrl, string folder)
        {
            this.folder = Directory.CreateDirectory(folder).FullName;
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context)
        {
            if (!context.Request.Url.AbsolutePath.EndsWith("/IntakeTemp.aspx"))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            byte[] bytes = body.ToArray();
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
            var name = Regex.Match(text, "filename=\"([^\"]+)\"");
            var boundary = Regex.Match(context.Request.ContentType ?? "", "boundary=(.+)");
            string answer = "FileUploadError";
            if (name.Success && boundary.Success)
            {
                int start = text.IndexOf("\r\n\r\n", name.Index) + 4;
                int end = text.IndexOf("\r\n--" + boundary.Groups[1].Value, start);
                answer = Guid.NewGuid().ToString("N");
                string file = Path.Combine(folder, answer + Path.GetExtension(name.Groups[1].Value));
                File.WriteAllBytes(file, bytes.Skip(start).Take(end - start).ToArray());
                Console.WriteLine("stored " + name.Groups[1].Value + " as " + file);
            }
            byte[] response = Encoding.UTF8.GetBytes("<ServerResponse>" + answer + "</ServerResponse>");
            context.Response.ContentType = "text/xml";
            context.Response.Close(response, false);
        }

        // RenriRelServer.exe <base address> <folder>
        public static void Main(string[] args)
        {
            new Server(args[0], args[1]);
            Console.WriteLine("RenriRel server stand-in at " + args[0] + ", storing files in " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
