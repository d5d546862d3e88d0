/*
 * Holds the menu's four panels and shows one at a time by name. Awake registers the director in
 * GameManager.Instance so other scripts can reach the panels, and Start opens the title panel.
 */
using UnityEngine;

public class MainMenuDirector : MonoBehaviour
{

	public PanelTittle PanelTittle;
	public PanelSelectMatch PanelSelectMatch;
	public PanelRanking PanelRanking;
	public PanelPlayMatch PanelPlayMatch;

	void Awake ()
	{
		GameManager.Instance.MainMenuDirector = this;
	}

	void Start ()
	{
		ActivatePanel ("Main");
	}

	public void ActivatePanel (string panel)
	{
		// Any other name switches all four panels off.
		PanelTittle.gameObject.SetActive (panel == "Main");
		PanelSelectMatch.gameObject.SetActive (panel == "Select");
		PanelRanking.gameObject.SetActive (panel == "Ranking");
		PanelPlayMatch.gameObject.SetActive (panel == "Play");
	}
}
