/// <summary>
/// At Start, assigns the chosen sorting layer and order to the renderer of this object's particle
/// system. It does the same for each direct child that has a particle system, so all of them draw
/// at the same depth among sorted renderers.
/// </summary>
public class SortingLayerRender : UnityEngine.MonoBehaviour {
	public int SortingOrder;
	public string SortingLayer = "Default";

	// Use this for initialization
	void Start () {
        particleSystem.renderer.sortingLayerName = SortingLayer;
        particleSystem.renderer.sortingOrder = SortingOrder;

		foreach (UnityEngine.Transform t in transform) {
            if (t.particleSystem == null) continue;
            t.particleSystem.renderer.sortingLayerName = SortingLayer;
            t.particleSystem.renderer.sortingOrder = SortingOrder;
		}
	}

	// Update is called once per frame
	void Update () {
	}
	
}
