/*
 * Runs in edit and play mode, and when particleScale changes to a positive value, multiplies the
 * start size, speed and gravity of every child particle system, and every child trail width, by
 * the ratio of the new to the old scale. It can also set a uniform local scale.
 */
using UnityEngine;

[ExecuteAlways]
public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1.0f;
	public bool alsoScaleGameobject = true;

	private float prevScale;
	
	void Start()
	{
		prevScale = particleScale;
	}
	
	void Update()
	{
		if(particleScale != prevScale && particleScale > 0)
		{
			if(alsoScaleGameobject)
			{
				transform.localScale = new Vector3(particleScale, particleScale, particleScale);
			}
			// For example, going from 2 to 3 multiplies each value by 1.5, since the values are
			// already scaled by 2.
			float scaleFactor = particleScale / prevScale;
			ScaleShurikenSystems(scaleFactor);
			ScaleTrailRenderers(scaleFactor);
			prevScale = particleScale;
		}
	}

	private void ScaleShurikenSystems(float scaleFactor)
	{
		foreach(ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
		{
			ParticleSystem.MainModule main = system.main;
			main.startSizeMultiplier *= scaleFactor;
			main.startSpeedMultiplier *= scaleFactor;
			main.gravityModifierMultiplier *= scaleFactor;
		}
	}

	private void ScaleTrailRenderers(float scaleFactor)
	{
		foreach(TrailRenderer trail in GetComponentsInChildren<TrailRenderer>())
		{
			trail.startWidth *= scaleFactor;
			trail.endWidth *= scaleFactor;
		}
	}
}
