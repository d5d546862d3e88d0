/*
 * ButtonBack runs a 0.7-second black fade and then shows the select panel.
 */
using UnityEngine;

public class PanelPlayMatch : MonoBehaviour
{

	public PanelEnd PanelEnd;

	public void ButtonBack ()
	{
		CameraFade.StartAlphaFade (Color.black, false, 0.7f, 0, () => {
			GameManager.Instance.MainMenuDirector.ActivatePanel ("Select");
		});
	}
}
