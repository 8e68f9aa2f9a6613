using UnityEngine;

/// <summary>
/// ExecuteAlways makes Update also run in edit mode.
/// </summary>
[ExecuteAlways]
public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1.0f;
	public bool alsoScaleGameobject = true;

	private float prevScale;
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	private void ScaleShurikenSystems(float scaleFactor)
	{
	}

	private void ScaleTrailRenderers(float scaleFactor)
	{
	}
}
