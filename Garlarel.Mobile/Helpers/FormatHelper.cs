/*
 * Formats a TimeSpan as French text from only its Minutes and Seconds components, so hours and
 * days are dropped: 1 h 5 min 10 s reads as 5 minutes and 10 seconds.
 */
using System;

namespace Garlarel.Mobile.Helpers
{
    public static class FormatHelper
    {
        public static string FormatDurationInText(TimeSpan duration)
        {
            string minutesText = "minutes";
            if (duration.Minutes <= 1)
            {
                minutesText = "minute";
            }

            string secondsText = "seconde";
            if (duration.Seconds >= 1)
            {
                secondsText = "secondes";
            }
            return String.Format("{0} {1} et {2} {3}", duration.Minutes, minutesText, duration.Seconds, secondsText);
        }

        public static string FormatDurationInShortText(TimeSpan duration)
        {
            string result = "";
            string minutesTextAbr = "min";
            string secondsText = "sec";

            // Under one minute only seconds appear, e.g. 45 s gives "45 secondes". Otherwise both
            // parts are abbreviated, e.g. 2 min 30 s gives "2min 30sec".
            if (duration.Minutes == 0)
            {
                secondsText = "seconde";
                if (duration.Seconds > 0)
                {
                    secondsText += "s";
                }

                result = string.Format("{0} {1}", duration.Seconds, secondsText);
            }
            else
            {
                result = string.Format("{0}{1} {2}{3}", duration.Minutes, minutesTextAbr, duration.Seconds, secondsText);
            }

            return result;
        }
    }
}
