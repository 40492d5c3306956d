// The game server's stand-in: the players' state (in memory) and the rules of each call; the starting data
// (texts, items, config, areas, levels, payment packages, a new player) comes from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Amf;

public class ServerGame
{
	public class Gift { public int Quantity; public double Timestamp; }

	public class Player
	{
		public string Id, Type, Device, Name;
		public int Coins, Cash, LifeSlots, MaxLevel, CurrentLevel, Treasures, Areas, Consecutive;
		public double Lives, LivesAt, UnlimitedUntil;
		public string BonusDay;
		public List<int[]> Scores = new List<int[]>();	// per level: best score, best stars
		public Dictionary<string, int> Items = new Dictionary<string, int>();
		public Dictionary<string, Gift> Gifts = new Dictionary<string, Gift>();
		public HashSet<string> Orders = new HashSet<string>();
	}

	static readonly string[] GiftLabels = { "life", "elf", "dwarf", "wizard" };

	readonly GameServer server;
	readonly JsonElement data, config, rules, newPlayer;
	readonly Dictionary<string, JsonElement> items = new Dictionary<string, JsonElement>();
	readonly List<JsonElement> levels = new List<JsonElement>();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();	// by user id
	readonly Dictionary<string, string> devices = new Dictionary<string, string>();	// guest device id -> user id
	int nextGuest = 100001;

	// the clock, in seconds: the real one until it is set (tests set it, then move it on)
	double? clock;
	public double Now
	{
		get { return clock ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }
		set { clock = value; }
	}
	// GAME_SERVER_DAILY_BONUS=1: every REST init offers the daily bonus
	public bool DailyBonusAlways = Environment.GetEnvironmentVariable("GAME_SERVER_DAILY_BONUS") == "1";

	public ServerGame(string dataFile, GameServer server)
	{
		this.server = server;
		data = JsonDocument.Parse(File.ReadAllText(dataFile)).RootElement.Clone();
		config = data.GetProperty("config");
		rules = data.GetProperty("rules");
		newPlayer = data.GetProperty("newPlayer");
		foreach (JsonElement item in data.GetProperty("items").EnumerateArray())
			items[item.GetProperty("name").GetString()] = item;
		levels = data.GetProperty("levels").EnumerateArray().OrderBy(l => l.GetProperty("number").GetInt32()).ToList();
	}

	int LifeTime { get { return config.GetProperty("free_life_time").GetInt32(); } }
	int AreaOf(int level) { return levels[level - 1].GetProperty("area").GetInt32(); }
	int Price(string item) { return Known(item).GetProperty("price").GetInt32(); }

	JsonElement Known(string item)
	{
		JsonElement found;
		if (item == null || !items.TryGetValue(item, out found))
			throw new Refused(400, "no such item: " + item);
		return found;
	}

	// -------------------------------------------------------------------------
	// REST

	public object RestInit(string id, string type)
	{
		lock (players)
		{
			Player p = type == "mobi" ? Guest(id) : Find(id, "fb");
			string today = DateTimeOffset.FromUnixTimeSeconds((long)Now).ToString("yyyy-MM-dd");
			string yesterday = DateTimeOffset.FromUnixTimeSeconds((long)Now - 86400).ToString("yyyy-MM-dd");
			bool bonus = DailyBonusAlways || (p.BonusDay != null && p.BonusDay != today);
			if (p.BonusDay != today)
				p.Consecutive = p.BonusDay == yesterday ? p.Consecutive + 1 : 1;
			p.BonusDay = today;
			return new Dictionary<string, object> {
				{ "gameServer", server.GatewayUrl },
				{ "userData", new Dictionary<string, object> { { "userId", p.Id }, { "username", p.Name } } },
				{ "dailyBonus", new Dictionary<string, object> { { "isBonus", bonus ? "1" : "0" }, { "consecutive", p.Consecutive.ToString() } } },
				{ "livesXpromoUrl", rules.GetProperty("livesXpromoUrl").GetString() },
				{ "paymentPackages", data.GetProperty("paymentPackages") } };
		}
	}

	// a guest who logs in with Facebook: the guest's progress becomes the Facebook user's, unless that one exists
	public void Merge(string device, string uid)
	{
		lock (players)
		{
			string id;
			if (device == null || !devices.TryGetValue(device, out id) || players.ContainsKey(uid))
				return;
			Player p = players[id];
			players.Remove(id);
			devices.Remove(device);
			p.Id = uid;
			p.Type = "fb";
			p.Name = "Player " + uid;
			players[uid] = p;
		}
	}

	public int Pay(string id, string type, string order, string package)
	{
		lock (players)
		{
			Player p = type == "mobi" ? Guest(id) : Find(id, "fb");
			foreach (JsonElement pack in data.GetProperty("paymentPackages").EnumerateArray())
				if (pack.GetProperty("id").GetString() == package)
				{
					if (order == null || p.Orders.Add(order))
						p.Cash += int.Parse(pack.GetProperty("currency").GetString());
					return p.Cash;
				}
			throw new Refused(400, "no such package: " + package);
		}
	}

	// the guest of a device (tests reach a guest's record through it)
	public Player Guest(string device)
	{
		lock (players)
		{
			string id;
			if (!devices.TryGetValue(device, out id))
			{
				id = "m" + nextGuest++;
				devices[device] = id;
			}
			Player p = Find(id, "mobi");
			p.Device = device;
			return p;
		}
	}

	// no players yet, as at the server's start (tests start each one so)
	public void Reset()
	{
		lock (players)
		{
			players.Clear();
			devices.Clear();
			nextGuest = 100001;
		}
	}

	Player Find(string id, string type)
	{
		Player p;
		if (players.TryGetValue(id, out p))
			return p;
		p = new Player { Id = id, Type = type == "fb" ? "fb" : "mobi" };
		p.Name = p.Type == "fb" ? "Player " + id : newPlayer.GetProperty("username").GetString();
		p.Coins = newPlayer.GetProperty("coins").GetInt32();
		p.Cash = newPlayer.GetProperty("cash").GetInt32();
		p.Lives = newPlayer.GetProperty("lives").GetInt32();
		p.LifeSlots = newPlayer.GetProperty("lifeSlots").GetInt32();
		p.LivesAt = Now;
		p.UnlimitedUntil = Now + newPlayer.GetProperty("freeLives").GetInt32();
		// GAME_SERVER_MAX_LEVEL: the level a new player has reached (the data file's when unset; 1 at least), in areas
		// owned, the levels below it played (2500 points and a star each, where the data file has no score)
		int max;
		p.MaxLevel = p.CurrentLevel = Math.Max(1, int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_MAX_LEVEL"), out max) ? max : newPlayer.GetProperty("maxLevel").GetInt32());
		p.Areas = Math.Max(newPlayer.GetProperty("areas").GetInt32(), AreaOf(p.MaxLevel));
		foreach (string entry in newPlayer.GetProperty("highScores").GetString().Split(',', StringSplitOptions.RemoveEmptyEntries))
			p.Scores.Add(entry.Split('-').Select(int.Parse).ToArray());
		while (p.Scores.Count < p.MaxLevel - 1)
			p.Scores.Add(new[] { 2500, 1 });
		foreach (JsonProperty item in newPlayer.GetProperty("items").EnumerateObject())
			p.Items[item.Name] = item.Value.GetInt32();
		players[id] = p;
		return p;
	}

	// -------------------------------------------------------------------------
	// AMF: "Service.method" with the argument list; the answer is an AMF3 value

	public object Call(string target, string userId, string userType, IList<object> args)
	{
		lock (players)
		{
			Player p = Find(userId, userType);
			switch (target)
			{
				case "InitService.game": return Init(p, args.Count > 1 ? args[1] as string : null);
				case "LiveService.removeLife": TakeLife(p); return Obj("lives", LivesMap(p));
				case "LiveService.getLives": Refill(p); return Obj("lives", p.Lives, "lifeSlots", p.LifeSlots, "freeLives", FreeLives(p));
				case "LevelService.startLevel": return StartLevel(p, Map(args, 0), Map(args, 2));
				case "UserService.saveUserData": return Save(p, args);
				case "StoreService.claimArea": return ClaimArea(p, Int(args, 0));
				case "StoreService.payForItems": Charge(p, Map(args, 0)); return Wallet(p);
				case "StoreService.purchaseItems":
					Charge(p, Map(args, 0));
					if (!(args.Count > 1 && args[1] is bool && (bool)args[1]))	// true: used at once, not kept
						foreach (KeyValuePair<string, object> buy in Map(args, 0).AssociativeArray)
							p.Items[buy.Key] = Have(p, buy.Key) + Math.Max(0, Int(buy.Value));
					return Wallet(p);
				case "StoreService.removeItems": Remove(p, Map(args, 0), false); Remove(p, Map(args, 0)); return Wallet(p);
				case "StoreService.addCashCoins":
					p.Cash += Int(args, 0);
					p.Coins += Int(args, 1);
					return Wallet(p);
				case "GiftsService.acceptGift": return AcceptGift(p, args.Count > 0 ? args[0] as string : null);
			}
			throw new Refused(404, "no such AMF method: " + target);
		}
	}

	object Init(Player p, string language)
	{
		Amf3Array locale = new Amf3Array();
		JsonElement texts = data.GetProperty("locale"), chosen;
		foreach (JsonProperty text in texts.GetProperty("en").EnumerateObject())
			locale.AssociativeArray[text.Name] = text.Value.GetString();
		if (language != null && texts.TryGetProperty(language, out chosen))
			foreach (JsonProperty text in chosen.EnumerateObject())
				locale.AssociativeArray[text.Name] = text.Value.GetString();
		Amf3Array settings = new Amf3Array();
		foreach (JsonProperty setting in config.EnumerateObject())
			settings.AssociativeArray[setting.Name] = Plain(setting.Value);
		Amf3Array areas = new Amf3Array();
		foreach (JsonElement area in data.GetProperty("areas").EnumerateArray())
		{
			Amf3Object vo = Obj("owned", area.GetProperty("number").GetInt32() <= p.Areas);
			foreach (JsonProperty field in area.EnumerateObject())
				vo[field.Name] = Plain(field.Value);
			areas.DenseArray.Add(vo);
		}
		Amf3Array friends = new Amf3Array();
		if (p.Type == "fb")
			foreach (Player f in players.Values)
				if (f != p && f.Type == "fb")
					friends.DenseArray.Add(UserVO(f));
		Refill(p);
		return Obj("locale", locale, "items", ItemList(p), "config", settings, "userData", UserVO(p), "friends", friends,
			"lives", LivesMap(p), "timestamp", Math.Floor(Now), "gifts", GiftList(p), "levels", LevelList(0), "areas", areas);
	}

	object StartLevel(Player p, Amf3Array bought, Amf3Array left)
	{
		int cost = bought.AssociativeArray.Keys.Sum(Price);	// pre-level boosters: one price in coins each
		if (cost > p.Coins)
			throw new Refused(409, "not enough coins");
		Remove(p, left, false);
		TakeLife(p);
		p.Coins -= cost;
		foreach (KeyValuePair<string, object> buy in bought.AssociativeArray)
			p.Items[buy.Key] = Int(buy.Value);
		Remove(p, left);
		return Obj("lives", LivesMap(p));
	}

	// [level, score, stars, coins won, cash won (chests), chests opened, {wild card: 1}]
	object Save(Player p, IList<object> args)
	{
		int level = Int(args, 0), score = Int(args, 1), stars = Int(args, 2);
		if (level < 1 || level > Math.Min(p.MaxLevel, levels.Count) || stars < 0 || stars > 3)
			throw new Refused(400, "no such level to save: " + level);
		ICollection<string> cards = Map(args, 6).AssociativeArray.Keys;
		foreach (string card in cards)
			Known(card);
		while (p.Scores.Count < level)
			p.Scores.Add(new int[2]);
		int[] best = p.Scores[level - 1];
		best[0] = Math.Max(best[0], score);
		best[1] = Math.Max(best[1], stars);
		bool advanced = level == p.MaxLevel && stars > 0 && level < levels.Count && AreaOf(level + 1) <= p.Areas;
		if (advanced)
			p.MaxLevel++;
		p.CurrentLevel = advanced ? p.MaxLevel : level;
		int gold = stars * rules.GetProperty("goldPerStar").GetInt32();
		p.Coins += gold + (int)Math.Round(Num(args, 3));
		p.Cash += (int)Math.Round(Num(args, 4));
		p.Treasures += Int(args, 5);
		foreach (string card in cards)
			p.Items[card] = 1;
		return Obj("hasAdvancedLevel", advanced, "goldWon", gold);
	}

	// the next area opens when the last level of the one before is the player's last level and has a star
	object ClaimArea(Player p, int number)
	{
		if (number < 2 || number > data.GetProperty("areas").GetArrayLength())
			throw new Refused(400, "no such area: " + number);
		if (number > p.Areas)
		{
			int last = levels.Where(l => l.GetProperty("area").GetInt32() == number - 1).Max(l => l.GetProperty("number").GetInt32());
			if (number != p.Areas + 1 || p.MaxLevel != last || p.Scores.Count < last || p.Scores[last - 1][1] < 1)
				throw new Refused(409, "area " + number + " can not be claimed yet");
			p.Areas = number;
			p.MaxLevel = p.CurrentLevel = last + 1;
		}
		return Obj("nextAreaLevels", LevelList(number));
	}

	object AcceptGift(Player p, string label)
	{
		label = label == null ? null : label.ToLowerInvariant();
		if (Array.IndexOf(GiftLabels, label) < 0)
			throw new Refused(400, "no such gift: " + label);
		Gift gift;
		if (!p.Gifts.TryGetValue(label, out gift))
			gift = new Gift();
		Refill(p);
		if (gift.Timestamp > 0 && gift.Timestamp + config.GetProperty("gift_" + label + "_cooldown").GetInt32() > Now)
			throw new Refused(409, "gift " + label + " is cooling down");
		if (label == "life")
		{
			if (p.Lives >= p.LifeSlots)
				throw new Refused(409, "lives are full");
			p.Lives = Math.Min(p.LifeSlots, p.Lives + 1);
		}
		else if (gift.Quantity >= config.GetProperty("gift_" + label + "_qty").GetInt32())
			throw new Refused(409, "too many " + label + " gifts");
		gift.Quantity++;
		gift.Timestamp = Math.Floor(Now);
		p.Gifts[label] = gift;
		return Obj("serverTime", Math.Floor(Now), "gifts", GiftList(p), "items", ItemList(p), "lives", LivesMap(p));
	}

	// -------------------------------------------------------------------------
	// rules shared by the calls

	void Refill(Player p)
	{
		double now = Now;
		if (p.Lives < p.LifeSlots)
			p.Lives = Math.Min(p.LifeSlots, p.Lives + (now - p.LivesAt) / LifeTime);
		p.LivesAt = now;
	}

	int FreeLives(Player p) { return (int)Math.Max(0, Math.Ceiling(p.UnlimitedUntil - Now)); }

	void TakeLife(Player p)
	{
		Refill(p);
		if (FreeLives(p) > 0)
			return;
		if (p.Lives < 1)
			throw new Refused(409, "no lives left");
		p.Lives -= 1;
	}

	// in-level boosters and the shop: price x quantity, in cash
	void Charge(Player p, Amf3Array wanted)
	{
		int cost = wanted.AssociativeArray.Sum(w => Price(w.Key) * Math.Max(0, Int(w.Value)));
		if (cost > p.Cash)
			throw new Refused(409, "not enough cash");
		p.Cash -= cost;
	}

	// item name -> the quantity left (never more than owned); gift label (elf, dwarf, wizard) -> gifts used
	void Remove(Player p, Amf3Array removed, bool apply = true)
	{
		foreach (KeyValuePair<string, object> entry in removed.AssociativeArray)
		{
			bool gift = Array.IndexOf(GiftLabels, entry.Key) >= 0;
			int value = Int(entry.Value);
			if (!gift)
				Known(entry.Key);
			if (apply && gift && p.Gifts.ContainsKey(entry.Key))
				p.Gifts[entry.Key].Quantity = Math.Max(0, p.Gifts[entry.Key].Quantity - value);
			else if (apply && !gift)
				p.Items[entry.Key] = Math.Max(0, Math.Min(Have(p, entry.Key), value));
		}
	}

	int Have(Player p, string item)
	{
		int quantity;
		return p.Items.TryGetValue(item, out quantity) ? quantity : 0;
	}

	// -------------------------------------------------------------------------
	// the answers' values: maps are AMF3 arrays with string keys, value objects are AMF3 objects

	Amf3Array LivesMap(Player p)
	{
		Refill(p);
		return Map("freeLives", FreeLives(p), "lives", p.Lives, "lifeSlots", p.LifeSlots);
	}

	Amf3Object Wallet(Player p) { return Obj("cash", p.Cash, "coins", p.Coins); }

	Amf3Object UserVO(Player p)
	{
		string scores = string.Join(",", p.Scores.Select(s => s[0] + "-" + s[1]));
		return Obj("userId", p.Id, "username", p.Name, "photoPath", p.Type == "fb" ? server.BaseUrl + "/avatars/" + p.Id + ".png" : "",
			"value", p.Scores.Sum(s => s[1]), "treasures", p.Treasures, "overallScore", p.Scores.Sum(s => s[0]), "maxLevel", p.MaxLevel,
			"highScores", scores, "currentLevel", p.CurrentLevel, "coins", p.Coins, "cash", p.Cash);
	}

	Amf3Array ItemList(Player p)
	{
		Amf3Array list = new Amf3Array();
		foreach (JsonElement item in items.Values)
			list.DenseArray.Add(Obj("id", item.GetProperty("id").GetInt32(), "name", item.GetProperty("name").GetString(),
				"description", item.GetProperty("description").GetString(), "price", item.GetProperty("price").GetInt32(),
				"level", item.GetProperty("level").GetInt32(), "quantity", Have(p, item.GetProperty("name").GetString())));
		return list;
	}

	Amf3Array GiftList(Player p)
	{
		Amf3Array list = new Amf3Array();
		foreach (KeyValuePair<string, Gift> gift in p.Gifts)
			list.DenseArray.Add(Obj("label", gift.Key, "quantity", gift.Value.Quantity, "timestamp", gift.Value.Timestamp));
		return list;
	}

	// area 0: every level
	Amf3Array LevelList(int area)
	{
		Amf3Array list = new Amf3Array();
		foreach (JsonElement level in levels)
		{
			if (area != 0 && level.GetProperty("area").GetInt32() != area)
				continue;
			Amf3Array stars = new Amf3Array();
			foreach (JsonElement star in level.GetProperty("stars").EnumerateArray())
				stars.DenseArray.Add(star.GetInt32());
			list.DenseArray.Add(Obj("number", level.GetProperty("number").GetInt32(), "area", level.GetProperty("area").GetInt32(),
				"stars", stars, "properties", JsonSerializer.Serialize(level.GetProperty("properties"))));
		}
		return list;
	}

	// a JSON scalar as the client reads it: 5 is an int, 1.0 a double, "x" a string
	static object Plain(JsonElement value)
	{
		switch (value.ValueKind)
		{
			case JsonValueKind.Number:
				string raw = value.GetRawText();
				return raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? (object)value.GetDouble() : value.GetInt32();
			case JsonValueKind.String: return value.GetString();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
		}
		return null;
	}

	static Amf3Object Obj(params object[] pairs)
	{
		Amf3Object obj = new Amf3Object();
		for (int i = 0; i < pairs.Length; i += 2)
			obj[(string)pairs[i]] = pairs[i + 1];
		return obj;
	}

	static Amf3Array Map(params object[] pairs)
	{
		Amf3Array map = new Amf3Array();
		for (int i = 0; i < pairs.Length; i += 2)
			map.AssociativeArray[(string)pairs[i]] = pairs[i + 1];
		return map;
	}

	static Amf3Array Map(IList<object> args, int index)
	{
		return (index < args.Count ? args[index] as Amf3Array : null) ?? new Amf3Array();
	}

	static int Int(IList<object> args, int index) { return (int)Math.Round(Num(args, index)); }
	static int Int(object value) { return (int)Math.Round(Num(new[] { value }, 0)); }

	static double Num(IList<object> args, int index)
	{
		try { return index < args.Count && args[index] != null ? Convert.ToDouble(args[index], CultureInfo.InvariantCulture) : 0; }
		catch (Exception) { throw new Refused(400, "not a number: " + args[index]); }
	}
}
