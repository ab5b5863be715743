// Stand-in for the CPRMeter update server (not reachable here): a small HTTP server on 127.0.0.1 that
// answers the app's version check with the ApplicationVersionRoot JSON and serves the APK it is given.
// Usage: dotnet run --project stubs/UpdateServer -- --port 5080 --version 2.0.0 --apk path/to/app.apk
// Then run the app with CPRMETER_API_URL=http://127.0.0.1:5080/api/
// --pause S stops S seconds halfway through the APK, so the download's progress can be watched.
// GET .../version  -> {"Updates":{"Version":"<version>","Url":"http://127.0.0.1:<port>/api/CPRMeter.apk"}}
// GET .../*.apk    -> the APK bytes (application/vnd.android.package-archive)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UpdateServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = 5080;
            var version = "1.0.0";
            string apk = null;
            var pause = 0;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--version": version = args[i + 1]; break;
                    case "--apk": apk = args[i + 1]; break;
                    case "--pause": pause = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine($"Unknown option {args[i]}"); return 2;
                }
            }
            if (apk != null && !File.Exists(apk))
            {
                Console.Error.WriteLine($"No such APK file: {apk}");
                return 2;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Update server on http://127.0.0.1:{port}/api/ offering version {version}" + (apk != null ? $" ({apk})" : string.Empty));

            while (true)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Answer(context, port, version, apk, pause));
            }
        }

        private static void Answer(HttpListenerContext context, int port, string version, string apk, int pause)
        {
            var path = context.Request.Url.AbsolutePath;
            var response = context.Response;
            try
            {
                if (path.EndsWith("/version", StringComparison.OrdinalIgnoreCase))
                {
                    var json = $"{{\"Updates\":{{\"Version\":\"{version}\",\"Url\":\"http://127.0.0.1:{port}/api/CPRMeter.apk\"}}}}";
                    Send(response, 200, "application/json", Encoding.UTF8.GetBytes(json));
                }
                else if (path.EndsWith(".apk", StringComparison.OrdinalIgnoreCase) && apk != null)
                {
                    Send(response, 200, "application/vnd.android.package-archive", File.ReadAllBytes(apk), pause);
                }
                else
                {
                    Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
                Console.WriteLine($"{context.Request.HttpMethod} {path} -> {response.StatusCode}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{path}: {e.Message}");
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body, int pause = 0)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            var half = pause > 0 ? body.Length / 2 : 0;
            response.OutputStream.Write(body, 0, half);
            response.OutputStream.Flush();
            System.Threading.Thread.Sleep(pause * 1000);
            response.OutputStream.Write(body, half, body.Length - half);
            response.OutputStream.Close();
        }
    }
}
