/*
 * Offers four rating buttons, each starting RatePhoto with a value from 0 to 3 on the photo viewer
 * reached through the main menu director.
 */
using UnityEngine;

public class PanelRate : MonoBehaviour
{

	private GameManager gameManager;

	void OnEnable ()
	{
		gameManager = GameManager.Instance;
	}
	
	public void OnBack ()
	{
		gameObject.SetActive (false);
	}
	
	public void OnRate0 ()
	{
		// The coroutine runs on this component, so OnBack deactivating it stops a rating that is
		// still in progress.
		StartCoroutine (gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelViewPhoto.RatePhoto (0));
	}
	public void OnRate1 ()
	{
		StartCoroutine (gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelViewPhoto.RatePhoto (1));
	}
	public void OnRate2 ()
	{
		StartCoroutine (gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelViewPhoto.RatePhoto (2));
	}
	public void OnRate3 ()
	{
		StartCoroutine (gameManager.MainMenuDirector.PanelPlayMatch.PanelEnd.PanelViewPhoto.RatePhoto (3));
	}

}
