/*
 * Scene component holding a bunker's sprite, spawn tuning and formation names, and creating the
 * Bunker unit that reads them.
 */
using System;
using UnityEngine;

internal class BunkerMonoBehavior : UnitMonoBehaviour
{
	public exSprite Visual;

	/// <summary>
	/// Seconds between spawns, before Bunker applies the global rate percentage.
	/// </summary>
	public float SpawnFrequency = 10;
	public int SpawnDistanceMin = 30;
	public int SpawnDistanceMax = 150;
	[Header("Object References")]
	public string TextureName = "Bunker_0001_";
	public string DefenseFormationName = "Release/Rel_Cercle_14_vide";
	public string SpawnFormationName = "Release/Rel_Triangle_3_vide";
	
	/// <summary>
	/// Creates the unit.
	/// </summary>
	/// <returns>
	/// The unit.
	/// </returns>
	protected override Unit CreateUnit()
	{
		return new Bunker();
	}
}
