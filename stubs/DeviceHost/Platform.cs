// Stands in for Xamarin.Forms' Android platform: platform services, the main looper, the ticker, modal navigation.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garlarel.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceHost
{
    // The main thread's looper: runs posted work one item at a time.
    sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(Action Run, bool Tick)> _queue = new();
        readonly Stopwatch _quiet = Stopwatch.StartNew();
        static int _http;
        public int ThreadId { get; } = Environment.CurrentManagedThreadId;

        public Looper()
        {
            // Requests in flight keep the screen from being printed too early.
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = s => s.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
                ActivityStarted = _ => Interlocked.Increment(ref _http),
                ActivityStopped = _ => Interlocked.Decrement(ref _http)
            });
        }

        public bool Busy => _http > 0 || _quiet.ElapsedMilliseconds < 300 || Workers > _idleWorkers;
        // Pool threads already busy before the app started (a test runner's) are not the app's work.
        readonly int _idleWorkers = Workers;

        static int Workers
        {
            get
            {
                ThreadPool.GetAvailableThreads(out var available, out _);
                ThreadPool.GetMaxThreads(out var max, out _);
                return max - available;
            }
        }
        public int Work { get; private set; }

        public override SynchronizationContext CreateCopy() => this;
        public override void Post(SendOrPostCallback d, object state) => _queue.Add((() => d(state), false));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } finally { done.Set(); } }, null);
            done.Wait();
        }
        public void Post(Action a) => Post(_ => a(), null);
        public void PostTick(Action a) => _queue.Add((a, true));

        public Task Invoke(Func<Task> f)
        {
            if (Environment.CurrentManagedThreadId == ThreadId) return f();
            var tcs = new TaskCompletionSource();
            Post(async () => { try { await f(); tcs.SetResult(); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public void RunOne(int waitMs)
        {
            if (!_queue.TryTake(out var item, waitMs)) return;
            if (!item.Tick) { _quiet.Restart(); Work++; }
            try { item.Run(); }
            catch (Exception e)
            {
                // As on Android, an exception thrown on the main thread ends the app.
                Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                Environment.Exit(1);
            }
        }

        // Runs the looper until no work is posted for 300 ms and no request is in flight.
        public void Settle()
        {
            var total = Stopwatch.StartNew();
            _quiet.Restart();
            do RunOne(20); while (Busy && total.ElapsedMilliseconds < 30000);
        }
    }

    // Ticks animations on the main thread about 60 times a second.
    sealed class HostTicker : Ticker
    {
        readonly Looper _looper;
        Timer _timer;
        int _posted;
        public HostTicker(Looper looper) => _looper = looper;
        protected override void EnableTimer() => _timer = new Timer(_ =>
        {
            if (Interlocked.Exchange(ref _posted, 1) == 0)
                _looper.PostTick(() => { _posted = 0; SendSignals(); });
        }, null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    sealed class AndroidServices : IPlatformServices
    {
        static readonly HttpClient Http = new();
        readonly Looper _looper;
        public AndroidServices(Looper looper) => _looper = looper;

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _looper.ThreadId;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light in this stub, whereas Forms on Android reads it from the
        /// device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _looper.Post(action);
        public Ticker CreateTicker() => new HostTicker(_looper);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// targetElementType and useOldSizes are ignored here and each size is a fixed number,
        /// whereas Forms on Android takes them into account.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16, NamedSize.Caption => 12,
            NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, _ => 14
        };
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
        /// <summary>
        /// The URI is only printed, whereas Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Xamarin.Essentials.DeviceHost.Show("open " + uri);
        // As Android's handler: the callback runs on the main thread after each interval until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback) => _looper.Post(async () => { do await Task.Delay(interval); while (callback()); });
        public void QuitApplication() => Environment.Exit(0);
        /// <summary>
        /// No native view is measured: the size is the constraints themselves, with an infinite
        /// constraint becoming 0. On Android the platform measures the renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint));
    }

    // The app's isolated storage, in its data folder.
    sealed class AppStore : IIsolatedStorageFile
    {
        readonly string _root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".isolated-storage");
        string Full(string path) => Path.Combine(_root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    sealed class Phone : DeviceInfo
    {
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(411.43, 731.43);
        public override double ScalingFactor => 2.625;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16), (Device.Styles.BodyStyleKey, 16),
                (Device.Styles.CaptionStyleKey, 12), (Device.Styles.ListItemTextStyleKey, 16), (Device.Styles.ListItemDetailTextStyleKey, 14) })
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return resources;
        }
    }

    // The device's locale is fr-BE.
    sealed class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => new("fr-BE");
        public void SetLocale(CultureInfo ci) { Thread.CurrentThread.CurrentCulture = ci; Thread.CurrentThread.CurrentUICulture = ci; }
    }

    // The platform's modal stack, as Android keeps it above the main page.
    sealed class Modals : INavigation
    {
        public readonly List<Page> Stack = new();
        readonly Action _changed;
        public Modals(Action changed) => _changed = changed;

        public IReadOnlyList<Page> ModalStack => Stack.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();
        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        public Task PushModalAsync(Page modal, bool animated) { Stack.Add(modal); _changed(); return Task.CompletedTask; }
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            var modal = Stack[^1];
            Stack.RemoveAt(Stack.Count - 1);
            _changed();
            return Task.FromResult(modal);
        }
        static InvalidOperationException Global(string what) => new($"{what} is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");
        public Task<Page> PopAsync() => throw Global("PopAsync");
        public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");
        public Task PopToRootAsync() => throw Global("PopToRootAsync");
        public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");
        public Task PushAsync(Page page) => throw Global("PushAsync");
        public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");
        public void RemovePage(Page page) => throw Global("RemovePage");
    }
}
