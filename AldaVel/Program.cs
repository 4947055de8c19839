/*
 * Configures and starts the web app: Razor components with interactive server rendering, a scoped
 * OpenAiApiService and a FluentMigrator runner for MySQL built from the Database settings, then
 * applies pending migrations before mapping components and serving requests.
 */
using AldaVel.Components;
using AldaVel.Data;
using AldaVel.Migrations;
using FluentMigrator.Runner;

var builder = WebApplication.CreateBuilder(args);
var database = builder.Configuration.GetSection("Database");

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddScoped<OpenAiApiService>();
builder.Services.AddFluentMigratorCore().ConfigureRunner(runner => runner
    .AddMySql5()
    .WithGlobalConnectionString($"Server={database["Server"]}; database={database["Database"]}; UID={database["User"]}; password={database["Password"]}")
    .ScanIn(typeof(CreateLog).Assembly).For.Migrations());

var app = builder.Build();

// Migrations run in a short-lived scope before app.Run, so the schema exists before any request,
// and an exception here stops startup.
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<IMigrationRunner>().MigrateUp();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
