/*
 * Lists the player's matches. LoadMatchs posts the user id, waits up to 30 seconds, then rebuilds
 * the grid: a new-game entry first, then active, finished and offline matches. Finished and
 * offline groups get a header object only when they are non-empty. CreateMatch turns one JSON
 * entry into a Structs.Match, appends it to gameManager.listMatchs and adds its row. The
 * isSearching flag stops OnEnable from starting a second load while one runs, and OnDisable clears
 * it. SendPoke posts the user's id and nick and shows a toast on success.
 */
using UnityEngine;

using System.Collections;
using SimpleJSON;
using System;

public class PanelSelectMatch : MonoBehaviour
{
	
	private GameManager gameManager;
	public MatchItem NewGamePrefab;
	public MatchItem MatchPrefab;
	public GameObject MatchCompletedPrefab;
	public GameObject MatchOfflinePrefab;
	public UIGrid Grid;


	
	public GameObject MatchesPanel;
	public GameObject LoadingPanel;
	public GameObject SearchMatchPanel;
	public PanelAcceptMatch PanelAcceptMatch;
	public GameObject PanelWaitAccept;
	public GameObject ButtonPoke;


	/// <summary>
	/// True while LoadMatchs runs; OnEnable reads it to avoid starting a second load.
	/// </summary>
	public bool isSearching = false;

	void Start ()
	{
		gameManager = GameManager.Instance;
	}

	void Update ()
	{


		if (Input.GetKeyDown (KeyCode.Escape)) {
			ButtonBack ();

		}
	}

	public void OnEnable ()
	{
		gameManager = GameManager.Instance;
		
		SearchMatchPanel.SetActive (false);
		PanelAcceptMatch.gameObject.SetActive (false);
		PanelWaitAccept.SetActive (false);
		gameManager.BannerAndroid.Refresh ();
		
		if (!isSearching) {
			StartCoroutine (LoadMatchs ());
		}
	}

	void OnDisable ()
	{
		// Unity stops this component's coroutines when it is disabled, so LoadMatchs would never
		// reach its own reset. Clearing the flag here lets the next OnEnable load again.
		isSearching = false;
	}

	public void OnCloseWaitPanel ()
	{
		PanelWaitAccept.SetActive (false);
	}

	public void ButtonBack ()
	{
		CameraFade.StartAlphaFade (Color.black, false, 0.7f, 0, () => {
			gameManager.MainMenuDirector.ActivatePanel ("Main");
		});
	}

	public void OnSendPoke ()
	{
		StartCoroutine (SendPoke ());
	}

	public IEnumerator LoadMatchs ()
	{
		isSearching = true;
		MatchesPanel.SetActive (false);
		LoadingPanel.SetActive (true);
		// Waits one frame so the loading panel shows before the old rows are destroyed and the
		// request is sent.
		yield return 0;
		
		// Removes every row from the previous load, so the new list is built from scratch.
		foreach (Transform child in Grid.transform) {
			Destroy (child.gameObject);
		}
		
		WWWForm form = new WWWForm ();
        form.AddField("iduser", gameManager.idUser.ToString());
		
		WWW hs_post = new WWW ("http://www.game-host.example/services/sexyup_getmatches.php", form.data);

		// Counts seconds of frame time. Past 30, the wait is abandoned; isDone is then false, so
		// no rows are added and MatchesPanel stays hidden.
		float timeelapsed = 0.0f;
		while (!hs_post.isDone) {			
			timeelapsed += Time.deltaTime;
			if (timeelapsed > 30) {
				gameManager.NoInternetConnection ();
				break;
			}
			yield return 0;
		}
		
	
		if (hs_post.error != null) {
			Debug.Log ("There was an error getting the high score: " + hs_post.error);
		}
		
		if (hs_post.isDone) {


			// This entry is added whenever the request finished, even if it failed or the server
			// answered ok 0, so a finished request always leaves at least this row.
			MatchItem newItem;
			newItem = Instantiate(NewGamePrefab) as MatchItem;
			newItem.transform.parent = Grid.transform;
			newItem.transform.localScale = Vector3.one;
			newItem.name = "Match";
			
			newItem.IsNewGame = true;
			


			JSONNode N = JSON.Parse (hs_post.text);

			

			// An HTTP error or an ok value of 0 skips every match row, leaving only the new-game
			// entry.
			if (hs_post.error != null || N ["ok"].AsInt == 0) {

			} else {
				// And fill the gamemanager with that data.
				
				int cont = N ["num_matches_active"].AsInt;
				for (int i = 0; i < cont; i++) {
					CreateMatch(N,"matches_active",i);
				}

				// A header is added only for a non-empty group. For example, num_matches_finished
				// 0 adds neither a header nor rows, while 2 adds the header and then two rows.
				cont = N["num_matches_finished"].AsInt;
				if(cont > 0){
                    GameObject newItem2;
                    newItem2 = Instantiate(MatchCompletedPrefab) as GameObject;
                    newItem2.transform.parent = Grid.transform;
                    newItem2.transform.localScale = Vector3.one;
                    newItem2.name = "matches_finished";
				}
				for (int i = 0; i < cont; i++) {
					CreateMatch(N,"matches_finished",i);
				}

				cont = N["num_matches_offline"].AsInt;
				if(cont > 0){
                    GameObject newItem3;
                    newItem3 = Instantiate(MatchOfflinePrefab) as GameObject;
                    newItem3.transform.parent = Grid.transform;
                    newItem3.transform.localScale = Vector3.one;
                    newItem3.name = "matches_offline";
				}
				for (int i = 0; i < cont; i++) {
					CreateMatch(N, "matches_offline",i);
				}

				// DateTime.ParseExact throws if real_time does not follow this pattern exactly;
				// with a null provider, the current culture is used.
				string formatString = "yyyy-MM-dd HH:mm:ss"; //this is the format expected by server
				string sampleData = N["real_time"];
				gameManager.RealTime = DateTime.ParseExact(sampleData,formatString,null);
			}

			Grid.Reposition ();
			MatchesPanel.SetActive (true);
			LoadingPanel.SetActive(false);
		}
		// Reached after success, failure or timeout, so a later OnEnable can start a fresh load.
		isSearching = false;
	}

	/// <summary>
	/// Reads entry i of the named JSON array into a new Structs.Match, stores it in
	/// gameManager.listMatchs and adds a MatchItem row showing it. Integer flags become true only
	/// when they equal 1; any other value gives false.
	/// </summary>
	private void CreateMatch(JSONNode N, string array, int i){
		

		Structs.Match m;
		m = new Structs.Match ();
		
		m.idMatch = N [array] [i] ["idMatch"].AsInt;
		m.active =  ( N [array] [i] ["active"].AsInt == 1) ? true : false;
		m.idUser =  N [array] [i] ["idUser"].AsInt;
		m.turn =  N [array] [i] ["turn"].AsInt;
		m.NameUser =  N [array] [i] ["userName"];
		m.GenerUser = N [array] [i] ["gener"].AsInt;
		m.CommentUser =  N [array] [i] ["comment"];
		string formatString = "yyyy-MM-dd HH:mm:ss"; //this is the format expected by server
		string sampleData = N [array] [i] ["lastPoke"];
		// ParseExact throws if lastPoke is absent or in another format, which stops the LoadMatchs
		// coroutine before the remaining entries.
		m.LastPoke = DateTime.ParseExact (sampleData, formatString, null);
		m.date_start =  N [array] [i] ["dateStart"];
		m.date_finish =  N [array] [i] ["dateFinish"];
		m.stateUser1 =  N [array] [i] ["stateUser1"].AsInt;
        m.stateUser2 =  N [array] [i] ["stateUser2"].AsInt;
		m.isOwnerMatch =  ( N [array] [i] ["ownerMatch"].AsInt == 1) ? true : false;
		m.card1_value =  N [array] [i] ["card1_value"].AsInt;
		m.card1_used =  ( N [array] [i] ["card1_used"].AsInt == 1) ? true : false;
		m.card2_value =  N [array] [i] ["card2_value"].AsInt;
		m.card2_used =  ( N [array] [i] ["card2_used"].AsInt == 1) ? true : false;
		m.card3_value =  N [array] [i] ["card3_value"].AsInt;
		m.card3_used =  ( N [array] [i] ["card3_used"].AsInt == 1) ? true : false;
		m.card4_value =  N [array] [i] ["card4_value"].AsInt;
		m.card4_used =  ( N [array] [i] ["card4_used"].AsInt == 1) ? true : false;
		m.card5_value =  N [array] [i] ["card5_value"].AsInt;
		m.card5_used =  ( N [array] [i] ["card5_used"].AsInt == 1) ? true : false;
		m.card6_value =  N [array] [i] ["card6_value"].AsInt;
		m.card6_used =  ( N [array] [i] ["card6_used"].AsInt == 1) ? true : false;
		
		
		
		m.card_player1 =  N [array] [i] ["card_player1"].AsInt;
		m.card_player2 =  N [array] [i] ["card_player2"].AsInt;
		m.rate1_state1 =  N [array] [i] ["rate1_state1"].AsInt;
		m.rate1_state2 =  N [array] [i] ["rate1_state2"].AsInt;
		m.rate1_state3 =  N [array] [i] ["rate1_state3"].AsInt;
		m.rate1_state4 =  N [array] [i] ["rate1_state4"].AsInt;
		m.rate1_state5 =  N [array] [i] ["rate1_state5"].AsInt;
		m.rate2_state1 =  N [array] [i] ["rate2_state1"].AsInt;
		m.rate2_state2 =  N [array] [i] ["rate2_state2"].AsInt;
		m.rate2_state3 =  N [array] [i] ["rate2_state3"].AsInt;
		m.rate2_state4 =  N [array] [i] ["rate2_state4"].AsInt;
		m.rate2_state5 =  N [array] [i] ["rate2_state5"].AsInt;
		
		gameManager.listMatchs.Add (m);
		
		MatchItem newItem;
		newItem = Instantiate(MatchPrefab) as MatchItem;
		newItem.transform.parent = Grid.transform;
		newItem.transform.localScale = Vector3.one;
		// The name uses the list count after the add. For example, if listMatchs held 4 entries
		// before this call with array matches_finished, the row is named matches_finished5, not
		// after index i.
		newItem.name = array + gameManager.listMatchs.Count; 
		newItem.IsNewGame = false;
		newItem.SetValues (m);
	}

	public IEnumerator SendPoke ()
	{
		// Hiding the button first keeps the poke from being sent twice; nothing in this class
		// shows it again.
		ButtonPoke.SetActive (false);

		
		WWWForm form = new WWWForm ();
		form.AddField ("iduser", gameManager.idUser);
		form.AddField ("name", gameManager.Nick);
		
		WWW hs_post = new WWW ("http://www.game-host.example/services/sexyup_sendpoke.php", form.data);

		float timeelapsed = 0.0f;
		while (!hs_post.isDone) {
			timeelapsed += Time.deltaTime;
			if (timeelapsed > 30) {
				gameManager.NoInternetConnection ();
				break;
			}
			yield return 0;
		}
		
		
		if (hs_post.error != null) {
			Debug.Log ("There was an error getting the high score: " + hs_post.error);
		}
		
		// The toast appears only when the request finished without an HTTP error. The response
		// text is only logged, not parsed.
		if (hs_post.isDone && hs_post.error == null) {
			Debug.Log (hs_post.text);
			GCM.ShowToast (gameManager.ListTraduction [64]);
		}
		isSearching = false;
	}

	public void SearchMatch ()
	{
	    SearchMatchPanel.SetActive(true);
	}


}
