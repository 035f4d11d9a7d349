/*
 * Bootstraps the mobile app: the constructor registers service implementations with
 * DependencyService, pins resources and the platform locale to fr-BE on iOS and Android, registers
 * the Syncfusion license and loads the XAML. On start it refreshes the stored premium flag from
 * the user profile, initializes navigation, then launches a background sync; on resume only the
 * premium flag is refreshed. The sync uploads simulator logs first, then runs a one-time full sync
 * for data and then for images, each only when that service has no recorded last sync.
 */
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Views;
using Garlarel.Mobile.Interfaces;
using Garlarel.SDK;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using Plugin.InAppBilling;
using Syncfusion.Licensing;
using SyncfusionXF = Syncfusion.XForms;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Resx_AppResources = Garlarel.Mobile.Resx.AppResources;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Helpers;

namespace Garlarel.Mobile
{
    public partial class App : Application
    {
        #region Constructors
        public App()
        {
            DependencyService.Register<IStorageService, StorageService>();
            DependencyService.Register<IDataService, DataService>();
            DependencyService.Register<IUserService, UserService>();
            DependencyService.Register<IAuthService, AuthService>();
            DependencyService.Register<INavigationService, NavigationService>();
            DependencyService.Register<ISimulatorService, SimulatorService>();
            DependencyService.Register<ISyncDataService, SyncDataService>();
            DependencyService.Register<ISyncImageService, SyncImageService>();
            DependencyService.Register<IInAppService, Services.Implementations.InAppService>();

            // Only iOS and Android get the fixed fr-BE culture; on other platforms the resource
            // culture stays unset and lookups follow the device UI culture.
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                var ci = new CultureInfo("fr-BE");
                Resx_AppResources.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
            }

            // The license is registered before InitializeComponent, so it is already in place when
            // the XAML is loaded.
            SyncfusionLicenseProvider.RegisterLicense(Constants.Syncfusion_LicenceKey);

            InitializeComponent();
            SyncfusionXF.ChatResourceManager.Manager = new System.Resources.ResourceManager("SfChatDemo.Syncfusion.SfChat.XForms", GetType().GetTypeInfo().Assembly);
        }
        #endregion Constructors

        #region Methods
        protected override async void OnStart()
        {
            LogUser();
            await DependencyService.Get<INavigationService>().InitializeAsync();

            // Handle when your app starts
            // Sync if network is available
            SyncIfNeeded();
        }

        protected override void OnResume()
        {
            LogUser();

            base.OnResume();
        }
        /// <summary>
        /// Runs only when an access token is stored. The flag ends true only when the profile is
        /// premium and either has no expiration date or one not yet passed in local time; for
        /// example IsPremium true with an expiration date of yesterday ends as false. Every
        /// exception is swallowed, and one thrown by the profile fetch leaves the previous flag
        /// untouched.
        /// </summary>
        private async Task LogUser()
        {
            if (!string.IsNullOrEmpty(Settings.AccessToken))
            {
                try
                {
                    var uDataService = DependencyService.Get<IDataService>();
                    var userProfile = await uDataService.GetUserProfileAsync(false);
                    Settings.IsPremiumUser = userProfile.IsPremium;
                    if (userProfile.IsPremium)
                    {
                        if (userProfile.PremiumExpirationDate.HasValue)
                        {
                            if (userProfile.PremiumExpirationDate.Value < DateTime.Now)
                            {
                                Settings.IsPremiumUser = false;
                            }
                        }
                    }
                }
                catch (NoConnectionOnRequestException noConnectionEx)
                {

                }
                catch (LostConnectionOnRequestException lostConnectionEx)
                {
                }
                catch (OperationCanceledException canceledEx)
                {
                }
                catch (Exception ex)
                {
                }
            }
        }
        private void SyncIfNeeded()
        {
            // Sync is skipped only when there is no network access at all; any other access level,
            // even a limited one, proceeds.
            if (Connectivity.NetworkAccess != NetworkAccess.None)
            {
                // Runs on the thread pool, so OnStart returns without waiting for the sync. The
                // steps run in sequence: if an earlier one throws, the later ones are skipped and
                // the exception is discarded by the catches below.
                Task.Run(async () =>
                {
                    try
                    {
                        var syncDataService = DependencyService.Get<ISyncDataService>();
                        await syncDataService.SyncSimulatorLogsAsync();

                        await SyncServiceBase(syncDataService);
                        await SyncServiceBase(DependencyService.Get<ISyncImageService>());
                    }
                    catch (NoConnectionOnRequestException noConnectionEx)
                    {

                    }
                    catch (LostConnectionOnRequestException lostConnectionEx)
                    {
                    }
                    catch (OperationCanceledException canceledEx)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Bring the required information from the remote databse if never done before
        /// </summary>
        /// <param name="syncService"></param>
        /// <returns></returns>
        internal static async Task<bool> SyncServiceBase(ISyncService syncService)
        {
            // Returns true only when no last sync date exists and the full sync reports success; a
            // service that has synced before returns false without calling FullSyncAsync.
            bool isSynced = false;
            DateTime? lastSyncDate = await syncService.GetLastSyncAsync();
            if (!lastSyncDate.HasValue)
            {
                isSynced = await syncService.FullSyncAsync(false);
            }
            return isSynced;
        }
        #endregion Methods
    }
}
