/*
 * Wraps one run of the app for the screen tests. The static constructor starts the API stub once
 * for the test run. Each instance resets the data folder, the network flag and the auth header
 * before starting the device host. Do feeds text commands to the screen, lets it settle after each
 * one, and returns the new rendering. Shown gathers whatever the app passes to the device host's
 * Show.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using DeviceHost;
using Garlarel.Mobile.Services.Implementations;
using Xunit;

namespace Garlarel.Tests
{
    // The app started as the device host starts it, against the API stub on a loopback port, in a fresh data folder.
    public sealed class Phone
    {
        /// <summary>
        /// This runs once, before the first Phone, so every instance in the run talks to the same
        /// stub.
        /// </summary>
        static Phone() => StartApi();

        readonly Looper _looper;
        readonly Screen _screen;
        public string Shown = "";

        public Phone(string dataFolder = null)
        {
            // The folder is chosen through XDG_DATA_HOME before the start, so passing the same
            // folder to a second Phone reuses the data the first one stored.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder ?? Directory.CreateTempSubdirectory().FullName);
            Xamarin.Essentials.DeviceHost.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            // Clears any token a previous Phone left on the shared client, if that client exists
            // yet.
            ServiceBase.Client?.ClearAuthorizationHeader();
            (_looper, _screen) = DeviceHost.Program.Start();
            // Show is hooked after Start returns, so text shown during the start itself is not
            // gathered.
            Xamarin.Essentials.DeviceHost.Show = text => Shown += text + "\n";
            Settle();
        }

        // Settles until no activity indicator runs any more, or an alert or question waits for an answer.
        void Settle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Keeps settling while "(loading...)" is on screen. It stops early when an alert frame
            // "+---" appears, since that frame waits for input, and it gives up after 20 seconds
            // without failing.
            do _looper.Settle(); while (Screen.Contains("(loading...)") && !Screen.Contains("+---") && watch.ElapsedMilliseconds < 20000);
        }

        public string Screen => _screen.Render();

        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                // The screen must accept each command or the test fails at that command, and the
                // screen settles before the next one runs.
                Assert.True(_screen.Do(command));
                Settle();
            }
            return Screen;
        }

        static void StartApi()
        {
            // Port 0 lets the system pick a free loopback port. The port is read, then released so
            // the stub can bind to it.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((System.Net.IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            // The API's entry point runs in this process on a background thread, so it does not
            // keep the test process alive.
            new Thread(() => typeof(global::Program).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--urls", url } })) { IsBackground = true }.Start();
            using var http = new HttpClient();
            // Polls up to 100 times, 100 ms apart, until any HTTP response comes back. A refused
            // connection surfaces from Wait as an AggregateException.
            for (var i = 0; i < 100; i++)
            {
                try { http.GetAsync(url + "/api/exams").Wait(); break; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
            // This variable is set only once the stub answers or the tries run out.
            Environment.SetEnvironmentVariable("GARLAREL_API_URL", url);
        }
    }
}
