/*
 * Typed access to persisted app settings. Most values go through the settings plugin under fixed
 * string keys, with an empty string, 0 or false returned when nothing is stored, while the
 * password lives in platform secure storage. Nullable dates are stored as plain DateTime values,
 * with DateTime.MinValue meaning null. The password getter also moves any plaintext copy left in
 * the plugin settings into secure storage on first read.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Garlarel.Mobile.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Fetched fresh on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// The key strings are the persisted names, so renaming one makes previously saved values
        /// unreadable under the new key.
        /// </summary>
        private const string UserNameKey = "Username";
        private const string PasswordKey = "Password";
        private const string AccessTokenKey = "AccessToken";
        private const string UserLicenceIdKey = "UserLicenceId";
        private const string IsPremiumUserKey = "IsPremiumUser";
        private const string IsOldPremiumUserKey = "IsOldPremiumUser";
        private const string HasInAppPendingTransactionKey = "HasInAppPendingTransaction";
        private const string InAppPendingPurchaseTokenKey = "InAppPendingPurchaseToken";
        private const string LastSyncKey = "LastSync";
        private const string LastPreloadKey = "LastPreload";
        private const string BestPrioritiesGameScoreKey = "BestPrioritiesGameScore";
        private const string HasDismissedExercicesIntroMessageKey = "HasDismissedExercicesIntroMessage";
        private const string HasDismissedExamsIntroMessageKey = "HasDismissedExamsIntroMessage";
        private const string HasDismissedTheoryIntroMessageKey = "HasDismissedTheoryIntroMessage";
        private const string HasAlreadyOpenSmartTestKey = "HasAlreadyOpenSmartTest";
        private const string HasAlreadyOpenUltimateTestKey = "HasAlreadyOpenUltimateTest";
        private const string BestPrioritiesGameDurationKey = "BestPrioritiesGameDuration";
        #endregion

        /// <summary>
        /// Username is kept in the plugin store, not secure storage; only Password is moved into
        /// secure storage.
        /// </summary>
        public static string Username
        {
            get => AppSettings.GetValueOrDefault(UserNameKey, "");
            set => AppSettings.AddOrUpdateValue(UserNameKey, value);
        }

        public static string Password
        {
            get
            {
                // Reads secure storage synchronously by blocking on the async call, so this getter
                // does not return until the platform store answers.
                var password = SecureStorage.GetAsync(PasswordKey).GetAwaiter().GetResult();
                if (password != null)
                {
                    return password;
                }

                // With no secure value, this falls back to the plugin store, which holds a
                // plaintext password when one was saved there. A non-empty one is copied into
                // secure storage and then deleted from the plugin store, so the next read takes
                // the secure path. With nothing in either store, "" is returned.
                var storedPassword = AppSettings.GetValueOrDefault(PasswordKey, "");
                if (!string.IsNullOrEmpty(storedPassword))
                {
                    SecureStorage.SetAsync(PasswordKey, storedPassword).GetAwaiter().GetResult();
                    AppSettings.Remove(PasswordKey);
                }
                return storedPassword;
            }
            set
            {
                // Null or empty clears the secure entry; otherwise the value is written
                // synchronously.
                if (string.IsNullOrEmpty(value))
                {
                    SecureStorage.Remove(PasswordKey);
                }
                else
                {
                    SecureStorage.SetAsync(PasswordKey, value).GetAwaiter().GetResult();
                }
                // Any plaintext copy is removed on every set, so after a write the password exists
                // only in secure storage.
                AppSettings.Remove(PasswordKey);
            }
        }

        /// <summary>
        /// Like Username, the access token stays in the plugin settings store rather than secure
        /// storage.
        /// </summary>
        public static string AccessToken
        {
            get => AppSettings.GetValueOrDefault(AccessTokenKey, "");
            set => AppSettings.AddOrUpdateValue(AccessTokenKey, value);
        }

        public static int UserLicenceId
        {
            // Returns 0 when no licence id has been stored.
            get => AppSettings.GetValueOrDefault(UserLicenceIdKey, 0);
            set => AppSettings.AddOrUpdateValue(UserLicenceIdKey, value);
        }

        /// <summary>
        /// IsPremiumUser and IsOldPremiumUser are independent flags under separate keys, and both
        /// read false when never set.
        /// </summary>
        public static bool IsPremiumUser
        {
            get => AppSettings.GetValueOrDefault(IsPremiumUserKey, false);
            set => AppSettings.AddOrUpdateValue(IsPremiumUserKey, value);
        }

        public static bool IsOldPremiumUser
        {
            get => AppSettings.GetValueOrDefault(IsOldPremiumUserKey, false);
            set => AppSettings.AddOrUpdateValue(IsOldPremiumUserKey, value);
        }

        /// <summary>
        /// The pending-transaction flag and the pending purchase token are stored under separate
        /// keys with no link between them, so setting one never changes the other.
        /// </summary>
        public static bool HasInAppPendingTransaction
        {
            get => AppSettings.GetValueOrDefault(HasInAppPendingTransactionKey, false);
            set => AppSettings.AddOrUpdateValue(HasInAppPendingTransactionKey, value);
        }

        public static string InAppPendingPurchaseToken
        {
            get => AppSettings.GetValueOrDefault(InAppPendingPurchaseTokenKey, "");
            set => AppSettings.AddOrUpdateValue(InAppPendingPurchaseTokenKey, value);
        }

        public static DateTime? LastSync
        {
            get
            {
                return GetNullableDateTime(LastSyncKey);
            }
            set
            {
                SetNullableDateTime(LastSyncKey, value);
            }
        }

        /// <summary>
        /// Uses the same MinValue-as-null encoding as LastSync through the two helpers below.
        /// </summary>
        public static DateTime? LastPreload
        {
            get
            {
                return GetNullableDateTime(LastPreloadKey);
            }
            set
            {
                SetNullableDateTime(LastPreloadKey, value);
            }
        }

        public static int BestPrioritiesGameScore
        {
            get => AppSettings.GetValueOrDefault(BestPrioritiesGameScoreKey, 0);
            set => AppSettings.AddOrUpdateValue(BestPrioritiesGameScoreKey, value);
        }

        public static bool HasDismissedExercicesIntroMessage
        {
            get => AppSettings.GetValueOrDefault(HasDismissedExercicesIntroMessageKey, false);
            set => AppSettings.AddOrUpdateValue(HasDismissedExercicesIntroMessageKey, value);
        }

        public static bool HasDismissedExamsIntroMessage
        {
            get => AppSettings.GetValueOrDefault(HasDismissedExamsIntroMessageKey, false);
            set => AppSettings.AddOrUpdateValue(HasDismissedExamsIntroMessageKey, value);
        }

        public static bool HasDismissedTheoryIntroMessage
        {
            get => AppSettings.GetValueOrDefault(HasDismissedTheoryIntroMessageKey, false);
            set => AppSettings.AddOrUpdateValue(HasDismissedTheoryIntroMessageKey, value);
        }

        public static bool HasAlreadyOpenSmartTest
        {
            get => AppSettings.GetValueOrDefault(HasAlreadyOpenSmartTestKey, false);
            set => AppSettings.AddOrUpdateValue(HasAlreadyOpenSmartTestKey, value);
        }

        public static bool HasAlreadyOpenUltimateTest
        {
            get => AppSettings.GetValueOrDefault(HasAlreadyOpenUltimateTestKey, false);
            set => AppSettings.AddOrUpdateValue(HasAlreadyOpenUltimateTestKey, value);
        }

        public static int BestPrioritiesGameDuration
        {
            get => AppSettings.GetValueOrDefault(BestPrioritiesGameDurationKey, 0);
            set => AppSettings.AddOrUpdateValue(BestPrioritiesGameDurationKey, value);
        }

        private static DateTime? GetNullableDateTime(string key)
        {
            DateTime? result = null;
            // DateTime.MinValue is both the default and the null marker, so a missing key and a
            // stored MinValue both read back as null.
            var tempResult = AppSettings.GetValueOrDefault(key, DateTime.MinValue);
            if (tempResult != DateTime.MinValue)
            {
                result = tempResult;
            }

            return result;
        }

        private static void SetNullableDateTime(string key, DateTime? value)
        {
            // Null is written as DateTime.MinValue rather than removing the key, so the key stays
            // present after clearing.
            DateTime valueToSave = value.HasValue ? value.Value : DateTime.MinValue;
            AppSettings.AddOrUpdateValue(key, valueToSave);
        }
    }
}
