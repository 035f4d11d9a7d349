/*
 * Carries a chatbot question with an optional chat id, extra input, image description and earlier
 * exchanges; Type is "Response" unless set otherwise.
 */
using System;
using System.Collections.Generic;

namespace Garlarel.SDK.Models;

public class ChatbotRequestDto
{
    public string? Chat_id { get; set; }
    public string Question { get; set; }
    public string? Question_input { get; set; }
    public string? Image_description { get; set; }
    public string Type { get; set; } = "Response";
    public List<ChatbotHistory>? Chat_history { get; set; }    
}
