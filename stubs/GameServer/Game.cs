// Stand-in for Tactile Wars' game server: its players, kept in memory, and the routes of /json/TactileWars/v1/.
using System.Text.Json.Nodes;

namespace GameServer;

public sealed class Player
{
	public int Id;
	public string Hash;
	public JsonObject Fields;
	public string Name => Json.Str(Fields["name"]);
	public int Elo => Json.Int(Fields["elo"]);
	public int League => Elo < 800 ? 0 : Elo < 1200 ? 1 : Elo < 2000 ? 2 : 3;
}

public sealed class Game
{
	// Fields the client may not set through Player/Update.
	static readonly string[] ReadOnly = { "id", "name", "hard_currency", "elo", "data" };
	// Routes the client sends whose answer it does not read.
	static readonly string[] Acknowledged = { "Player/PillagePieces", "Player/GetPieces", "Player/UpdateDailyQuest" };

	readonly List<Player> players = new();
	readonly Dictionary<int, Player> sessions = new();
	readonly Dictionary<string, Player> apiKeys = new();
	int nextSession = 1;
	public readonly Shop Shop;

	public Game() { Shop = new Shop(this); }

	public JsonObject Call(string route, JsonObject q)
	{
		lock (this)
		{
			if (route == "Player/Create") return Create(q);
			if (route == "Player/Get")
			{
				string wanted = Json.Str(q["player_to_get"]);
				var found = players.Find(p => p.Name == wanted || p.Id.ToString() == wanted);
				return found == null ? Json.Error("UNKNOWN_PLAYER") : View(found);
			}
			if (route.StartsWith("Ladder/")) return Ladder(route, q);

			var player = Auth(q);
			if (player == null) return Json.Error("BAD_PLAYER");
			switch (route)
			{
				case "Player/Connect":
					sessions[nextSession] = player;
					return Json.Ok(new JsonObject
					{
						["session_id"] = nextSession++,
						["shop_version"] = Shop.Version,
						["last_news"] = Shop.News.DeepClone(),
					});
				case "Player/Pull":
					var pulled = View(player);
					player.Fields["unviewed"] = new JsonArray(); // the defender has now seen the games played against him
					return pulled;
				case "Player/Update":
					// Objects are kept as text, but the collection as the object it is (the client reads it back as one).
					foreach (var field in (q["fields"] as JsonObject ?? new JsonObject()).ToList())
						if (!ReadOnly.Contains(field.Key))
							player.Fields[field.Key] = field.Value is JsonValue or null || field.Key == "collection" ? field.Value?.DeepClone() : field.Value.ToJsonString();
					return Json.Ok();
				case "Player/FinalizeAccount":
					string finalName = Json.Str(q["final_name"]);
					if (players.Exists(p => p != player && p.Name == finalName)) return Json.Error("NAME_TAKEN");
					player.Fields["name"] = finalName;
					player.Fields["color"] = Json.Int(q["final_color"]);
					return Json.Ok();
				case "Player/SetData":
					player.Fields["data"]![Json.Str(q["key"])] = q["value"]?.DeepClone();
					return Json.Ok();
				case "Player/UseKey":
					if (Json.Int(player.Fields["player_keys"]) <= 0) return Json.Error("NO_KEY");
					player.Fields["player_keys"] = Json.Int(player.Fields["player_keys"]) - 1;
					return Json.Ok(new JsonObject { ["current_drop"] = new JsonObject() });
				case "Player/SetSkin":
					player.Fields["current_skin"] = new JsonObject { ["item"] = Json.Int(q["skin_id"]) };
					return Json.Ok();
				case "Player/UpdateBoss":
					player.Fields["boss"] = q["definition"]?.DeepClone();
					return Json.Ok();
				case "Player/ModifyAchievement":
					var success = JsonNode.Parse(Json.Str(player.Fields["success"]) ?? "{}") as JsonObject ?? new JsonObject();
					foreach (var item in q["success"] is JsonArray sent ? sent.OfType<JsonObject>() : new[] { q["success"] as JsonObject ?? new JsonObject() })
						foreach (var entry in item.ToList())
							success[entry.Key] = entry.Value?.DeepClone();
					player.Fields["success"] = success.ToJsonString();
					return Json.Ok(new JsonObject { ["cards"] = new JsonArray() });
				case "Player/GetGiftCode":
					player.Fields["gift_code"] ??= "TW" + player.Id.ToString("X6");
					return Json.Ok(new JsonObject { ["gift_code"] = Json.Str(player.Fields["gift_code"]) });
				case "Player/CreateApiKey":
					string key = Guid.NewGuid().ToString("N");
					apiKeys[key] = player;
					return Json.Ok(new JsonObject { ["key"] = key });
				case "Player/GetRandoms": // players of the asked colour, the nearest in level (then the newest) first
					var list = new JsonArray();
					foreach (var other in players.Where(p => p != player && p.Name != null && Json.Int(p.Fields["color"]) == Json.Int(q["color"])).OrderBy(p => Math.Abs(Json.Int(p.Fields["level"]) - Json.Int(player.Fields["level"]))).ThenByDescending(p => p.Id).Take(5))
						list.Add(View(other));
					return list.Count == 0 ? Json.Error("NO_OPPONENT") : Json.Ok(new JsonObject { ["list"] = list });
				case "Player/GetOrderRewards":
					return Shop.Rewards(player, Json.Int(q["order_id"]));
				case "Player/TryBossOfTheDay":
				case "Player/BeatBoss":
					return Json.Ok(new JsonObject { ["drop"] = new JsonArray() });
				case "Player/CollectCard": // the card joins the player's collection, collected
					var owned = Entry(player, Json.Str(q["item_id"]));
					string card = Json.Str(q["card_id"]);
					if (!owned["unlocked"]!.AsArray().Any(c => Json.Str(c?["id"]) == card))
						owned["unlocked"]!.AsArray().Add(new JsonObject { ["id"] = card });
					owned["not_collected"]!.AsArray().RemoveAll(c => Json.Str(c?["id"]) == card);
					return Json.Ok();
				case "Player/StartAttack": // one card that the attacker lacks, to find on a tile of the attacked area, under one of its defence items
					var items = JsonNode.Parse(Json.Str(players.Find(p => p.Id == Json.Int(q["defender"]))?.Fields["map_informations"]) ?? "{}")?[Json.Str(q["area_id"])]?["items"] as JsonArray;
					var held = Enumerable.Range(0, items?.Count ?? 0).Where(i => Json.Int(items![i]?["id"]) > 0).ToList();
					int tile = held.Count > 0 ? held[Random.Shared.Next(held.Count)] : Random.Shared.Next(12);
					var lacked = Shop.Cards.Where(c => !Owns(player, c.Item, c.Card)).ToList();
					var drop = new JsonObject();
					if (lacked.Count > 0)
					{
						var (item, id, rarity) = lacked[Random.Shared.Next(lacked.Count)];
						drop[tile.ToString()] = new JsonObject { ["rarity"] = rarity, ["item_id"] = item, ["card_id"] = id };
					}
					return Json.Ok(new JsonObject { ["current_drop"] = drop });
				case "Game/Store":
					var attacker = players.Find(p => p.Id == Json.Int(q["attacker"]));
					var defender = players.Find(p => p.Id == Json.Int(q["defender"]));
					if (attacker != null) attacker.Fields["elo"] = attacker.Elo + Json.Int(q["elo_offset_attacker"]);
					if (defender != null) defender.Fields["elo"] = defender.Elo + Json.Int(q["elo_offset_defender"]);
					if (defender != null && attacker != null)
						(defender.Fields["unviewed"] as JsonArray)?.Add(new JsonObject
						{
							["informations"] = q["informations"]?.DeepClone(), ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
							["game_elo_offset_defender"] = Json.Int(q["elo_offset_defender"]).ToString(),
							["destructions"] = q["destructions"]?.DeepClone(), ["version"] = attacker.Fields["version"]?.DeepClone(),
						});
					return Json.Ok();
			}
			return Acknowledged.Contains(route) ? Json.Ok() : Json.Error("UNKNOWN_ROUTE");
		}
	}

	// The player named by name, id or session, whose hash is given.
	Player Auth(JsonObject q)
	{
		string name = Json.Str(q["name"]), hash = Json.Str(q["hash"]);
		int id = Json.Int(q["id"]);
		return players.Find(p => p.Hash == hash && (string.IsNullOrEmpty(name) || p.Name == name) && (id == 0 || p.Id == id));
	}

	public Player BySession(int session) { lock (this) return sessions.GetValueOrDefault(session); }

	// Player/Create: a new player with an ID and a hash; named at once when the name is given (older form).
	JsonObject Create(JsonObject q)
	{
		string name = Json.Str(q["name"]);
		if (!string.IsNullOrEmpty(name) && players.Exists(p => p.Name == name)) return Json.Error("NAME_TAKEN");
		var counts = Enumerable.Range(0, 6).ToDictionary(c => c, c => players.Count(p => Json.Int(p.Fields["color"]) == c));
		var player = new Player { Id = 1000 + players.Count, Hash = Json.Str(q["hash"]) ?? Guid.NewGuid().ToString("N") };
		player.Fields = new JsonObject
		{
			["id"] = player.Id, ["name"] = string.IsNullOrEmpty(name) ? null : name, ["color"] = Json.Int(q["color"]),
			["level"] = 1, ["xp"] = 0, ["money"] = Shop.StartMoney, ["hard_currency"] = Shop.StartHardCurrency, ["elo"] = 500,
			["player_keys"] = 1, ["items"] = Shop.StartItems, ["tutorial_step"] = 0, ["data"] = new JsonObject(), ["unviewed"] = new JsonArray(),
			["current_boost"] = new JsonArray(), ["time_added"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
			["collection"] = Shop.StartCollection?.DeepClone(),
			["success"] = new JsonObject(Shop.Achievements.Select(id => KeyValuePair.Create(id, (JsonNode)new JsonObject
				{ ["current_step"] = 0, ["state_id"] = 0, ["local_variable"] = 0 }))).ToJsonString(),
		};
		players.Add(player);
		int fewest = counts.Values.Min();
		return Json.Ok(new JsonObject
		{
			["id"] = player.Id, ["security_hash"] = player.Hash,
			["color_to_rise"] = new JsonArray(counts.Where(c => c.Value == fewest).Select(c => (JsonNode)c.Key).ToArray()),
		});
	}

	JsonObject View(Player player)
	{
		var view = Json.Ok((JsonObject)player.Fields.DeepClone());
		int league = player.League;
		view["rank"] = new JsonObject { ["league"] = Ranked(league).IndexOf(player) + 1, ["global"] = Ranked(-1).IndexOf(player) + 1 };
		view["time_server"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		return view;
	}

	List<Player> Ranked(int league) =>
		players.Where(p => p.Name != null && (league < 0 || p.League == league)).OrderByDescending(p => p.Elo).ToList();

	// Ladder/GetRanks (league, division = count) and Ladder/GetTopsByLeague (league, limit): the league's best players.
	JsonObject Ladder(string route, JsonObject q)
	{
		if (route != "Ladder/GetRanks" && route != "Ladder/GetTopsByLeague") return Json.Error("UNKNOWN_ROUTE");
		int league = Json.Int(q["league"]);
		int count = Json.Int(route == "Ladder/GetRanks" ? q["division"] : q["limit"]);
		var global = Ranked(-1);
		var entries = new JsonArray();
		foreach (var (p, i) in Ranked(league).Take(count).Select((p, i) => (p, i)))
			entries.Add(new JsonObject
			{
				["player_id"] = p.Id, ["player_name"] = p.Name, ["player_level"] = Json.Int(p.Fields["level"]),
				["player_xp"] = Json.Int(p.Fields["xp"]), ["player_elo"] = p.Elo, ["player_color"] = Json.Int(p.Fields["color"]),
				["player_league"] = league, ["player_rank"] = i + 1, ["player_global_rank"] = global.IndexOf(p) + 1,
			});
		return Json.Ok(new JsonObject { [route == "Ladder/GetRanks" ? "ranks" : "list"] = entries });
	}

	// The player's entry of the item in his collection, as Player/Pull hands it back ({"unlocked":[{"id":..}],"not_collected":[..],"upgrade":[..]}), made when he has none.
	JsonObject Entry(Player player, string item)
	{
		var collection = (player.Fields["collection"] ??= new JsonObject()).AsObject();
		return (collection[item] ??= new JsonObject { ["unlocked"] = new JsonArray(), ["not_collected"] = new JsonArray() }).AsObject();
	}

	public bool Owns(Player player, string item, int card) =>
		(player.Fields["collection"]?[item]?["unlocked"] as JsonArray ?? new JsonArray()).Any(u => Json.Int(u?["id"]) == card);

	// A card dealt from a booster joins the player's collection, new until he collects it (Player/CollectCard).
	public void AddCard(Player player, string item, int card)
	{
		lock (this)
			foreach (string list in new[] { "unlocked", "not_collected" })
				Entry(player, item)[list]!.AsArray().Add(new JsonObject { ["id"] = card.ToString() });
	}

	// A workshop upgrade bought (Shop/Buy) joins the module's upgrades in the player's collection.
	public void AddUpgrade(Player player, string item, int upgrade)
	{
		lock (this)
		{
			var upgrades = (Entry(player, item)["upgrade"] ??= new JsonArray()).AsArray();
			if (!upgrades.Any(u => Json.Int(u) == upgrade))
				upgrades.Add(upgrade);
		}
	}

	// Takes amount of the player's hard currency; false when the balance is short.
	public bool Spend(Player player, int amount)
	{
		lock (this)
		{
			int balance = Json.Int(player.Fields["hard_currency"]);
			if (amount > balance) return false;
			player.Fields["hard_currency"] = balance - amount;
			return true;
		}
	}
}

public static class Json
{
	public static string Str(JsonNode n) => n is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : n?.ToJsonString();
	public static int Int(JsonNode n) => int.TryParse(Str(n), out int i) ? i : (int)(double.TryParse(Str(n), System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0);
	public static JsonObject Ok(JsonObject o = null) { o ??= new JsonObject(); o["status"] = 0; return o; }
	public static JsonObject Error(string reason) => new() { ["status"] = 1, ["reason"] = reason };
}
