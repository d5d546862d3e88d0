/*
 * One entry of the match list. SetValues keeps the match and fills the label and sprite: GenerUser
 * 1 picks one sprite, and any other value picks the other. A tap searches when IsNewGame is set;
 * otherwise it makes the kept match current and opens the play panel.
 */
using UnityEngine;

public class MatchItem : MonoBehaviour
{

	public bool IsNewGame;
	public UILabel LabelUser;
	public UISprite SpriteGener;
	private Structs.Match match;

	public void SetValues (Structs.Match m)
	{
		match = m;
		LabelUser.text = m.NameUser;
		if (m.GenerUser == 1) {
			SpriteGener.spriteName = "simbolo-hombre";
		} else {
			SpriteGener.spriteName = "simbolo-mujer";
		}
	}

	void OnClick ()
	{
		GameManager gameManager = GameManager.Instance;
		if (IsNewGame) {
			gameManager.MainMenuDirector.PanelSelectMatch.SearchMatch ();
		} else {
			gameManager.currentMatch = match;
			gameManager.MainMenuDirector.ActivatePanel ("Play");
		}
	}
}
