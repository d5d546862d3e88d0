/*
 * Holds links to the end screen's photo view, its submit panel and that panel's label, with no
 * logic of its own.
 */
using UnityEngine;

public class PanelEnd : MonoBehaviour
{

	public PanelViewPhoto PanelViewPhoto;
	public GameObject PanelSubmitPhoto;
	public UILabel LabelSubmitPhoto;
}
