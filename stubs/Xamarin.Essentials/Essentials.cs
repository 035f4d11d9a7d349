// Stand-in for the device part of Xamarin.Essentials: network, secure storage, main thread, browser, mail and sign-in through the device host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceHost
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
        public static Action<string> Show { get; set; } = Console.WriteLine;
        public static Func<Task<string>> AskGoogleAccount { get; set; }
        public static Func<Func<Task>, Task> InvokeOnMainThread { get; set; }
        public static int MainThreadId { get; set; }
    }

    public enum NetworkAccess { None = 1, Internet = 4 }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceHost.NetworkAccess;
    }

    /// <summary>
    /// Values are plain-text files named by their key, not encrypted in the platform keystore or
    /// keychain as Xamarin.Essentials does.
    /// </summary>
    public static class SecureStorage
    {
        static string PathOf(string key) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SecureStorage", key);

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);

        public static Task SetAsync(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            if (!File.Exists(PathOf(key)))
                return false;
            File.Delete(PathOf(key));
            return true;
        }
    }

    public static class MainThread
    {
        /// <summary>
        /// With no thread id set, every thread counts as the main one and work runs on the caller,
        /// where Xamarin.Essentials asks the platform.
        /// </summary>
        public static bool IsMainThread => DeviceHost.MainThreadId == 0 || Environment.CurrentManagedThreadId == DeviceHost.MainThreadId;

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            DeviceHost.InvokeOnMainThread == null ? funcTask() : DeviceHost.InvokeOnMainThread(funcTask);
    }

    public enum BrowserLaunchMode { SystemPreferred }

    /// <summary>
    /// Browser, launcher and mail here only pass text to DeviceHost.Show, and nothing is opened.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            DeviceHost.Show(uri.ToString());
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            DeviceHost.Show(uri.OriginalString);
            return Task.CompletedTask;
        }
    }

    public enum EmailBodyFormat { Html = 1 }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceHost.Show($"To: {string.Join(", ", message.To ?? new List<string>())}\nSubject: {message.Subject}\n{message.BodyFormat}:\n{message.Body}");
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => "DeviceHost";
        public static string Model => Environment.MachineName;
        public static DevicePlatform Platform => new DevicePlatform("Android");
        public static string VersionString => Environment.OSVersion.VersionString;
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        internal DevicePlatform(string name) => this.name = name;

        public override string ToString() => name ?? string.Empty;
    }

    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public static class WebAuthenticator
    {
        /// <summary>
        /// No browser opens: the account text from DeviceHost becomes the code and the url's state
        /// is copied back, whereas Xamarin.Essentials returns the callback's parameters.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            if (DeviceHost.AskGoogleAccount == null)
                throw new FeatureNotSupportedException("No account can be chosen on this device.");
            var account = await DeviceHost.AskGoogleAccount();
            if (string.IsNullOrEmpty(account))
                throw new TaskCanceledException("Sign-in canceled.");
            var result = new WebAuthenticatorResult();
            result.Properties["code"] = account;
            foreach (var pair in url.Query.TrimStart('?').Split('&'))
                if (pair.StartsWith("state=")) result.Properties["state"] = Uri.UnescapeDataString(pair.Substring(6));
            return result;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}
