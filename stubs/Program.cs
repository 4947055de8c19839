// Stand-in for the OpenAI completions API, which cannot be reached here: serves POST /v1/completions
// and answers with one choice made of the prompt's words in reverse order, at most max_tokens of them.
// With OPENAI_STUB_KEY set, a request whose bearer key differs gets 401 and the API's error object.
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
var key = Environment.GetEnvironmentVariable("OPENAI_STUB_KEY");

app.MapPost("/v1/completions", (HttpRequest request, JsonObject body) =>
{
    if (!string.IsNullOrEmpty(key) && request.Headers.Authorization != $"Bearer {key}")
        return Results.Json(new { error = new { code = "invalid_api_key", message = "Incorrect API key provided." } }, statusCode: 401);

    var prompt = body["prompt"] is JsonArray prompts ? (string?)prompts[0] : (string?)body["prompt"];
    var words = (prompt ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Reverse().Take((int?)body["max_tokens"] ?? 16);
    return Results.Json(new
    {
        id = $"cmpl-{Guid.NewGuid():N}",
        @object = "text_completion",
        created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        model = (string?)body["model"],
        choices = new[] { new { text = string.Join(' ', words), index = 0, finish_reason = "stop" } },
    });
});

app.Run();
