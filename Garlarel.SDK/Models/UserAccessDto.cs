/*
 * Records when an access started; PaymentPlansId is null when no plan is attached.
 */
using System;



namespace Garlarel.SDK.Models
{
    public class UserAccessDto
    {
        public DateTime StartDate { get; set; }
        public int? PaymentPlansId { get; set; }
    }  
}
