/*
 * Extends the sync contract with a separate operation for syncing simulator logs.
 */
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface ISyncDataService : ISyncService
    {
        Task SyncSimulatorLogsAsync();
    }
}
