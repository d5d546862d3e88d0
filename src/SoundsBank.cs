/*
 * Holds the game's sound clips as inspector fields and exposes the loaded copy through a static
 * Instance. Instance is set in Awake and the object is kept across scene loads; GameManager
 * instantiates it from the SoundsBank prefab.
 */
using UnityEngine;

public class SoundsBank : MonoBehaviour {
    public AudioClip LogoBellera;
    public AudioClip MainTheme;
    public AudioClip MainMenu;
    public AudioClip OpenPanel;
	public AudioClip TicBomb;
	public AudioClip Explossion;
	public AudioClip PickStar;
	public AudioClip EndLevel;
	public AudioClip OpenSwith;
	public AudioClip CloseDoor;
	public AudioClip AnguilaElectric;
    public AudioClip HighTension;
    public AudioClip ZasAttack;
    public AudioClip Ouch;
    public AudioClip Ouch2;

	private static SoundsBank instance;

	public static SoundsBank Instance {
		get {
			return instance;
		}
	}
	
	void Awake() {
        DontDestroyOnLoad(gameObject);
        instance = gameObject.GetComponent<SoundsBank>();
	}

}
