/*
 * Plays series through the phone screen, covering exercises, the games and a classic exam, and
 * reads scores and question counters from the rendered text with regular expressions. Finish
 * answers questions until the fullscreen series page is gone, and several tests check the result
 * page it returns. Each test starts a new Phone on a fresh folder, then takes the first choice on
 * the welcome screen and on the licence list.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Garlarel.Tests
{
    [Collection("phone")]
    public class SeriesTests
    {
        // Answers with the first proposal, going on after each correction, until the series ends.
        static string Finish(Phone phone, string screen)
        {
            while (screen.Contains("app_fullscreen")) screen = phone.Do(screen.Contains("<Next>") ? "tap 3" : "tap 2");
            // The screen returned is the first one without "app_fullscreen", the page the series
            // ends on.
            return screen;
        }

        [Fact]
        public void The_progress_tab_shows_the_sample_gauge_then_the_success_rate_and_advices_that_open_what_they_say()
        {
            var phone = new Phone();
            // Before any series, the new user's gauge is expected to show the sample value 82.
            Assert.Contains("SfCircularGauge: 82", phone.Do("tap 1", "tap 1"));
            // One series from the second tab is finished so the progress tab has a result. Its
            // advice buttons are then expected to open the chatbot, a ten-question game and the
            // plans.
            Finish(phone, phone.Do("tab 2", "1"));
            var screen = phone.Do("tap 3", "tab 1");
            Assert.Contains("Success rate", screen);
            Assert.Contains("Fais un petit jeu !", screen);
            Assert.Contains("CodeGPT", phone.Do("tap 2"));
            Assert.Contains("1/10", phone.Do("back", "tap 5"));
            Assert.Contains("Our plans", phone.Do("back", "tap 1"));
            // Offline, leaving the progress tab and coming back is expected to show "No
            // connection".
            Assert.Contains("No connection", phone.Do("back", "offline", "tab 2", "tab 1"));
        }

        [Fact]
        public void The_exercices_tab_greets_once_offers_the_plans_for_a_locked_chapter_and_opens_the_games()
        {
            var phone = new Phone();
            var screen = phone.Do("tap 1", "tap 1", "tab 2");
            Assert.Contains("Le mode Exercices", screen);
            Assert.Contains("(image app_locked)", screen);
            // A locked chapter is expected to offer premium, and "1" is expected to open the
            // plans.
            Assert.Contains("Passer premium ?", phone.Do("2", "tap 4"));
            Assert.Contains("Our plans", phone.Do("1"));
            // The game's best score is read as "Ton record : N/10" and is then expected on the
            // game list as "N /10", with the space.
            var record = int.Parse(Regex.Match(Finish(phone, phone.Do("back", "tap 9")), @"Ton record : (\d+)/10").Groups[1].Value);
            Assert.Contains($"{record} /10", phone.Do("tap 3"));
            phone.Do("tap 10", "tap 1");
            // The last button is expected to hand a store link to the device host.
            Assert.Contains("market://details?id=", phone.Shown);
        }

        [Fact]
        public void A_wrong_exercise_answer_shows_the_right_and_given_answers_and_the_remarks_then_next()
        {
            var phone = new Phone();
            var screen = phone.Do("tap 1", "tap 1", "tab 2", "2", "tap 1");
            Assert.Contains("Zoomez pour plus de détails", phone.Do("tap 1"));
            screen = phone.Do("back");
            string given, number;
            do
            {
                // Before each answer the test keeps the N/15 counter and the first proposal's
                // text, found under "[2] row:". When a wrong answer stops on <Next>, both values
                // belong to the question just answered.
                number = Regex.Match(screen, @"\n(\d+)/15\n").Groups[1].Value;
                given = Regex.Match(screen, @"\[2\] row:\n  (.+)\n").Groups[1].Value;
                screen = phone.Do("tap 2");
            } while (!screen.Contains("<Next>"));
            // The correction is expected to show the answer given, the remarks and the explanation
            // button, and Next moves on to N + 1.
            Assert.Contains(given, screen);
            Assert.Contains("Remarques", screen);
            Assert.Contains("Explique-moi mieux", screen);
            Assert.Contains($"{int.Parse(number) + 1}/15", phone.Do("tap 3"));
        }

        [Fact]
        public void An_exercise_series_ends_on_its_result_with_the_progression_the_answers_and_restart()
        {
            var phone = new Phone();
            var screen = Finish(phone, phone.Do("tap 1", "tap 1", "tab 2", "2", "tap 1"));
            // Integer percentage: 13/15 gives 86 and 12/15 gives 80, both successes, while 11/15
            // gives 73, which shows NOT OBTAINED.
            var score = int.Parse(Regex.Match(screen, @"You obtained (\d+)/15").Groups[1].Value) * 100 / 15;
            Assert.Contains(score >= 80 ? "SUCCESS" : "NOT OBTAINED", screen);
            Assert.Contains($"+{score}%", screen);
            // The result page leads to the answers with their remarks and to a restart at 1/15.
            // Back on the chapter list, the chapter shows the same percentage.
            Assert.Contains("Remarks", phone.Do("tap 1", "tap 1"));
            Assert.Contains("1/15", phone.Do("back", "tap 2"));
            Assert.Contains($"{score} %", phone.Do("back"));
        }

        [Fact]
        public void A_classic_exam_starts_from_its_details_and_its_timer_moves_on_while_a_free_user_is_offered_the_plans()
        {
            var phone = new Phone();
            var screen = phone.Do("tap 1", "tap 1", "tab 3", "1");
            Assert.Contains("Available soon", screen);
            Assert.Contains("Our plans", phone.Do("tap 1", "tap 1"));
            // After these taps the classic exam shows 2/50, and no <Next> button.
            Assert.Contains("2/50", phone.Do("back", "tap 2", "tap 2"));
            Assert.DoesNotContain("<Next>", screen = phone.Screen);
            var watch = Stopwatch.StartNew();
            while (!screen.Contains("3/50") && watch.ElapsedMilliseconds < 40000) screen = phone.Do("online");
            Assert.Contains("3/50", screen);
        }
    }
}
