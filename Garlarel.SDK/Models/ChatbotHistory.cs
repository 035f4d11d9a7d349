/*
 * Holds one past chatbot exchange: a nested Inputs object with the question fields and a nested
 * Outputs object with the reply text.
 */
namespace Garlarel.SDK.Models;

public class ChatbotHistory
{
    public Inputs inputs { get; set; }
    public Outputs outputs { get; set; }

    public class Inputs
    {
        public string question { get; set; }
        public string image_description { get; set; }
        public string question_input { get; set; }
    }
    public class Outputs
    {
        public string output { get; set; }
    }

}
