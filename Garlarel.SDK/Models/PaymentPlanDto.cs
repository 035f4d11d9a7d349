/*
 * Payment plan data: a name, a duration in days and a decimal price.
 */
namespace Garlarel.SDK.Models
{
    public class PaymentPlanDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int NbrOfDays { get; set; }
        public decimal Price { get; set; }
    }
}
