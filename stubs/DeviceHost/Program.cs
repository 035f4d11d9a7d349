// Stands in for the Android device: MainActivity's start of Forms and of the app, then the screen read from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Garlarel.Mobile;
using Garlarel.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Essentials = Xamarin.Essentials;

namespace DeviceHost
{
    static class Program
    {
        static void Main()
        {
            var data = Environment.GetEnvironmentVariable("GARLAREL_DATA_DIR");
            if (!string.IsNullOrEmpty(data))
            {
                Directory.CreateDirectory(data);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.GetFullPath(data));
            }
            var (looper, screen) = Start();

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            looper.Settle();
            screen.Print();
            while (true)
            {
                string line;
                while (!lines.TryTake(out line))
                {
                    if (lines.IsCompleted) return;
                    looper.RunOne(50);
                    if (!looper.Busy) screen.PrintIfChanged();
                }
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (!screen.Do(line.Trim())) return;
                looper.Settle();
                screen.Print();
            }
        }

        // What MainActivity does: Forms.Init, the platform's services, LoadApplication(new App()), then start.
        internal static (Looper, Screen) Start()
        {
            // Forms.Init
            var looper = new Looper();
            SynchronizationContext.SetSynchronizationContext(looper);
            Device.PlatformServices = new AndroidServices(looper);
            Device.Info = new Phone();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new HostTicker(looper));
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();

            // Essentials' device side and the platform's ILocalize
            var screen = new Screen(looper);
            Essentials.DeviceHost.MainThreadId = looper.ThreadId;
            Essentials.DeviceHost.InvokeOnMainThread = looper.Invoke;
            Essentials.DeviceHost.Show = text => Console.WriteLine(">> " + text.Replace("\n", "\n>> "));
            Essentials.DeviceHost.AskGoogleAccount = () => screen.Ask("Google sign-in: type the Google account (e-mail), or back to cancel");
            DependencyService.Register<ILocalize, Localize>();

            // LoadApplication, then start
            var app = new App();
            Application.SetCurrentApplication(app);
            screen.Attach(app);
            app.SendStart();
            return (looper, screen);
        }
    }
}
