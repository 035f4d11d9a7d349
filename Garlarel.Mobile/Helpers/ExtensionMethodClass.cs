/*
 * Extension that turns a past DateTime into a French relative-time phrase. It measures the seconds
 * elapsed since the local clock's now and picks the first bucket that fits.
 */
using System;

namespace Garlarel.Mobile.Helpers
{
    public static class ExtensionMethodClass
    {
        public static string ToTimeSinceString(this DateTime value)
        {
            // Compares raw ticks against local DateTime.Now, so value is expected in local time; a
            // future value gives a negative delta and falls into the first bucket.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - value.Ticks);
            double delta = ts.TotalSeconds;

            if (delta <= 60)
            {
                return "à l'instant";
            }
            if (delta < 60 * 60) // Minuts
            {
                return string.Format("il y a {0} minutes", ts.Minutes);
            }

            if (delta < 120 * 60) // 2 Hours
            {
                return "il y a une heure";
            }
            if (delta < 24 * 60 * 60) // < 1 day
            {
                return string.Format("il y a {0} heures", ts.Hours);
            }

            if (delta < 48 * 60 * 60)
            {
                return "hier";
            }
            if (delta < 30 * 24 * 60 * 60)
            {
                return string.Format("il y a {0} jours", ts.Days);
            }
            // Months count as 30 days, so 75 days gives 2 months. From 360 to 364 days this branch
            // is skipped, and the year floor of 0 yields the one-year phrase.
            if (delta < 12 * 30 * 24 * 60 * 60)
            {
                int months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
                if (months > 1)
                {
                    return string.Format("il y a {0} mois", months);
                }
                return "il y a un mois";
            }
            int years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
            if (years > 1)
            {
                return string.Format("il y a {0} ans", years);
            }
            return "il y a un an";
        }
    }
}
