/*
 * Fetches the user ranking from the server and fills a grid with one UserRanking row per user.
 * OnEnable starts LoadUsers every time the panel is shown, so the list is rebuilt on each visit.
 * Escape or ButtonBack fades out and hands control back to the main menu panel.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class PanelRanking : MonoBehaviour
{

	private GameManager gameManager;
	public GameObject PanelLoading;
	public UserRanking UserRankingPrefab;
	public UIGrid Grid;


	void OnEnable ()
	{
		gameManager = GameManager.Instance;
		StartCoroutine (LoadUsers ());
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			ButtonBack ();
		}
	}

	public void ButtonBack ()
	{
		CameraFade.StartAlphaFade (Color.black, false, 0.7f, 0, () => {	
			gameManager.MainMenuDirector.ActivatePanel ("Main");
		});
	}

	public IEnumerator LoadUsers ()
	{
		PanelLoading.SetActive (true);
		// Waits one frame so the loading panel is drawn before the old rows are destroyed and the
		// request starts.
		yield return 0;

		foreach (Transform child in Grid.transform) {
			Destroy (child.gameObject);
		}

		WWW hs_post = new WWW ("http://www.game-host.example/services/sexyup_getrankinguser.php");

		
		// Counts seconds of frame time. Past 30, the wait stops and the loading panel is hidden.
		// Because isDone is still false, the parsing block below is then skipped.
		float timeelapsed = 0.0f;
		while (!hs_post.isDone) {
			timeelapsed += Time.deltaTime;
			if (timeelapsed > 30) {
				gameManager.NoInternetConnection ();
				PanelLoading.SetActive (false);
				break;
			}
			yield return 0;
		}


		if (hs_post.error != null) {
			Debug.Log ("There was an error getting the uer ranking: " + hs_post.error);
		}

		if (hs_post.isDone) {

			JSONNode N = JSON.Parse (hs_post.text);
		
			if (hs_post.error != null || N ["ok"].AsInt == 0) {
			} else {

				
				int cont = N ["num_users"].AsInt;
				for (int i = 0; i < cont; i++) {
					UserRanking newItem;
					newItem = Instantiate(UserRankingPrefab) as UserRanking;
					newItem.transform.parent = Grid.transform;
					newItem.transform.localScale = Vector3.one;
					newItem.name = "User" + i.ToString("D2");
				
					newItem.SetValues(N ["users"] [i]["userName"],N ["users"] [i]["points"].AsInt, N ["users"] [i]["gener"].AsInt);
				}
			}

			Grid.Reposition ();
			PanelLoading.SetActive (false);
		}
	}


}
