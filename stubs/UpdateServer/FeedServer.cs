// Stand-in for the maker's update server: serves the files of a folder on 127.0.0.1 only, one of
// them the update feed (JSON: Version, Title, Description, Url); feed/ beside this file holds a
// sample. Started as: dotnet run --project stubs/UpdateServer -- FOLDER PORT
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace UpdateServer
{
    public static class FeedServer
    {
        public static void Main(string[] args)
        {
            using var listener = Start(args[0], int.Parse(args[1]));
            Console.WriteLine($"Serving {Path.GetFullPath(args[0])} at http://127.0.0.1:{args[1]}/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves the folder's files until the listener is stopped; a missing file answers 404.
        /// </summary>
        public static HttpListener Start(string folder, int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(path))
                    {
                        await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(path));
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
            return listener;
        }
    }
}
