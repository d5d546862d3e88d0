// The start: plays the editor's part (the prefabs and scenes that the game loads, wired as their
// fields name them) and the device's (frames, typed commands, one a line, taken when nothing is pending).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Every object Make creates, stored by name. A later object with the same name replaces the
	/// entry, so "Grid" ends up as the ranking panel's grid.
	/// </summary>
	static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	// An object named after the field that holds it, with that component.
	static T Add<T>(string name, Component parent, bool active = true) where T : Component
	{
		GameObject go = Make(name, parent);
		// Setting the state first means a component on an inactive object does not wake until the
		// object is switched on.
		go.SetActive(active);
		return (T)go.AddComponent(typeof(T));
	}

	static GameObject Make(string name, Component parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return named[name] = go;
	}

	static void BuildMenu()
	{
		// BuildMenu runs as the MenuScene build with the lifecycle held, so no Awake, OnEnable or
		// Start reaches these scripts before every field below is set.
		MainMenuDirector director = Add<MainMenuDirector>("MainMenuDirector", null);

		PanelTittle tittle = director.PanelTittle = Add<PanelTittle>("PanelTittle", director, false);
		PanelProfile profile = tittle.panelProfile = Add<PanelProfile>("panelProfile", tittle);
		profile.gameObject.AddComponent(typeof(UIPanel));
		profile.inputNick = Add<UIInput>("inputNick", profile);
		profile.toggleMan = Add<UIToggle>("toggleMan", profile);
		profile.toggleWoman = Add<UIToggle>("toggleWoman", profile);
		profile.inputComment = Add<UIInput>("inputComment", profile);
		profile.ButtonBack = Make("ButtonBack", profile);
		profile.PanelSubmit = Add<UIPanel>("PanelSubmit", profile);

		PanelSelectMatch select = director.PanelSelectMatch = Add<PanelSelectMatch>("PanelSelectMatch", director, false);
		select.LoadingPanel = Make("LoadingPanel", select);
		select.MatchesPanel = Make("MatchesPanel", select);
		select.Grid = Add<UIGrid>("Grid", select.MatchesPanel.transform);
		select.ButtonPoke = Make("ButtonPoke", select);
		PanelSearchMatch search = Add<PanelSearchMatch>("SearchMatchPanel", select);
		select.SearchMatchPanel = search.gameObject;
		search.LabelSearch = Add<UILabel>("LabelSearch", search);
		search.ButtonSexMan = Make("ButtonSexMan", search);
		search.ButtonSexWoman = Make("ButtonSexWoman", search);
		select.PanelAcceptMatch = Add<PanelAcceptMatch>("PanelAcceptMatch", select);
		select.PanelWaitAccept = Make("PanelWaitAccept", select);
		// Prefabs are made without a parent so they are roots, which Resources.Add below can then
		// take out of the scene.
		select.NewGamePrefab = Add<MatchItem>("NewGamePrefab", null);
		select.MatchPrefab = Add<MatchItem>("MatchPrefab", null);
		select.MatchPrefab.LabelUser = Add<UILabel>("LabelUser", select.MatchPrefab);
		select.MatchPrefab.SpriteGener = Add<UISprite>("SpriteGener", select.MatchPrefab);
		select.MatchCompletedPrefab = Make("MatchCompletedPrefab", null);
		select.MatchOfflinePrefab = Make("MatchOfflinePrefab", null);

		PanelRanking ranking = director.PanelRanking = Add<PanelRanking>("PanelRanking", director, false);
		ranking.PanelLoading = Make("PanelLoading", ranking);
		ranking.Grid = Add<UIGrid>("Grid", ranking);
		UserRanking user = ranking.UserRankingPrefab = Add<UserRanking>("UserRankingPrefab", null);
		user.LabelUser = Add<UILabel>("LabelUser", user);
		user.LabelPoints = Add<UILabel>("LabelPoints", user);
		user.SpriteGener = Add<UISprite>("SpriteGener", user);

		PanelPlayMatch play = director.PanelPlayMatch = Add<PanelPlayMatch>("PanelPlayMatch", director, false);
		PanelEnd end = play.PanelEnd = Add<PanelEnd>("PanelEnd", play);
		end.PanelViewPhoto = Add<PanelViewPhoto>("PanelViewPhoto", end, false);
		end.PanelViewPhoto.PanelRate = Add<PanelRate>("PanelRate", end.PanelViewPhoto).gameObject;
		end.PanelSubmitPhoto = Make("PanelSubmitPhoto", end);
		end.PanelSubmitPhoto.SetActive(false);
		end.LabelSubmitPhoto = Add<UILabel>("LabelSubmitPhoto", end.PanelSubmitPhoto.transform);

		// This runs before Build wakes the new roots, so each prefab has already left the root
		// list and stays asleep until it is instantiated.
		foreach (string prefab in new[] { "NewGamePrefab", "MatchPrefab", "MatchCompletedPrefab", "MatchOfflinePrefab", "UserRankingPrefab" })
			Resources.Add("Prefabs/Menu/" + prefab, named[prefab]);

		Add<HiResScreenShots>("HiResScreenShots", null).directory = Environment.GetEnvironmentVariable("SCREENSHOTS") ?? "Screenshots";
	}

	static void Main()
	{
		// The banks are handed to Resources inside the build, so they leave the scene before
		// anything can wake them.
		Application.Build(() => {
			Resources.Add("Prefabs/General/SoundsBank", new GameObject("SoundsBank", typeof(SoundsBank)));
			Resources.Add("Prefabs/General/ParticlesBank", new GameObject("ParticlesBank", typeof(ParticlesBank), typeof(DontDestroyOnLoad)));
		});
		// Scenes are numbered in the order they are added, LoadScene 0 and MenuScene 1; that
		// number is the index OnLevelWasLoaded receives.
		Application.AddLevel("LoadScene", () => new GameObject("LoadManager", typeof(LoadManager)));
		Application.AddLevel("MenuScene", BuildMenu);
		GameManager gameManager = GameManager.Instance;
		while (true)
		{
			// At least one frame runs, then more while the engine is busy, so each command meets a
			// settled screen.
			do Application.RunFrame();
			while (Application.busy && !Application.quit);
			// After Quit no more input is read. End of input gives null, and both end the program.
			string line = Application.quit ? null : Console.ReadLine();
			if (line == null) return;
			try
			{
				// The split makes at most three parts, so the last keeps its spaces: "type
				// inputComment hi there" sets the text "hi there".
				Run(line.Split(' ', 3));
			}
			catch (Exception e)
			{
				// A failing command, such as tap when Find gives null for a name with no active
				// object, prints its message and the loop goes on.
				Console.WriteLine(e.Message);
			}
		}
	}

	// tap OBJECT [METHOD], type OBJECT TEXT, open OBJECT, key K, push TEXT, show
	static void Run(string[] words)
	{
		string text = words.Length > 2 ? words[2] : "";
		// An empty line or an unknown first word matches no case and does nothing.
		switch (words[0])
		{
			// A third word replaces OnClick as the method sent, as in "tap PanelPlayMatch
			// ButtonBack".
			case "tap": GameObject.Find(words[1]).SendMessage(words.Length > 2 ? text : "OnClick"); break;
			case "type": GameObject.Find(words[1]).GetComponent<UIInput>().value = text; break;
			// This looks the object up in named instead of using Find, so it reaches inactive
			// objects. An unknown name throws, and Main reports it.
			case "open": named[words[1]].SetActive(true); break;
			case "key": Input.Type(words[1]); break;
			// This rejoins the parts after the first: "push hi all there" is sent as "hi all
			// there".
			case "push": GCM.Receive(new Dictionary<string, object> { { "content_text", string.Join(" ", words.Skip(1)) } }); break;
			case "show":
				Console.WriteLine("[screen]");
				foreach (GameObject root in Application.roots.ToList()) Show(root, "");
				break;
		}
	}

	// The active objects as an indented tree, with their texts, input values, toggles and sprites.
	static void Show(GameObject go, string indent)
	{
		// An inactive object is skipped together with everything under it.
		if (!go.activeSelf) return;
		UILabel label = go.GetComponent<UILabel>();
		UIInput input = go.GetComponent<UIInput>();
		UIToggle toggle = go.GetComponent<UIToggle>();
		UISprite sprite = go.GetComponent<UISprite>();
		Console.WriteLine(indent + go.name + (label != null ? " \"" + label.text + "\"" : "") + (input != null ? " [" + input.value + "]" : "")
			+ (toggle != null ? (toggle.value ? " (x)" : " ( )") : "") + (sprite != null ? " <" + sprite.spriteName + ">" : ""));
		foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ");
	}
}
