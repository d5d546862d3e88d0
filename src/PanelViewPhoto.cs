/*
 * Shows a match photo with options to read its attached message and to rate it. ViewMessage
 * fetches the message for currentMatch once and caches it in Message for later taps. RatePhoto
 * posts a rating with a hash; on success it increments currentMatch.stateUser2, then leaves
 * through the play-match back button. The Android banner is hidden while the panel is open and
 * shown again by OnButtonBack.
 */
using UnityEngine;

using System.Collections;
using SimpleJSON;

public class PanelViewPhoto : MonoBehaviour
{

	private GameManager gameManager;
	
	public GameObject PanelRate;
	/// <summary>
	/// Cached message text; it is reset to empty on each OnEnable, so a newly shown photo triggers
	/// a fresh request.
	/// </summary>
	string Message;
	void OnEnable ()
	{
		gameManager = GameManager.Instance;
		Message = string.Empty;
		PanelRate.SetActive (false);
		gameManager.BannerAndroid.Hide ();
	}

	void Update ()
	{
	
	
	}
	public void OnButtonBack ()
	{
		gameObject.SetActive (false);
		gameManager.BannerAndroid.Show ();
	}
	
	public void OnRatePhoto ()
	{
		PanelRate.SetActive (true);
	}
	
	public void OnShowMessage ()
	{
		StartCoroutine (ViewMessage ());
	}
	
	
	IEnumerator ViewMessage ()
	{
		
		// A non-empty cache is shown directly, with no request.
		if (!Message.Equals (string.Empty)) {
			GCM.ShowToast (Message);
			yield return 0;
		} else {
			
			// The hash input is the match id with a fixed suffix appended; for example, id 12
			// gives "12" followed by the suffix.
			string hash = gameManager.GetMd5Hash (gameManager.currentMatch.idMatch + "HASH_SALT_PLACEHOLDER");
        
			
			WWWForm form = new WWWForm ();
			form.AddField ("idmatch", gameManager.currentMatch.idMatch.ToString ());
			form.AddField ("hash", hash);
			
			WWW hs_post = new WWW ("http://www.game-host.example/services/sexyup_message.php", form.data);
			
			// Yielding the WWW resumes once it finishes; this wait has no time limit.
			while (!hs_post.isDone) {
				yield return hs_post;
			}
			
			
			if (hs_post.error != null) {
				Debug.Log ("There was an error posting the user: " + hs_post.error + " | ");
			}
			

			
			if (hs_post.isDone && hs_post.error == null) {
				JSONNode N = JSON.Parse (hs_post.text);
				if (N ["ok"].AsInt > 0) {
					Debug.Log (N ["message"]); 
					// An empty server message leaves the cache empty, so the fallback translated
					// text is shown now and the next tap asks the server again.
					Message = N ["message"];

					if (N ["message"].Equals (string.Empty)) {
						GCM.ShowToast (gameManager.ListTraduction [49]);
					} else {
						GCM.ShowToast (N ["message"]);
					}
				}
				
				
			}
		}
	}

	public IEnumerator RatePhoto (int rate)
	{


		gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelSubmitPhoto.SetActive (true);
		gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.LabelSubmitPhoto.text = gameManager.ListTraduction [43];
		
		// Concatenates match id, user id and rate with no separator before the fixed suffix; for
		// example, match 12, user 7 and rate 3 give "1273" plus the suffix.
		string hash = gameManager.GetMd5Hash (gameManager.currentMatch.idMatch.ToString () + gameManager.currentMatch.idUser.ToString () + rate.ToString () + "HASH_SALT_PLACEHOLDER");
        
		
		WWWForm form = new WWWForm ();
		form.AddField ("idmatch", gameManager.currentMatch.idMatch.ToString ());
		form.AddField ("iduser", gameManager.currentMatch.idUser.ToString ());
		form.AddField ("rate", rate.ToString ());
		form.AddField ("hash", hash);
		
		WWW hs_post = new WWW ("http://www.game-host.example/services/sexyup_rateimage.php", form.data);

		float timeelapsed = 0.0f;
		while (!hs_post.isDone) {
			timeelapsed += Time.deltaTime;
			// Gives up after 20 seconds of frame time. The submit overlay is still hidden and the
			// panel still exits below.
			if (timeelapsed > 20) {
				gameManager.NoInternetConnection ();
				break;
			}
			yield return 0;
		}
		
		
		if (hs_post.error != null) {
			Debug.Log ("There was an error posting the user: " + hs_post.error + " | ");
		}
		

		
		if (hs_post.isDone && hs_post.error == null) {
			JSONNode N = JSON.Parse (hs_post.text);
			if (N ["ok"].AsInt > 0) {
				// Reads currentMatch, increments stateUser2 and assigns it back, so the change is
				// stored on gameManager.
				Structs.Match m = gameManager.currentMatch;
				m.stateUser2 ++;
				gameManager.currentMatch = m;


			}

		}
		gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelSubmitPhoto.SetActive (false);
		gameManager.MainMenuDirector.PanelPlayMatch.ButtonBack ();
	}

	
}
