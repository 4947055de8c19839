/*
 * Integration tests drive the app built from Program.cs against a live MariaDB database, checking
 * startup migration, rollback, the Home form's validation and logging, DatabaseService recovery,
 * model validation limits and API error reporting. All tests share one database, so parallel runs
 * are disabled and tests that change the schema or environment restore it in finally blocks.
 */
using System.ComponentModel.DataAnnotations;
using AldaVel.Components.Pages;
using AldaVel.Data;
using Bunit;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Processors;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnitTests;

/// <summary>
/// Starts the app as Program.cs joins it, against the MariaDB database and the OpenAI stand-ins
/// that run.sh starts.
/// </summary>
public class AppTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> app;
    private readonly IServiceProvider services;

    public AppTests(WebApplicationFactory<Program> app)
    {
        this.app = app;
        // Query and the migration test take their services from this scope, so SQL checks hit the
        // database the app migrated.
        services = app.Services.CreateScope().ServiceProvider;
    }

    private object? Query(string sql)
    {
        // Each call opens its own connection, disposed on return; ExecuteScalar yields the first
        // column of the first row, or null when no row comes back.
        using var connection = new MySqlConnection(services.GetRequiredService<IOptions<ProcessorOptions>>().Value.ConnectionString);
        connection.Open();
        return new MySqlCommand(sql, connection).ExecuteScalar();
    }

    /// <summary>
    /// Gives 1 while the log migration is applied and 0 after rollback; MySQL returns COUNT(*) as a
    /// long.
    /// </summary>
    private long LogTables() => (long)Query("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = 'ApiRequestLog'")!;

    [Fact]
    public async Task StartAppliesMigrationAndServesPage()
    {
        var page = await app.CreateClient().GetStringAsync("/");

        Assert.Contains("name=\"model.InputText\"", page);
        Assert.Equal(1, LogTables());
    }

    [Fact]
    public void MigrateDownDropsLog()
    {
        var runner = services.GetRequiredService<IMigrationRunner>();
        try
        {
            // Target version 0 rolls back every migration; the finally applies them again so later
            // tests still find the log table.
            runner.MigrateDown(0);
            Assert.Equal(0, LogTables());
        }
        finally
        {
            runner.MigrateUp();
        }
    }

    [Fact]
    public void PageValidatesThenShowsReplyAndLogsIt()
    {
        using var context = new BunitContext();
        context.Services.AddFallbackServiceProvider(services);
        var page = context.Render<Home>();
        // Counted before submitting, so the check below needs exactly one new row whatever earlier
        // tests logged.
        var rows = (long)Query("SELECT COUNT(*) FROM ApiRequestLog")!;

        page.Find("form").Submit();
        Assert.Contains("Input text is required", page.Markup);

        page.Find("textarea").Change("one two three");
        page.Find("input[name='model.Creativity']").Change("0.5");
        page.Find("form").Submit();
        // The reply arrives asynchronously, so the assertion is retried until it passes or times
        // out; the expected text is the input's words reversed.
        page.WaitForAssertion(() => Assert.Equal("three two one", page.Find("#reply").TextContent));

        Assert.Equal(rows + 1, (long)Query("SELECT COUNT(*) FROM ApiRequestLog")!);
        // 50 is the token count the form left unchanged; the row must hold prompt, tokens,
        // creativity and reply in that order.
        Assert.Equal("one two three|50|0.5|three two one", Query("SELECT CONCAT_WS('|', request, responseTokenCount, creativity, response) FROM ApiRequestLog ORDER BY id DESC LIMIT 1"));
    }

    [Fact]
    public void OpenConnRefusesEmptyDatabaseName()
    {
        var exception = Assert.Throws<Exception>(() => new DatabaseService("localhost", "", "aldavel", "aldavel").OpenConn());
        Assert.Equal("Database connection failed", exception.Message);
    }

    [Fact]
    public void LogQueryOpensAgainAfterFailedOpen()
    {
        var databaseService = new DatabaseService("localhost", "aldavel", "aldavel", "wrong password");
        // The failed open must not leave the instance stuck: after Password is corrected, the same
        // object connects and logs, returning true.
        Assert.Throws<MySqlException>(() => databaseService.LogQuery("a", 50, 0, "a", 1));

        databaseService.Password = "aldavel";
        Assert.True(databaseService.LogQuery("a", 50, 0, "a", 1));
        databaseService.Close();
    }

    [Fact]
    public void ModelRejectsWhatTheServiceRejects()
    {
        // Each model breaks one limit: empty or 1001-character text, 49 or 1001 tokens, creativity
        // 2.4 or -0.4.
        var invalid = new[]
        {
            new CompletitionInputModel { InputText = "" },
            new CompletitionInputModel { InputText = new string('a', 1001) },
            new CompletitionInputModel { InputText = "a", ResponseTokenCount = 49 },
            new CompletitionInputModel { InputText = "a", ResponseTokenCount = 1001 },
            new CompletitionInputModel { InputText = "a", Creativity = 2.4f },
            new CompletitionInputModel { InputText = "a", Creativity = -0.4f },
        };

        var valid = new CompletitionInputModel { InputText = "a", Creativity = 2 };

        Assert.True(Validator.TryValidateObject(valid, new(valid), null, true));
        Assert.All(invalid, model => Assert.False(Validator.TryValidateObject(model, new(model), null, true)));
    }

    [Fact]
    public async Task ServiceReportsApiError()
    {
        var baseDomain = Environment.GetEnvironmentVariable("OPENAI_BASE_DOMAIN");
        // Switches the service to the key-checking endpoint; the exception message joins the API
        // error's code and message with ": ".
        Environment.SetEnvironmentVariable("OPENAI_BASE_DOMAIN", Environment.GetEnvironmentVariable("OPENAI_KEYED_BASE_DOMAIN"));
        try
        {
            var exception = await Assert.ThrowsAsync<Exception>(() => new OpenAiApiService().CreateCompletition("hello", 50, 0));
            Assert.Equal("invalid_api_key: Incorrect API key provided.", exception.Message);
        }
        finally
        {
            Environment.SetEnvironmentVariable("OPENAI_BASE_DOMAIN", baseDomain);
        }
    }
}
