/*
 * Holds user-facing account data: the bot profile settings, the payment plan names and the profile
 * summary.
 */
using System;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Garlarel.SDK.Models
{
    public class UserBotProfileDto
    {
        public string UserId { get; set; }
        public string ConversationId { get; set; }
        public int LicenceId { get; set; }
        public bool IsWithDailyTest { get; set; }
        /// <summary>
        /// Newtonsoft serializes a TimeSpan as a string such as "08:00:00", so the daily test time
        /// travels in that form.
        /// </summary>
        public TimeSpan DailyTestHour { get; set; }
        public int FreeTestsLeft { get; set; }
        public string AccessToken { get; set; }
        public string ConversationReference { get; set; }
        public bool IsPremiumUser { get; set; }
    }

    /// <summary>
    /// Serialized by member name through StringEnumConverter, so names such as GOLD are the exact
    /// wire strings.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentPlanTypeDto 
    {
        INVITE,
        BASIC,
        GOLD,
        ETUDIANT,
        DIAMOND,
        ULTIMATE
    }

    public class UserProfile
    {
        public string UserId { get; set; }
        public string Email { get; set; }
        public bool HasRegistered { get; set; }
        public bool IsAnonymous { get; set; }
        public string LoginProvider { get; set; }
        public int RemainingInvites { get; set; }
        public int RemainingDays { get; set; }
        /// <summary>
        /// Null when the user has no premium expiration date.
        /// </summary>
        public DateTime? PremiumExpirationDate { get; set; }
        /// <summary>
        /// Kept as a plain string, so no enum conversion or validation against PaymentPlanTypeDto
        /// happens when it is read.
        /// </summary>
        public string PayementPlan { get; set; }
        public bool IsPremium { get; set; }
        public bool HasBotProfile { get; set; }
        public string BotLinkUrl { get; set; }
        public bool HasDismissedBotInfo {get;set;}
        public int CurrentCategoryId { get; set; }
    }
}
