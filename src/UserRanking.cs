/*
 * Fills one ranking row: user name, points as text, and a sprite chosen by gener, where 1 selects
 * one symbol and any other value the other.
 */
using UnityEngine;

public class UserRanking : MonoBehaviour {
	public UILabel LabelUser;
	public UILabel LabelPoints;
	public UISprite SpriteGener;

	public void SetValues(string user, int points, int gener){
		LabelUser.text = user;
		LabelPoints.text = points.ToString ();
		if (gener == 1) {
			SpriteGener.spriteName = "simbolo-hombre";
		}else{
			SpriteGener.spriteName = "simbolo-mujer";
		}
	}
}
