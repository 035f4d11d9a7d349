/*
 * Declares the image sync contract, which adds no members to ISyncService.
 */
namespace Garlarel.Mobile.Services
{
    public interface ISyncImageService : ISyncService
    {
    }
}
