// Stand-in for Tactile Wars' shop server (/json/Store/v2/): categories and articles from shop.json, purchases paid in the game's currency.
using System.Text.Json.Nodes;

namespace GameServer;

public sealed class Shop
{
	readonly Game game;
	readonly JsonObject data;
	int nextOrder;
	// The orders paid from the balance, until their rewards are dealt (Player/GetOrderRewards).
	readonly Dictionary<int, (Player Player, List<JsonObject> Articles)> orders = new();

	public Shop(Game game)
	{
		this.game = game;
		using var stream = typeof(Shop).Assembly.GetManifestResourceStream("GameServer.shop.json")!;
		data = (JsonObject)JsonNode.Parse(stream)!;
		using var table = new StreamReader(typeof(Shop).Assembly.GetManifestResourceStream("GameServer.CollectionItems.csv")!);
		foreach (var cells in table.ReadToEnd().Split('\n').Skip(1).Select(line => line.Trim().Split(';')).Where(cells => cells.Length >= 5))
			Cards.AddRange(cells[4].Split(',').Select((rarity, card) => (cells[0], card, "SGP".IndexOf(rarity) + 1)));
	}

	// Every collection card (its item, its id in the item, its rarity from 1, silver, to 3, platinium), from the game's own
	// table of the collection's items (ID;Title;Category;Type;card rarities S/G/P).
	public readonly List<(string Item, int Card, int Rarity)> Cards = new();

	public int Version => Json.Int(data["version"]);
	public int StartMoney => Json.Int(data["start_money"]);
	public int StartHardCurrency => Json.Int(data["start_hard_currency"]);
	// The defence items each new player owns ("id<item index>": {"count": n}), kept as the client's inventory text.
	public string StartItems => data["start_items"]!.ToJsonString();
	public JsonArray News => (JsonArray)data["news"];
	// The collection each new player starts with: the boss's default modules and a mercenary.
	public JsonNode StartCollection => data["start_collection"];
	// The achievements each new player starts with, not begun.
	public IEnumerable<string> Achievements => ((JsonArray)data["achievements"]).Select(id => Json.Str(id));
	IEnumerable<JsonObject> Articles => data["articles"]!.AsArray().OfType<JsonObject>();

	public JsonNode Call(string route, JsonObject q)
	{
		switch (route)
		{
			case "Shop/CategoriesList":
				return data["categories"]!.DeepClone();
			case "Shop/ArticlesListByCategory":
				return List(a => Json.Int(a["category_id"]) == Json.Int(q["category_id"]));
			case "Shop/ArticlesListByCategoryKey":
				string key = Json.Str(q["key"]);
				var category = data["categories"]!.AsArray().FirstOrDefault(c => Json.Str(c!["name"]) == key);
				return List(a => category != null && Json.Int(a["category_id"]) == Json.Int(category["id"]));
			case "Shop/ArticlesListByIds":
				var ids = q["ids"] is JsonArray many ? many.Select(Json.Int).ToList() : new List<int> { Json.Int(q["ids"]) };
				return List(a => ids.Contains(Json.Int(a["id"])));
			case "Shop/Buy":
				return Buy(q);
			case "Shop/MobileValidateOrder":
				// A store receipt is never valid here: nothing is paid.
				return Json.Error("PAIDFAILED");
		}
		return Json.Error("UNKNOWN_ROUTE");
	}

	JsonArray List(Func<JsonObject, bool> which) => new(Articles.Where(which).Select(a => a.DeepClone()).ToArray());

	// data: [{"id":..,"quantity":..}], paid from the hard currency of the session's player; answers the order's id.
	JsonObject Buy(JsonObject q)
	{
		var player = game.BySession(Json.Int(q["session_id"]));
		if (player == null) return Json.Error("NO_SESSION");
		int total = 0;
		var bought = new List<string>();
		var paid = new List<JsonObject>();
		foreach (var item in (JsonNode.Parse(Json.Str(q["data"]) ?? "[]") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
		{
			var article = Articles.FirstOrDefault(a => Json.Int(a["id"]) == Json.Int(item["id"]));
			if (article == null) return Json.Error("UNKNOWN_ARTICLE");
			bought.Add(Json.Str(article["key"]));
			// A pack paid in real money (currency FAK) is paid through the store, not from the balance.
			if (Json.Str(article["currency"]) != "FAK")
			{
				total += Json.Int(article["price"]) * Math.Max(1, Json.Int(item["quantity"]));
				paid.Add(article);
			}
		}
		if (!game.Spend(player, total)) return Json.Error("NOT_ENOUGH_CURRENCY");
		// A workshop upgrade (TACTILEWARS_UPGRADE_{module}_{upgrade}) is the player's at once; the cards bought join his
		// collection as the client collects them (Player/CollectCard).
		foreach (var key in bought.Where(k => k.StartsWith("TACTILEWARS_UPGRADE_")).Select(k => k.Split('_')))
			game.AddUpgrade(player, key[2], int.Parse(key[3]));
		int order = Interlocked.Increment(ref nextOrder);
		lock (orders) orders[order] = (player, paid);
		return Json.Ok(new JsonObject { ["order_id"] = order });
	}

	// Player/GetOrderRewards: for each card reference of the order's articles, that many cards of its rarity, each one that
	// the player lacks where one is left (his at once, new in his collection), else a double, paid back in gold by the
	// client; dealt once, to the order's player only.
	public JsonObject Rewards(Player player, int orderId)
	{
		(Player Player, List<JsonObject> Articles) order;
		lock (orders)
			if (!orders.TryGetValue(orderId, out order) || order.Player != player || !orders.Remove(orderId)) return Json.Error("UNKNOWN_ORDER");
		var drop = new JsonArray();
		foreach (var reference in order.Articles.SelectMany(a => a["references"]!.AsArray()).Where(r => Json.Str(r!["type"]) == "TACTILWARSCARD"))
		{
			int rarity = Json.Int(reference!["reference_tactilewars"]?["rarity"]);
			var ofRarity = Cards.Where(c => c.Rarity == rarity).ToList();
			for (int i = 0; i < Json.Int(reference["quantity"]); i++)
			{
				var lacked = ofRarity.Where(c => !game.Owns(player, c.Item, c.Card)).ToList();
				var pool = lacked.Count > 0 ? lacked : ofRarity;
				var (item, card, _) = pool[Random.Shared.Next(pool.Count)];
				int gold = lacked.Count > 0 ? 0 : Json.Int(data["double_gold"]![rarity - 1]);
				if (gold == 0) game.AddCard(player, item, card);
				drop.Add(new JsonObject { ["item_id"] = int.Parse(item), ["card_id"] = card, ["prisms_given"] = 0, ["gold_given"] = gold });
			}
		}
		return Json.Ok(new JsonObject { ["return"] = new JsonObject { ["drop"] = drop } });
	}
}
