// Stand-in for the audit platform's workpaper upload service: a small HTTP server on this machine.
// It accepts the POST to .../JunShen/MessageService/SubmitDG, keeps the received zip in a folder,
// and answers "true" when the body is a zip it can open, else "false"; with Refuse set (a test's own
// call sets it) it answers "false" to every upload, as a platform that turns the submission down.
// By hand: mono Platform.exe http://127.0.0.1:PORT/ FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Platform
{
    public class PlatformServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        /// <summary>The paths of the zips received, oldest first.</summary>
        public readonly List<string> Received = new List<string>();
        public bool Refuse;

        public PlatformServer(string prefix, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string answer = null;
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/JunShen/MessageService/SubmitDG"))
                {
                    MemoryStream body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    string path = Path.Combine(folder, "SubmitDG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".zip");
                    File.WriteAllBytes(path, body.ToArray());
                    lock (Received) { Received.Add(path); }
                    answer = !Refuse && CanOpen(body) ? "true" : "false";
                    Console.WriteLine("received " + path + ": " + answer);
                }
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static bool CanOpen(MemoryStream body)
        {
            try
            {
                body.Position = 0;
                using (ZipFile zip = new ZipFile(body))
                {
                    return zip.TestArchive(true);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        static void Main(string[] args)
        {
            using (new PlatformServer(args[0], args[1]))
            {
                Console.WriteLine("Platform stand-in listening on " + args[0] + ", keeping uploads in " + args[1] + ". Enter ends it.");
                Console.ReadLine();
            }
        }
    }
}
