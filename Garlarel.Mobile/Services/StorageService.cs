/*
 * Persists objects as JSON, one file per key in the local app data folder, and returns already
 * completed tasks because the file work runs synchronously.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Garlarel.Mobile.Services
{
    public class StorageService : IStorageService
    {
        private static string GetPath(string key)
        {
            // The key is used as the file name as is: key "profile" reads and writes profile.json.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), key + ".json");
        }

        public Task<T> GetAsync<T>(string key)
        {
            var path = GetPath(key);
            // A missing file gives default(T).
            return Task.FromResult(File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default(T));
        }

        public Task SaveAsync<T>(string key, T obj)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GetPath(key)));
            File.WriteAllText(GetPath(key), JsonConvert.SerializeObject(obj));
            return Task.FromResult(0);
        }

        public Task RemoveAsync(string key)
        {
            // File.Delete does not throw when the file is absent.
            File.Delete(GetPath(key));
            return Task.FromResult(0);
        }
    }
}
