/*
 * Groups a payment plan id, transaction id, extra message and assistant flag for a user access
 * request.
 */
namespace Garlarel.SDK.Models;

public class UserAccessRequestDto
{
    public int PaymentPlansId { get; set; }
    public string TransactionId { get; set; }
    public string AdditionalMessage { get; set; }
    public bool WithAssistant { get; set; }
}
