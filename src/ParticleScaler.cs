/// <summary>
/// At Start, multiplies the start size, speed and rotation of this object's particle system by
/// scale. It does the same for the systems of its direct children, and also scales this transform;
/// a scale of 2 doubles all of them.
/// </summary>
public class ParticleScaler : UnityEngine.MonoBehaviour
{
	public float scale = 1.0f;
	
	void Start ()
	{
		UpdateScale(gameObject);
	}
	
	public void UpdateScale (UnityEngine.GameObject particle)
	{
		particleSystem.startSize *= scale;
		particleSystem.startSpeed *= scale;
		particleSystem.startRotation *= scale;
		
		particleSystem.transform.localScale *= scale;
		
		foreach (UnityEngine.Transform t in transform) {
			if (t.particleSystem == null) continue;
			t.particleSystem.startSize *= scale;
			t.particleSystem.startSpeed *= scale;
			t.particleSystem.startRotation *= scale;
		}
	}
}
