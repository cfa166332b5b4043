/*
 * Sets the start size of each listed particle system to its paired size; the list method loops
 * over every pair, and the struct method applies one.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameEffectSize : MonoBehaviour
{
	[System.Serializable]
	public struct InGameSizeSet
	{
		public float size;
		public ParticleSystem particle;
	
		public void SetInGameSize()
		{
			var main = particle.main;
			main.startSize = size;
		}
	}
	public List<InGameSizeSet> inGameSizeSets;

	public void SetInGameSize()
	{
		for (int i = 0; i < inGameSizeSets.Count; i++)
		{
			inGameSizeSets[i].SetInGameSize();
		}
	}
}
