/*
 * Drives the app through Phone's text screen to check the account flows: the first start, choosing
 * a licence, the login errors, registering from the profile, the problem report mail, and a
 * licence category changed through the SDK. Tests that pass a folder give it to two Phone
 * instances, so the second start reads what the first one stored. Settings values are read after
 * the commands run, so they hold whatever the phone's last actions wrote. Every class in the
 * "phone" collection shares the static settings, the network flag and the device host, so xUnit
 * never runs these tests in parallel with each other.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.SDK;
using Garlarel.SDK.Models;
using Xunit;

namespace Garlarel.Tests
{
    [Collection("phone")]
    public class AccountTests
    {
        [Fact]
        public void A_stored_account_starts_on_the_root_tabs_and_syncs_what_an_offline_choice_skipped()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            // The first phone makes its second choice after going offline, and the null LastSync
            // that follows shows that no sync ran.
            new Phone(folder).Do("tap 1", "offline", "tap 1");
            Assert.Null(Settings.LastSync);
            // A second Phone on the same folder starts from what the first one stored. It is
            // expected to open straight on the tabs with the first tab marked, and to sync on its
            // own.
            var phone = new Phone(folder);
            Assert.Contains("tabs: <1> Progress *  <2> Exercises  <3> Exams  <4> Theory", phone.Screen);
            Assert.Contains("<My account>", phone.Do("flyout"));
            // The preload runs in the background, so the test polls for LastPreload for up to 20
            // seconds before it looks for the synthesis file in the data folder.
            Assert.True(SpinWait.SpinUntil(() => Settings.LastPreload != null, 20000));
            Assert.True(File.Exists(Path.Combine(folder, "syntheses.json")));
        }

        [Fact]
        public void Start_without_network_shows_the_alert_then_online_opens_the_licences()
        {
            var phone = new Phone();
            Assert.Contains("Welcome", phone.Screen);
            // Offline, the first welcome button gives the no-internet alert. "1" answers the
            // alert, and once online the same tap lists the licences.
            Assert.Contains("Pas d'internet", phone.Do("offline", "tap 1"));
            Assert.Contains("Permis Voiture", phone.Do("1", "online", "tap 1"));
        }

        [Fact]
        public void Choosing_a_licence_opens_the_root_and_the_profile_shows_it()
        {
            var phone = new Phone();
            Assert.Contains("tabs:", phone.Do("tap 1", "tap 2"));
            // Tapping the second licence stores id 3, so this check depends on the order and the
            // ids of the API stub's licence data.
            Assert.Equal(3, Settings.UserLicenceId);
            Assert.Contains("Permis Moto", phone.Do("flyout", "tap 1"));
        }

        [Fact]
        public void Login_shows_the_wrong_password_alert_the_recovery_uri_then_the_licences()
        {
            var phone = new Phone();
            // Task.Run keeps the SDK call off the looper context that the phone installed on this
            // thread; nothing would pump that looper while .Result blocks.
            Assert.True(Task.Run(() => new GarlarelClient().Register("lea@example.be", "Secret1!", "Secret1!")).Result);
            Assert.Contains("Impossible de se connecter", phone.Do("tap 2", "type 1 lea@example.be", "type 2 wrong", "tap 3"));
            // After "1" dismisses the alert, the sixth control is expected to pass the password
            // recovery link to the device host's Show, which Phone gathers in Shown.
            phone.Do("1", "tap 6");
            Assert.Contains("forgetpassword", phone.Shown);
            Assert.Contains("Choose your licence", phone.Do("type 2 Secret1!", "tap 3"));
        }

        [Fact]
        public void Profile_registers_after_a_mistake_then_disconnects_to_the_introduction()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var phone = new Phone(folder);
            phone.Do("tap 1", "tap 1", "flyout", "tap 1", "tap 2", "type 1 noe@example.be", "type 2 Secret1!", "type 3 Other1!");
            // The confirmation typed differs from the password, so the form is expected to refuse.
            Assert.Contains("Errors found on the form", phone.Do("tap 4"));
            Assert.Contains("Your result and average are kept", phone.Do("type 3 Secret1!", "tap 4", "tab 3", "1", "tap 1"));
            Assert.Contains("noe@example.be", phone.Do("back", "flyout", "tap 1"));
            Assert.Contains("Welcome", phone.Do("tap 6", "tap 1"));
            // Disconnecting is expected to empty the token and delete the stored simulator
            // history.
            Assert.Empty(Settings.AccessToken);
            Assert.False(File.Exists(Path.Combine(folder, "simulators_history.json")));
        }

        [Fact]
        public void Report_a_problem_composes_the_mail_with_account_version_and_device()
        {
            var phone = new Phone();
            phone.Do("tap 1", "tap 1", "flyout", "tap 2");
            var name = Settings.Username;
            // The mail is expected to carry two five-character slices of the anonymous username,
            // taken from offsets 10 and 21. The username must be at least 26 characters long, or
            // Substring throws.
            Assert.Contains($"Compte : Non connecté ({name.Substring(10, 5)}|{name.Substring(21, 5)})", phone.Shown);
            Assert.Contains("Version de l'application :", phone.Shown);
            Assert.Contains("Modèle du téléphone :", phone.Shown);
        }

        [Fact]
        public void A_category_changed_elsewhere_is_switched_to_at_the_next_start()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            // The first phone stores a login and a licence. The SDK then switches the category to
            // id 1 with the same token, outside the app.
            new Phone(folder).Do("tap 1", "tap 1");
            var client = new GarlarelClient();
            client.SetAuthorizationHeader(Settings.AccessToken);
            Assert.True(Task.Run(() => client.SetCurrentLicenceCategory(new LicenceCategoryDto { Id = 1 })).Result);
            // A new start on that folder is expected to announce the switch and store the new id.
            Assert.Contains("passé en mode Permis Cyclomoteur", new Phone(folder).Screen);
            Assert.Equal(1, Settings.UserLicenceId);
        }
    }
}
