/*
 * Declares generic async storage keyed by string: save, typed read and remove.
 */
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface IStorageService
    {
        Task<T> GetAsync<T>(string key);

        Task SaveAsync<T>(string key, T obj);

        Task RemoveAsync(string key);
    }
}
