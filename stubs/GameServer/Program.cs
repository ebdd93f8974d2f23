// Stand-in for Tactile Wars' game server: the JSON routes of the game and of its shop, and the status document, on 127.0.0.1.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Program
{
	public static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5080";
		Start("http://127.0.0.1:" + port).WaitForShutdown();
	}

	// Starts the server on url (http://127.0.0.1:port); dispose or StopAsync the app to stop it.
	public static WebApplication Start(string url)
	{
		var builder = WebApplication.CreateSlimBuilder();
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		builder.WebHost.UseUrls(url);
		var app = builder.Build();
		var game = new Game();

		app.MapPost("/json/TactileWars/v1/{**route}", async (string route, HttpRequest request) =>
			Answer(game.Call(route, await Body(request))));
		app.MapMethods("/json/Store/v2/{**route}", new[] { "GET", "POST" }, async (string route, HttpRequest request) =>
		{
			var fields = await Body(request);
			foreach (var q in request.Query)
				fields[q.Key] = q.Value.Count > 1 ? new JsonArray(q.Value.Select(v => (JsonNode)JsonValue.Create(v)).ToArray()) : q.Value.ToString();
			return Answer(game.Shop.Call(route, fields));
		});
		// Maintenance is on while GAMESERVER_MAINTENANCE is 1.
		app.MapGet("/status/tactilewars.json", () => Answer(new JsonObject
		{
			["status"] = Environment.GetEnvironmentVariable("GAMESERVER_MAINTENANCE") == "1" ? 1 : 0,
			["description"] = new JsonObject { ["en"] = "The server is under maintenance.", ["fr"] = "Le serveur est en maintenance." },
		}));
		app.Start();
		return app;
	}

	static async Task<JsonObject> Body(HttpRequest request)
	{
		string text = await new StreamReader(request.Body).ReadToEndAsync();
		return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
	}

	static readonly JsonSerializerOptions Relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static IResult Answer(JsonNode answer) => Results.Text(answer.ToJsonString(Relaxed), "application/json");
}
