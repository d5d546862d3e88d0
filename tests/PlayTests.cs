using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;

// Runs the start as a user would: typed commands piped in, what it printed read back; where a job
// talks to the services, their stand-in runs on a free loopback port.
public class Play : IDisposable
{
	/// <summary>
	/// Working folder of both processes; prefs.json, state.json and the Screenshots folder all land
	/// here.
	/// </summary>
	public readonly string dir = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// When null, no GAME_SERVER is passed. Tests set it back to null to run the game offline
	/// against the same folder.
	/// </summary>
	public string address;
	Process server;
	TcpListener stalled;

	/// <summary>
	/// A saved profile in the prefs file's format. ProfileIsMan "2" shows with toggleWoman checked.
	/// </summary>
	public const string Profile = """{"ProfileNick":"Ana","ProfileIsMan":"2","ProfileComment":"Hello there","ProfileCreated":"1"}""";

	public static readonly string State = """
		{"users":[{"id":1,"guid":"DEVICE","userName":"Ana","gener":2,"points":5},{"id":2,"guid":"b","userName":"Bea","gener":2,"points":9},
		{"id":3,"guid":"c","userName":"Carlos","gener":1,"points":1},{"id":4,"guid":"d","userName":"Dani","gener":1,"points":3},
		{"id":5,"guid":"e","userName":"Eloy","gener":1,"points":0}],
		"matches":[{"idMatch":1,"user1":1,"user2":2,"message":"Hi there","lastPoke":"2000-01-01 00:00:00"},{"idMatch":2,"user1":3,"user2":1,"list":"finished"},
		{"idMatch":3,"user1":1,"user2":4,"list":"offline"}]}
		""".Replace("DEVICE", Environment.MachineName);

	/// <summary>
	/// Answers "" while nothing is saved, so DoesNotContain checks hold before the first save.
	/// </summary>
	public string Prefs => File.Exists(Path.Combine(dir, "prefs.json")) ? File.ReadAllText(Path.Combine(dir, "prefs.json")) : "";

	public Play WithPrefs(string prefs)
	{
		File.WriteAllText(Path.Combine(dir, "prefs.json"), prefs);
		return this;
	}

	// Starts the services stand-in, with that state when one is given.
	public Play WithServer(string state = null)
	{
		// Port 0 lets the system pick a free port, which is released so the server can bind it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string file = Path.Combine(dir, "state.json");
		if (state != null) File.WriteAllText(file, state);
		// Without a state file the server starts with no users or matches.
		server = Start("Server.dll " + port + (state != null ? " " + file : ""));
		// Reading the server's first printed line waits until its listener has started.
		server.StandardOutput.ReadLine();
		address = "http://127.0.0.1:" + port;
		return this;
	}

	// Points the game at a port that takes connections and never answers.
	public Play WithStalledServer()
	{
		// Connections are queued but nothing ever reads them, so the game's requests stay
		// unanswered until it gives up.
		stalled = new TcpListener(IPAddress.Loopback, 0);
		stalled.Start();
		address = "http://127.0.0.1:" + ((IPEndPoint)stalled.LocalEndpoint).Port;
		return this;
	}

	Process Start(string arguments, string language = "en_US.UTF-8")
	{
		// The arguments follow the dll name in one string, e.g. "…/Server.dll 40123
		// /tmp/x/state.json".
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, arguments))
			{ WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["PLAYERPREFS"] = Path.Combine(dir, "prefs.json");
		// LANG picks the game's language; es_ES gives the Spanish toast in the first start test.
		start.Environment["LANG"] = language;
		if (address != null) start.Environment["GAME_SERVER"] = address;
		return Process.Start(start);
	}

	// Answers the screens that show printed, each as its lines trimmed and joined by |.
	public string[] RunIn(string language, params string[] commands)
	{
		using Process game = Start("example.dll", language);
		// Closing input after the last command ends the game's input, so it exits and ReadToEnd
		// returns.
		game.StandardInput.Write(string.Join("\n", commands) + "\n");
		game.StandardInput.Close();
		string output = game.StandardOutput.ReadToEnd();
		game.WaitForExit();
		// Text before the first marker becomes element 0, which holds toasts printed before any
		// show. Each later element is one screen, e.g. "\n  Grid\n  Match\n" becomes "Grid|Match".
		return output.Split("[screen]").Select(s => string.Join("|", s.Split('\n').Select(l => l.Trim()).Where(l => l != ""))).ToArray();
	}

	public string[] Run(params string[] commands) => RunIn("en_US.UTF-8", commands);

	public void Dispose()
	{
		// The server loops forever, so it must be killed.
		server?.Kill();
		stalled?.Stop();
		Directory.Delete(dir, true);
	}
}

public class StartTests : Play
{
	[Fact]
	public void StartLoadsBanksAndLanguageAndShowsTheTitleWithTheProfilePanel()
	{
		// Tapping OK with an empty nick toasts in Spanish and saves no nick, although a REGID has
		// already been stored.
		string[] screens = RunIn("es_ES.UTF-8", "show", "tap panelProfile ButtonOk");
		Assert.Contains("SoundsBank(Clone)|ParticlesBank(Clone)|MainMenuDirector|PanelTittle|panelProfile|inputNick []|toggleMan (x)", screens[1]);
		Assert.Contains("Toast: Escribe tu nick.", screens[1]);
		Assert.Contains("\"ProfileREGID\":\"GCM-", Prefs);
		Assert.DoesNotContain("ProfileNick", Prefs);
	}

	[Fact]
	public void ProfileIsSavedAndTheNextStartSkipsItsPanel()
	{
		// The second Run is a new process reading the same prefs, so it starts without the profile
		// panel. Trimming the braces checks the pairs wherever they sit in the file.
		string[] screens = Run("type inputNick Ana", "tap toggleWoman", "type inputComment Hello there", "tap panelProfile ButtonOk", "show");
		Assert.DoesNotContain("panelProfile", screens[1]);
		Assert.Contains(Profile.Trim('{', '}'), Prefs);
		Assert.EndsWith("MainMenuDirector|PanelTittle|HiResScreenShots", Run("show")[1]);
	}

	[Fact]
	public void TitleOpensListRankingProfileAndStoreAndEscapeQuits()
	{
		// Only three shows follow the first, so the later taps fall into screens[3]. Escape quits
		// before "push after" is read, so its toast never prints.
		string[] screens = WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "show", "tap PanelSelectMatch ButtonBack", "tap PanelTittle ButtonRanking",
			"show", "tap PanelRanking ButtonBack", "tap PanelTittle ShowProfile", "show", "tap PanelTittle ButtonRate", "key Escape", "push after");
		Assert.Contains("MainMenuDirector|PanelSelectMatch|MatchesPanel|Grid|Match|", screens[1]);
		Assert.Contains("MainMenuDirector|PanelRanking|Grid|HiResScreenShots", screens[2]);
		Assert.Contains("PanelTittle|panelProfile|inputNick [Ana]|toggleMan ( )|toggleWoman (x)|inputComment [Hello there]|ButtonBack|", screens[3]);
		Assert.Contains("OpenURL: market://details", screens[3]);
		Assert.DoesNotContain("Toast: after", screens[3]);
	}

	[Fact]
	public void PushedMessageShowsAsAToast()
	{
		// No show is typed, so the toast is in screens[0].
		Assert.Contains("Toast: Match ready", Run("push Match ready")[0]);
	}

	[Fact]
	public void KeyKWritesAScreenshot()
	{
		Run("key k");
		// The screenshot lands in the game's working folder, which is dir.
		Assert.Single(Directory.GetFiles(Path.Combine(dir, "Screenshots"), "screen*.png"));
	}
}

public class ServiceTests : Play
{
	[Fact]
	public void ProfileSaveStoresTheUserIdAndKeepsItAndAWrongHashStoresNothing()
	{
		// On an empty server the first user gets id 1, the largest id of none (0) plus 1. Saving
		// again with the same guid updates that user instead of adding one. Hash "0" fails the
		// check, so ok is 0 and the ranking still lists one user, now named Anabel.
		WithServer().Run("type inputNick Ana", "tap panelProfile ButtonOk");
		Assert.Contains("\"UserId\":\"1\"", Prefs);
		Run("tap PanelTittle ShowProfile", "type inputNick Anabel", "tap panelProfile ButtonOk");
		Assert.Contains("\"UserId\":\"1\"", Prefs);
		var client = new HttpClient();
		string answer = client.PostAsync(address + "/saveuser", new FormUrlEncodedContent(new[] { KeyValuePair.Create("guid", "x"), KeyValuePair.Create("hash", "0") })).Result.Content.ReadAsStringAsync().Result;
		Assert.Equal("{\"ok\":0}", answer);
		Assert.Contains("\"num_users\":1,\"users\":[{\"userName\":\"Anabel\"", client.GetStringAsync(address + "/getrankinguser").Result);
	}

	[Fact]
	public void RankingShowsOneRowAUserByPoints()
	{
		// Rows follow the server's descending points order, each row showing its user's gender
		// sprite.
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonRanking", "show");
		Assert.Contains("Grid|User00|LabelUser \"Bea\"|LabelPoints \"9\"|SpriteGener <simbolo-mujer>|User01|LabelUser \"Ana\"|LabelPoints \"5\"|SpriteGener <simbolo-mujer>|"
			+ "User02|LabelUser \"Dani\"|LabelPoints \"3\"|SpriteGener <simbolo-hombre>|User03|LabelUser \"Carlos\"|LabelPoints \"1\"|SpriteGener <simbolo-hombre>|"
			+ "User04|LabelUser \"Eloy\"|LabelPoints \"0\"|SpriteGener <simbolo-hombre>|HiResScreenShots", screens[1]);
	}

	[Fact]
	public void MatchListShowsNewGameThenActiveFinishedAndOfflineMatches()
	{
		// Lists come in the server's order: active, finished, offline. Match 2 is listed although
		// Carlos created it, since Has accepts either user.
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "show");
		Assert.Contains("Grid|Match|matches_active1|LabelUser \"Bea\"|SpriteGener <simbolo-mujer>|matches_finished|matches_finished2|LabelUser \"Carlos\"|"
			+ "SpriteGener <simbolo-hombre>|matches_offline|matches_offline3|LabelUser \"Dani\"|SpriteGener <simbolo-hombre>|ButtonPoke", screens[1]);
	}

	[Fact]
	public void SearchOpponentNeedsAGenderCreatesAMatchAndToastsWhenNobodyIsFree()
	{
		// A search with no gender chosen stays on the panel without a toast. Choosing man picks
		// Eloy, the only man who shares no match with Ana. The next search finds nobody free.
		// Offline, the last run shows no search label.
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "tap Match", "tap SearchMatchPanel SearchMatch", "show",
			"tap SearchMatchPanel ClickSexMan", "tap SearchMatchPanel SearchMatch", "show", "tap Match", "tap SearchMatchPanel ClickSexMan", "tap SearchMatchPanel SearchMatch");
		Assert.Contains("SearchMatchPanel|ButtonSexMan|ButtonSexWoman|", screens[1]);
		Assert.DoesNotContain("Toast", screens[1]);
		Assert.Contains("matches_active5|LabelUser \"Eloy\"|", screens[2]);
		Assert.Contains("Toast: Nobody is free right now, try later.", screens[2]);
		address = null;
		Assert.DoesNotContain("LabelSearch", Run("tap PanelTittle ButtonPlay", "tap Match", "tap SearchMatchPanel ClickSexMan", "tap SearchMatchPanel SearchMatch", "show")[1]);
	}

	[Fact]
	public void PokeMarksThePlayersMatchesToastsAndHidesItsButton()
	{
		// The poke stamps every match of user 1 with the current time, so the old 2000-01-01 value
		// leaves the getmatches answer. Offline, no toast appears.
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "tap PanelSelectMatch OnSendPoke", "show");
		Assert.Contains("Toast: Poke sent!", screens[0]);
		Assert.DoesNotContain("ButtonPoke", screens[1]);
		var form = new FormUrlEncodedContent(new[] { KeyValuePair.Create("iduser", "1") });
		Assert.DoesNotContain("2000-01-01", new HttpClient().PostAsync(address + "/getmatches", form).Result.Content.ReadAsStringAsync().Result);
		address = null;
		Assert.DoesNotContain("Poke sent!", Run("tap PanelTittle ButtonPlay", "tap PanelSelectMatch OnSendPoke")[0]);
	}

	[Fact]
	public void StalledServicesTimeOutWithAToastAndCloseTheProfileAndRankingWaits()
	{
		// The unanswered save still closes the profile panel after its timeout toast. The ranking
		// then times out and shows an empty grid.
		string[] screens = WithStalledServer().Run("type inputNick Ana", "tap panelProfile ButtonOk", "show", "tap PanelTittle ButtonRanking", "show");
		Assert.Contains("Toast: No internet connection", screens[0]);
		Assert.DoesNotContain("panelProfile", screens[1]);
		Assert.Contains("Toast: No internet connection", screens[1]);
		Assert.Contains("MainMenuDirector|PanelRanking|Grid|HiResScreenShots", screens[2]);
	}

	[Fact]
	public void MatchOpensThePlayPanelAndItsBackReturnsToTheList()
	{
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "tap matches_active1", "show", "tap PanelPlayMatch ButtonBack", "show");
		Assert.Contains("MainMenuDirector|PanelPlayMatch|PanelEnd|HiResScreenShots", screens[1]);
		Assert.Contains("MainMenuDirector|PanelSelectMatch|", screens[2]);
	}

	[Fact]
	public void ViewMessageToastsTheMatchMessageOrLine49()
	{
		string[] screens = WithServer(State).WithPrefs(Profile).Run("tap PanelTittle ButtonPlay", "tap matches_active1", "open PanelViewPhoto",
			"tap PanelViewPhoto OnShowMessage", "tap PanelViewPhoto OnShowMessage", "tap PanelPlayMatch ButtonBack", "tap matches_finished5",
			"open PanelViewPhoto", "tap PanelViewPhoto OnShowMessage");
		// Both taps on match 1 toast "Hi there"; the finished match's message is empty, so it
		// toasts that there is none.
		Assert.Equal(2, screens[0].Split("Toast: Hi there").Length - 1);
		Assert.Contains("Toast: There is no message.", screens[0]);
	}

	[Fact]
	public void EachRateAddsItsPointsToTheRatedUserAndGoesBackToTheList()
	{
		// SelectMany's index numbers the four rounds 0 to 3, so the taps go OnRate0 on
		// matches_active1 up to OnRate3 on matches_active10. Bea's rise from 9 to 15 equals
		// 0+1+2+3.
		string[] commands = new[] { "1", "4", "7", "10" }.SelectMany((item, rate) => new[] { "tap matches_active" + item, "open PanelViewPhoto",
			"tap PanelViewPhoto OnRatePhoto", "tap PanelRate OnRate" + rate }).ToArray();
		string[] screens = WithServer(State).WithPrefs(Profile).Run(new[] { "tap PanelTittle ButtonPlay" }.Concat(commands)
			.Concat(new[] { "show", "tap PanelSelectMatch ButtonBack", "tap PanelTittle ButtonRanking", "show" }).ToArray());
		// After the last rate the list is showing again, as screens[1] is the first show.
		Assert.Contains("MainMenuDirector|PanelSelectMatch|", screens[1]);
		Assert.Contains("User00|LabelUser \"Bea\"|LabelPoints \"15\"", screens[2]);
	}
}
