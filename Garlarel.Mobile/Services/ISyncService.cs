/*
 * Declares a full sync that can be forced, with a nullable last-sync time that can be read and
 * set.
 */
using System;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface ISyncService
    {
        Task<bool> FullSyncAsync(bool forceSync = false);

        Task<DateTime?> GetLastSyncAsync();

        Task SetLastSyncAsync(DateTime date);
    }
}
