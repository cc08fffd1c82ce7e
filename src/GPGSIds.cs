/// <summary>
/// Static table of string identifiers: 66 achievements and two events for hints earned and hints
/// spent, each keyed by a lowercase name. Callers reference the constant names, never the literal
/// values. Because they are const, each value is copied into the code that uses it at compile time,
/// so a changed value takes effect only after those callers are rebuilt. Names are used exactly as
/// written, including their spellings and double underscores.
/// </summary>
public static class GPGSIds {
	public const string achievement_sneakers = "CgkIs9Xbq78cEAIQHg";
	public const string event_hints_earned = "CgkIs9Xbq78cEAIQAQ";
	public const string achievement_mageroom = "CgkIs9Xbq78cEAIQQA";
	public const string achievement_kitchen = "CgkIs9Xbq78cEAIQCQ";
	public const string achievement_heater = "CgkIs9Xbq78cEAIQHQ";
	public const string achievement_woodpecker = "CgkIs9Xbq78cEAIQGQ";
	public const string achievement_attick = "CgkIs9Xbq78cEAIQBQ";
	public const string achievement_warm_reminder = "CgkIs9Xbq78cEAIQEg";
	public const string achievement_sun_symbol = "CgkIs9Xbq78cEAIQHA";
	public const string achievement_ghost = "CgkIs9Xbq78cEAIQGw";
	public const string achievement_sugar__pinecone = "CgkIs9Xbq78cEAIQDg";
	public const string achievement_flowers = "CgkIs9Xbq78cEAIQFA";
	public const string achievement_runner_medal = "CgkIs9Xbq78cEAIQHw";
	public const string achievement_marineroom = "CgkIs9Xbq78cEAIQQQ";
	public const string achievement_candy_room = "CgkIs9Xbq78cEAIQIw";
	public const string achievement_greenhouse = "CgkIs9Xbq78cEAIQBg";
	public const string achievement_dinnerroom = "CgkIs9Xbq78cEAIQNQ";
	public const string achievement_tea_room = "CgkIs9Xbq78cEAIQJw";
	public const string achievement_chest = "CgkIs9Xbq78cEAIQEQ";
	public const string achievement_farm = "CgkIs9Xbq78cEAIQLA";
	public const string achievement_happy_new_year = "CgkIs9Xbq78cEAIQMg";
	public const string achievement_touch_and_jump = "CgkIs9Xbq78cEAIQBA";
	public const string achievement_observatory = "CgkIs9Xbq78cEAIQLg";
	public const string achievement_kids_room = "CgkIs9Xbq78cEAIQJA";
	public const string achievement_it_room = "CgkIs9Xbq78cEAIQJg";
	public const string achievement_guest_room = "CgkIs9Xbq78cEAIQCg";
	public const string achievement_bakery = "CgkIs9Xbq78cEAIQIg";
	public const string achievement_museum = "CgkIs9Xbq78cEAIQQg";
	public const string achievement_dressingroom = "CgkIs9Xbq78cEAIQNg";
	public const string achievement_crowbar = "CgkIs9Xbq78cEAIQEA";
	public const string achievement_gym = "CgkIs9Xbq78cEAIQBw";
	public const string achievement_the_cake = "CgkIs9Xbq78cEAIQDw";
	public const string achievement_bucket = "CgkIs9Xbq78cEAIQFQ";
	public const string achievement_workshop = "CgkIs9Xbq78cEAIQKA";
	public const string achievement_theater = "CgkIs9Xbq78cEAIQOw";
	public const string achievement_barbershop = "CgkIs9Xbq78cEAIQNA";
	public const string achievement_cup_of_tea = "CgkIs9Xbq78cEAIQFg";
	public const string achievement_playingroom = "CgkIs9Xbq78cEAIQLw";
	public const string achievement_study = "CgkIs9Xbq78cEAIQMA";
	public const string achievement_bugspray = "CgkIs9Xbq78cEAIQGg";
	public const string achievement_basement = "CgkIs9Xbq78cEAIQDA";
	public const string achievement_bar = "CgkIs9Xbq78cEAIQKQ";
	public const string achievement_winecellar = "CgkIs9Xbq78cEAIQMQ";
	public const string achievement_disco = "CgkIs9Xbq78cEAIQPg";
	public const string achievement_boiler_room = "CgkIs9Xbq78cEAIQCw";
	public const string achievement_bedroom = "CgkIs9Xbq78cEAIQCA";
	public const string achievement_classroom = "CgkIs9Xbq78cEAIQKw";
	public const string achievement_flour__eggs = "CgkIs9Xbq78cEAIQDQ";
	public const string achievement_cinema = "CgkIs9Xbq78cEAIQJQ";
	public const string achievement_bathroom = "CgkIs9Xbq78cEAIQKg";
	public const string achievement_backkitchen = "CgkIs9Xbq78cEAIQPA";
	public const string achievement_teapot = "CgkIs9Xbq78cEAIQEw";
	public const string achievement_amulet = "CgkIs9Xbq78cEAIQGA";
	public const string event_hints_spent = "CgkIs9Xbq78cEAIQAg";
	public const string achievement_vision = "CgkIs9Xbq78cEAIQFw";
	public const string achievement_legoroom = "CgkIs9Xbq78cEAIQPw";
	public const string achievement_armory = "CgkIs9Xbq78cEAIQIA";
	public const string achievement_freezer = "CgkIs9Xbq78cEAIQNw";
	public const string achievement_bank = "CgkIs9Xbq78cEAIQMw";
	public const string achievement_garage = "CgkIs9Xbq78cEAIQOA";
	public const string achievement_circus = "CgkIs9Xbq78cEAIQPQ";
	public const string achievement_sauna = "CgkIs9Xbq78cEAIQQw";
	public const string achievement_artist_room = "CgkIs9Xbq78cEAIQIQ";
	public const string achievement_entrance = "CgkIs9Xbq78cEAIQAw";
	public const string achievement_tvroom = "CgkIs9Xbq78cEAIQRA";
	public const string achievement_pool = "CgkIs9Xbq78cEAIQOg";
	public const string achievement_laundry = "CgkIs9Xbq78cEAIQOQ";
	public const string achievement_library = "CgkIs9Xbq78cEAIQLQ";
}
