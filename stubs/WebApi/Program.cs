// Stand-in for the maker's web API on this machine (start: dotnet run --project stubs/WebApi --
// --urls http://localhost:5080 [--content <folder>]). It answers what the app itself calls:
//   GET  api/global/modules                 the modules it is given (content/api/global/modules.json)
//   GET  api/global/region-info             this machine's region
//   GET  api/<scope>/db/check-for-updates   whether the package it holds (content/api/<scope>/db/data.zip
//                                           with data.info.json) is newer than the "tick" asked
//   GET  api/<scope>/db                     that package
//   POST api/<scope>/activity-snapshots     stores the snapshots and answers them as created
// and for any other path serves the JSON document it was given for it (content/<path>.json; with
// ?delayMs=N after N ms, as a slow network would), or stores what is posted to it
// (content/posted/<path>/) and answers it back. Each request is logged to content/requests.log with
// the user named by its bearer token and the audience the token was issued for ("-" without one).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var content = Path.GetFullPath(builder.Configuration["content"] ?? Path.Combine(AppContext.BaseDirectory, "content"));

app.Use(async (context, next) =>
{
	var (user, audience) = ("-", "-");
	var bearer = context.Request.Headers.Authorization.ToString();
	if (bearer.StartsWith("Bearer ") && bearer.Split('.') is { Length: 3 } parts)
	{
		var payload = parts[1].Replace('-', '+').Replace('_', '/');
		var claims = JsonNode.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=')));
		user = claims?["sub"]?.GetValue<string>() ?? "?";
		audience = claims?["aud"]?.ToString() ?? "?";
	}
	lock (content) File.AppendAllText(Path.Combine(content, "requests.log"), $"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} user={user} aud={audience}{Environment.NewLine}");
	await next();
});

string Local(string path) => Path.GetFullPath(Path.Combine(content, path.Replace('/', Path.DirectorySeparatorChar)));
bool Inside(string file) => file.StartsWith(content + Path.DirectorySeparatorChar);

app.MapGet("/api/global/region-info", () =>
{
	var region = RegionInfo.CurrentRegion;
	return Results.Json(new { code = region.TwoLetterISORegionName, name = region.Name, isImperial = !region.IsMetric });
});

app.MapGet("/api/{scope}/db/check-for-updates", (string scope, long? tick) =>
{
	var info = Local($"api/{scope}/db/data.info.json");
	var package = Local($"api/{scope}/db/data.zip");
	if (!Inside(info) || !File.Exists(info) || !File.Exists(package)) return Results.Json(new { canUpdate = false, packageSize = 0 });
	var held = JsonNode.Parse(File.ReadAllText(info))?["UpdateDateTick"]?.GetValue<long>() ?? 0;
	return Results.Json(new { canUpdate = held > (tick ?? 0), packageSize = new FileInfo(package).Length });
});

app.MapGet("/api/{scope}/db", (string scope) =>
{
	var package = Local($"api/{scope}/db/data.zip");
	return Inside(package) && File.Exists(package) ? Results.File(package, "application/zip") : Results.NotFound();
});

app.MapPost("/api/{scope}/activity-snapshots", async (string scope, HttpRequest request) =>
{
	var posted = await JsonNode.ParseAsync(request.Body);
	Store($"api/{scope}/activity-snapshots", posted);
	var ids = (posted?["snapshots"]?.AsArray() ?? new JsonArray()).Select(x => x?["uniqueId"]?.GetValue<string>()).Where(x => Guid.TryParse(x, out _)).ToArray();
	return Results.Json(new { created = ids, updated = Array.Empty<string>(), failed = Array.Empty<string>(), errors = new { } });
});

app.MapGet("/{**path}", async (string path, int? delayMs, CancellationToken cancellationToken) =>
{
	if (delayMs > 0) await Task.Delay(delayMs.Value, cancellationToken);
	var file = Local(path.TrimEnd('/') + ".json");
	return Inside(file) && File.Exists(file) ? Results.Text(File.ReadAllText(file), "application/json") : Results.NotFound(new { error = "not found", path });
});

app.MapPost("/{**path}", async (string path, HttpRequest request) =>
{
	var posted = await JsonNode.ParseAsync(request.Body);
	Store(path, posted);
	return Results.Json(posted);
});

void Store(string path, JsonNode posted)
{
	var folder = Local(Path.Combine("posted", path.Trim('/')));
	if (!Inside(folder)) return;
	Directory.CreateDirectory(folder);
	File.WriteAllText(Path.Combine(folder, $"{DateTime.UtcNow.Ticks}.json"), posted?.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) ?? "null");
}

app.Run();
