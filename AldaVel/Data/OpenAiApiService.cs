/*
 * Sends a prompt to the OpenAI completions endpoint and returns the generated text.
 * CreateCompletition first repeats the CompletitionInputModel limits, so bad input throws before
 * any network request, then turns an unsuccessful result into an exception carrying the error code
 * and message.
 */
using Betalgo.Ranul.OpenAI.Interfaces;
using Betalgo.Ranul.OpenAI.Managers;
using Betalgo.Ranul.OpenAI;
using Betalgo.Ranul.OpenAI.ObjectModels.RequestModels;
using Betalgo.Ranul.OpenAI.ObjectModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace AldaVel.Data;

public class OpenAiApiService
{
    /// <summary>
    /// One client is created per service instance, with BaseDomain read from the OPENAI_BASE_DOMAIN
    /// environment variable at construction.
    /// </summary>
    private OpenAIService openAiService = new OpenAIService(new OpenAIOptions { ApiKey = "YOUR_OPENAI_API_KEY", BaseDomain = Environment.GetEnvironmentVariable("OPENAI_BASE_DOMAIN") });

    public async Task<string> CreateCompletition(string inputText, int responseTokenCount, float creativity)
    {
        // For example, creativity 2.5 or a 1001-character prompt throws, while 50 tokens with
        // creativity 0 passes.
        if (responseTokenCount < 50 || responseTokenCount > 1000 || creativity < 0 || creativity > 2 || string.IsNullOrWhiteSpace(inputText) || inputText.Length>1000)
        {
            throw new ArgumentOutOfRangeException("Some arguments are out of range");
        }

        var completionResult = await openAiService.Completions.CreateCompletion(new CompletionCreateRequest
        {
            Prompt = inputText,
            Model = Models.TextDavinciV3,
            Temperature = creativity,
            MaxTokens = responseTokenCount,
            
        });

        if (completionResult.Successful)
        {
            // Only the first choice's text is returned.
            return completionResult.Choices.FirstOrDefault().Text;

        }
        else
        {
            if (completionResult.Error == null)
            {
                throw new Exception("Unknown Error");
            }
            throw new Exception($"{completionResult.Error.Code}: {completionResult.Error.Message}");
        }
    }
}
