/*
 * Drives a simulated phone app through scripted taps, typing and tab switches, and checks the
 * screen text after each step. The tests cover theory bookmarks, the plan offer on a locked
 * chapter, store purchases, the chat opened from a wrong answer, and offline use. For the purchase
 * tests, a fake billing store is put into the static CrossInAppBilling.Current for one scripted
 * purchase and the previous store is put back afterwards. The offline test runs two Phone
 * instances on one temporary folder, so the second start picks up what the first stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Services.Implementations;
using Plugin.InAppBilling;
using Xunit;

namespace Garlarel.Tests
{
    /// <summary>
    /// xUnit runs tests that share a collection name one after another, which matters because
    /// CrossInAppBilling.Current is static.
    /// </summary>
    [Collection("phone")]
    public class TheoryPlansChatTests
    {
        // A store that takes the payment: the purchase comes back in the given state, later listed as paid.
        class PayingStore : IInAppBilling
        {
            /// <summary>
            /// The state that PurchaseAsync returns; GetPurchasesAsync ignores it.
            /// </summary>
            public PurchaseState State;
            InAppBillingPurchase Purchase(string productId, PurchaseState state) => new InAppBillingPurchase { Id = "GPA.42", ProductId = productId, PurchaseToken = "token42", State = state };
            public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);
            public Task DisconnectAsync() => Task.CompletedTask;
            /// <summary>
            /// Each purchase echoes the requested product with a fixed id and token.
            /// </summary>
            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string a, string p, string o) => Task.FromResult(Purchase(productId, State));
            /// <summary>
            /// Whatever State holds, the listing always reports package_fast as Purchased.
            /// </summary>
            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult<IEnumerable<InAppBillingPurchase>>(new[] { Purchase("package_fast", PurchaseState.Purchased) });
            public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier) => Task.FromResult(true);
        }

        // An anonymous car-licence user buys the pack of the given button from a locked theory chapter, registering first.
        static Phone BuyFromLockedChapter(string pack)
        {
            var phone = new Phone();
            // The user has no account, so picking a pack must first offer account creation; pack
            // is the step that taps the chosen plan button.
            Assert.Contains("Create my account", phone.Do("tap 1", "tap 1", "tab 4", "tap 1", "tap 4", pack));
            // Guid format N gives 32 hex digits, so each run registers a new address and never
            // reuses an earlier account.
            phone.Do($"type 1 {Guid.NewGuid():N}@example.be", "type 2 Secret1!", "type 3 Secret1!", "tap 4");
            return phone;
        }

        /// <summary>
        /// Runs the registration, the purchase and the buy steps with a PayingStore in the given
        /// state, and returns the screen that buy produces.
        /// </summary>
        static string PaidWith(PurchaseState state, string pack, Func<Phone, string> buy)
        {
            var store = CrossInAppBilling.Current;
            CrossInAppBilling.Current = new PayingStore { State = state };
            // The finally block puts the previous store back even when an assertion inside buy
            // throws.
            try { return buy(BuyFromLockedChapter(pack)); }
            finally { CrossInAppBilling.Current = store; }
        }

        [Fact]
        public void A_synthesis_marked_mastered_then_to_work_refreshes_the_theory_bookmarks_and_a_locked_chapter_offers_the_plans()
        {
            var phone = new Phone();
            Assert.Contains("L'essentiel du chapitre 1", phone.Do("tap 1", "tap 1", "tab 4", "tap 1", "tap 1"));
            Assert.Contains("La voie publique", phone.Do("tap 2"));
            // Toggling the same synthesis twice must still list the chapter-1 bookmark.
            Assert.Contains("Les usagers et les conducteurs", phone.Do("tap 1", "tap 2", "tap 1"));
            Assert.Contains("Pass quickly", phone.Do("tap 1", "tap 4"));
        }

        [Fact]
        public void An_anonymous_purchase_registers_first_then_the_unpaid_store_leaves_the_chapters_locked()
        {
            // No PayingStore is installed here, so the purchase is not paid.
            var phone = BuyFromLockedChapter("tap 2");
            Assert.DoesNotContain("(loading...)", phone.Screen);
            Assert.Contains("(image app_locked)", phone.Do("back"));
        }

        [Fact]
        public void A_paid_purchase_reaches_premium_and_unlocks_the_chapters()
        {
            var screen = PaidWith(PurchaseState.Purchased, "tap 3", phone => phone.Do("tap 1"));
            Assert.Contains("Les autoroutes", screen);
            Assert.DoesNotContain("app_locked", screen);
        }

        [Fact]
        public void A_pending_purchase_shows_its_block_and_update_validates_it()
        {
            var screen = PaidWith(PurchaseState.PaymentPending, "tap 4", phone =>
            {
                // Going back and reopening the locked chapter's plans shows the pending purchase.
                Assert.Contains("Pending purchase", phone.Do("back", "tap 4"));
                Assert.Contains("Achat validé", phone.Do("tap 1"));
                return phone.Do("1", "tap 1");
            });
            Assert.Contains("Les autoroutes", screen);
            Assert.DoesNotContain("app_locked", screen);
        }

        [Fact]
        public void The_chat_from_a_wrong_answer_answers_a_typed_question_and_shows_the_error_offline()
        {
            var phone = new Phone();
            var screen = phone.Do("tap 1", "tap 1", "tab 2", "2", "tap 1");
            while (!screen.Contains("Explique-moi mieux")) screen = phone.Do("tap 2");
            Assert.Contains("la bonne réponse est", phone.Do("tap 2"));
            Assert.Contains("Réponse : Non. Garer une voiture sur le trottoir", phone.Do("type 1 Peut-on garer une voiture sur le trottoir ?", "tap 2"));
            // The connection is cut before typing, so the second question gets the connection
            // error.
            Assert.Contains("Pas de connexion", phone.Do("offline", "type 1 Et une moto ?", "tap 2"));
        }

        [Fact]
        public void Offline_the_stored_content_serves_and_a_finished_series_is_sent_at_the_next_start()
        {
            // The second Phone below opens the same folder as its stored content.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var phone = new Phone(folder);
            var screen = phone.Do("tap 1", "tap 1", "offline", "tab 2", "2", "tap 1");
            while (screen.Contains("app_fullscreen")) screen = phone.Do(screen.Contains("<Next>") ? "tap 3" : "tap 2");
            Assert.Contains("You obtained", screen);
            Assert.Contains("L'essentiel du chapitre 2", phone.Do("tap 3", "tab 4", "tap 1", "tap 2"));
            // A new Phone on the same folder acts as the next start, which sends the finished
            // offline series.
            new Phone(folder);
            // Exactly one result for chapter 201, with a count of 1, must reach the server.
            Assert.Equal(1, Task.Run(() => ServiceBase.Client.GetChapterResults()).Result.Single(c => c.ChapterId == 201).Count);
        }
    }
}
