/*
 * String constants naming the three ways a language model can be reached.
 */
namespace CyroTra
{
    public static class LLMAccessMothod
    {
    
        public const string Cloud = "cloud";
        public const string Local_ApiKey = "local-apikey";
        public const string local_LLM = "local-llm";
    }
}
