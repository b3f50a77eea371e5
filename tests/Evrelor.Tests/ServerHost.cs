/*
 * Runs the Evrelor.Server build as a child dotnet process on a free loopback port, loaded with
 * stubs/Server/demo.json, so tests can call it over HTTP. The constructor picks the port, finds
 * the build output, starts the process and blocks until it answers. Get and Post each send one
 * request to Url on a fresh HttpClient. Dispose kills the process tree, so each test should
 * dispose its host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Evrelor.Tests
{
    /// <summary>
    /// The stand-in server on a free port of 127.0.0.1, with fresh demo data.
    /// </summary>
    public sealed class ServerHost : IDisposable
    {
        readonly Process process;

        public string Url { get; }

        /// <summary>The app's API root for this server.</summary>
        public string ApiRoot => Url + "/{workspace}/";

        public ServerHost()
        {
            // Port 0 lets the OS choose an unused port. The listener is stopped at once so the
            // server process can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            var root = AppContext.BaseDirectory;
            // Walks up from the test output folder until one holds Evrelor.sln, and uses that
            // folder as the root.
            while (!File.Exists(Path.Combine(root, "Evrelor.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // For a base directory like .../bin/Debug/net10.0/, the trimmed path ends in net10.0
            // and its parent is Debug. The server is then looked for under its own
            // bin/Debug/net10.0.
            var configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            var server = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "Evrelor.Server.dll");
            var data = Path.Combine(root, "stubs", "Server", "demo.json");
            process = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { server, "--urls", Url, "--data", data },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            });
            // Both redirected streams are drained and discarded, so the child never blocks on a
            // full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            using (var client = new HttpClient())
            {
                // Waits about 10 seconds: 100 tries with 100 ms pauses. Any HTTP response, even an
                // error status, counts as started. Only a connection failure, surfacing through
                // .Result as AggregateException, leads to another try.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetAsync(Url + "/demo/check-domain").Result.Dispose();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new InvalidOperationException("the stand-in server did not start");
        }

        public string Get(string pathAndQuery)
        {
            using (var client = new HttpClient())
            {
                // A non-success status throws, and the exception reaches the caller wrapped in
                // AggregateException.
                return client.GetStringAsync(Url + pathAndQuery).Result;
            }
        }

        public string Post(string pathAndQuery, string json)
        {
            using (var client = new HttpClient())
            using (var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
            {
                // Unlike Get, this does not check the status: the body of any response is
                // returned.
                return client.PostAsync(Url + pathAndQuery, content).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public void Dispose()
        {
            try
            {
                // An already exited process throws InvalidOperationException here. It is ignored
                // so the handle is still released.
                process.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
