/*
 * Advice card data: the kind of suggested next action, taken from the ProgressAdviseType values,
 * plus the title, subtitle and image shown for it.
 */
using System;

namespace Garlarel.Mobile.Models
{
    public enum ProgressAdviseType
    {
        DoSomeExercices,
        ReadSomeTheory,
        ReadAgainSomeTheory,
        DoSomeExams,
        PlayPriorityGame,
        TakeASmartTest,
        TakeAUltimateTest,
        CreateAccount,
        CreateAccountUrgent,
        GoPremium,
        AskToCodeGPT
    }

    public class ProgressAdvise
    {
        public ProgressAdviseType Type { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Image { get; set; }
    }
}
