/*
 * Holds the app-wide storage keys, messaging names, numeric identifiers, payment plan names, store
 * product ids and service keys as compile-time constants. The four payment plans OneDay, Fast,
 * Slow and Ultimate each have a matching id, display name, iOS product id and Android product id,
 * linked only by the shared suffix in the constant names. Adding or renaming a plan therefore
 * means updating every group together.
 */
using Garlarel.SDK;

namespace Garlarel.Mobile
{
    public class Constants
    {
        #region Constants
        /// <summary>
        /// Keys are lowercase snake_case strings; two constants sharing a value would refer to the
        /// same key.
        /// </summary>
        public const string Keys_Chapters = "chapters";
        public const string Keys_ChapterResults = "chapter_results";
        public const string Keys_ProgressScore = "progress_score";
        public const string Keys_Questions = "questions";
        public const string Keys_Licences = "licences";
        public const string Keys_Profile = "profile";
        public const string Keys_Bookmarks = "bookmarks";
        public const string Keys_SmartExamAvailable = "smart_exam_available";
        public const string Keys_Syntheses = "syntheses";
        public const string Keys_Priorities = "priorities";
        public const string Keys_Questions_Ultimate = "questions_ultimate";
        public const string Keys_PaymentPlans = "payment_plans";
        public const string Keys_SimulatorLogs = "simulator_logs";
        public const string Keys_SimulatorsHistory = "simulators_history";
        /// <summary>
        /// Each Messenging value equals the constant name after the prefix, for example
        /// Messenging_IsBookmarksUpdated is IsBookmarksUpdated.
        /// </summary>
        public const string Messenging_IsUserProfileUpdated = "IsUserProfileUpdated";
        public const string Messenging_IsBookmarksUpdated = "IsBookmarksUpdated";
        public const string Messenging_RegisterForPurchaseOneDay = "RegisterForPurchaseOneDay";
        public const string Messenging_RegisterForPurchaseFast = "RegisterForPurchaseFast";
        public const string Messenging_RegisterForPurchaseSlow = "RegisterForPurchaseSlow";
        public const string Messenging_RegisterForPurchaseUltimate = "RegisterForPurchaseUltimate";
        public const int Chapters_Priorities_Id = 73;
        public const int PaymentPlan_OneDay_Id = 29;
        public const int PaymentPlan_Fast_Id = 32;
        public const int PaymentPlan_Slow_Id = 33;
        public const int PaymentPlan_Ultimate_Id = 36;
        /// <summary>
        /// PaymentPlan_Old_Id has no name or product id constants, unlike the four plans above it.
        /// </summary>
        public const int PaymentPlan_Old_Id = 39;
        public const string PaymentPlan_OneDay_Name = "BASIC";
        public const string PaymentPlan_Fast_Name = "GOLD";
        public const string PaymentPlan_Slow_Name = "ÉTUDIANTS";
        public const string PaymentPlan_Ultimate_Name = "ULTIMATE";

        /// <summary>
        /// Each iOS product id is the Android id for the same plan with _inapp appended, for
        /// example package_fast becomes package_fast_inapp. The iOS and Android sets are kept as
        /// separate constants, one set per platform.
        /// </summary>
        public const string InAppProduct_iOS_OneDay = "package_oneday_inapp";
        public const string InAppProduct_iOS_Fast = "package_fast_inapp";
        public const string InAppProduct_iOS_Slow = "package_slow_inapp";
        public const string InAppProduct_iOS_Ultimate = "package_ultimate_inapp";

        public const string InAppProduct_Android_OneDay = "package_oneday";
        public const string InAppProduct_Android_Fast = "package_fast";
        public const string InAppProduct_Android_Slow = "package_slow";
        public const string InAppProduct_Android_Ultimate = "package_ultimate";

        /// <summary>
        /// App passes Syncfusion_LicenceKey to SyncfusionLicenseProvider.RegisterLicense in its
        /// constructor.
        /// </summary>
        public const string Syncfusion_LicenceKey = "YOUR_SYNCFUSION_LICENSE_KEY";
        public const string AppCenter_AndroidKey = "YOUR_APPCENTER_ANDROID_KEY";
        public const string AppCenter_IOSKey = "YOUR_APPCENTER_IOS_KEY";

        public const string iOS_Google_Client_Id = "YOUR_IOS_GOOGLE_CLIENT_ID";
        public const string iOS_Google_Redirect_Uri = "example.drivingapp.main:/oauth2redirect";
        public const string Android_Google_Client_Id = "YOUR_ANDROID_GOOGLE_CLIENT_ID";
        public const string Android_Google_Redirect_Uri = "example.drivingapp.free:/oauth2redirect";
        public const string APP_AR_DISTANCE_URL = "market://details?id=example.drivingapp.distances";
        #endregion
    }
}
