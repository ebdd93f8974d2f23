/*
 * Scene component holding a mine runner's tuning and creating its MineRunnerUnit.
 */
using UnityEngine;
public class MineRunnerMonobehavior : UnitMonoBehaviour
{
	public int LifePoints = 20;
	public float SpawnDelay = 5f;

	protected override Unit CreateUnit()
	{
		return new MineRunnerUnit();
	}

}
