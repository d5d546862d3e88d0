/*
 * Holds particle effect prefabs and exposes the instantiated copy through Instance, which stays
 * null until Awake runs.
 */
using UnityEngine;
using Structs;

public class ParticlesBank : MonoBehaviour
{
    public GameObject PickupStars;
    public GameObject BombExplosion;
    public GameObject AnguilaElectric;
    public GameObject UglyAttack;
    private static ParticlesBank instance;

    public static ParticlesBank Instance {
		get {
			return instance;
		}
	}

    void Awake()
    {
        instance = gameObject.GetComponent<ParticlesBank>();
    }

}
