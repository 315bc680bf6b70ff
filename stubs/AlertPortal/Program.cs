// Stand-in for the alert portal server, which can't be reached here: its sign-in and alert API over
// HTTP on 127.0.0.1, at the port given as the first argument. Users and alerts come from portal.json
// beside it; their state is kept in memory while it runs.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

var baseUrl = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5000");
var data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "portal.json"))).RootElement;
var users = data.GetProperty("users").Deserialize<Dictionary<string, string>>();
var alerts = data.GetProperty("alerts").Deserialize<List<Alert>>();
var tokens = new ConcurrentDictionary<string, string>();

var app = WebApplication.Create(new[] { "--Logging:LogLevel:Microsoft.AspNetCore=Warning" });
app.Urls.Add(baseUrl);

bool SignedIn(HttpRequest request) =>
    request.Headers.Authorization.ToString() is var header && header.StartsWith("Bearer ") && tokens.ContainsKey(header.Substring(7));

object Show(Alert alert) => new
{
    alert.id, alert.name, alert.is_active, alert.master_category, alert.master_category_translation,
    activate_url = $"{baseUrl}/api/v1/alerts/{alert.id}/activate",
    disable_url = $"{baseUrl}/api/v1/alerts/{alert.id}/disable"
};

app.MapPost("/api/v1/user/authenticate", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
    string login = form?["login"], password = form?["password"];
    if (login == null || !users.TryGetValue(login, out var known) || known != password)
        return Results.Json(new { error = "Invalid login or password" }, statusCode: 401);
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    tokens[token] = login;
    return Results.Json(new { auth_token = token, api_url = baseUrl });
});

app.MapGet("/api/v1/alerts", (HttpRequest request) =>
{
    if (!SignedIn(request))
        return Results.Json(new { error = "Unauthorized" }, statusCode: 401);
    lock (alerts)
        return Results.Json(new { alerts = alerts.Select(Show).ToList() });
});

app.MapMethods("/api/v1/alerts/{id:int}/{change:regex(^(activate|disable)$)}", new[] { "PATCH" }, (HttpRequest request, int id, string change) =>
{
    if (!SignedIn(request))
        return Results.Json(new { error = "Unauthorized" }, statusCode: 401);
    lock (alerts)
    {
        var alert = alerts.Find(a => a.id == id);
        if (alert == null)
            return Results.Json(new { error = "Not found" }, statusCode: 404);
        alert.is_active = change == "activate";
        return Results.Json(new { alert = Show(alert) });
    }
});

app.Run();

class Alert
{
    public int id { get; set; }
    public string name { get; set; }
    public bool is_active { get; set; }
    public string master_category { get; set; }
    public string master_category_translation { get; set; }
}
