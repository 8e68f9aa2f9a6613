/*
 * Checks that a ParticleScaler, once its particleScale changes, scales the particle systems and
 * trails on and below its object, and scales the object itself only while alsoScaleGameobject is
 * set.
 */
using UnityEngine;
using Xunit;

public class ParticleTests
{
	[Fact]
	public void ParticleScaleScalesSystemsTrailsAndTheObjectIfAsked()
	{
		GameObject go = new GameObject("fx");
		ParticleScaler scaler = go.AddComponent<ParticleScaler>();
		GameObject child = new GameObject("child");
		child.transform.parent = go.transform;
		ParticleSystem ps = child.AddComponent<ParticleSystem>();
		ParticleSystem.MainModule main = ps.main;
		main.gravityModifierMultiplier = 0.5f;
		TrailRenderer trail = child.AddComponent<TrailRenderer>();
		trail.endWidth = 0.25f;
		Host.Run();

		scaler.particleScale = 2;
		Host.Step();
		// Gravity goes from 0.5 to 1 and the end width from 0.25 to 0.5, both times 2.
		Assert.Equal(new float[] { 2, 10, 1, 2, 0.5f }, new float[] { main.startSizeMultiplier, main.startSpeedMultiplier, main.gravityModifierMultiplier, trail.startWidth, trail.endWidth });
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);

		scaler.alsoScaleGameobject = false;
		scaler.particleScale = 4;
		Host.Step();
		Assert.Equal(4, main.startSizeMultiplier);
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
		Object.Destroy(go);
		Host.Run();
	}
}
