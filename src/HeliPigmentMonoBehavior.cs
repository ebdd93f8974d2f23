/*
 * Holds the sprite and transform references and the tuning values for one helicopter; CreateUnit
 * supplies the HeliPigment logic object, which reads these fields each frame.
 */
using System;
using UnityEngine;

public class HeliPigmentMonoBehavior : UnitMonoBehaviour
{
	[HeaderAttribute("Object References")]
	public exSprite VisualSprite;

	public exSprite PropellerSprite;

	public Transform FlyingObjectsParent;

	public Transform ShellParent;

	public GameObject Shadow;

	public string TextureName;

	public string[] PropellerTextureNames;

	public AnimationCurve BombTrajectoryY;

	public float RandomShootAreaWidth;

	public float RandomShootAreaHeight;

	public float RandomDyingAreaWidth;

	public float RandomDyingAreaHeight;

	[HeaderAttribute("Shoot")]
	public float ShootDistanceMax = 9f;

	public int ShootDamage = 300;

	public float DamagingAreaRadius = 3.5f;

	public float GroundDamagingAreaRadius = 4f;

	public float DistanceShootInDirection = 9f;

	[HeaderAttribute("Move")]
	public float SpeedCoeff = 1f;

	public float FlyingSpeed = 7f;

	public float FlyingSpeedLoading = 2f;

	public float FlyingSpeedLoaded = 5f;

	public float FlyingSpeedFallingDeath = 3f;

	public float FallingSpeed = 2.5f;

	/// <summary>
	/// The curve progress, from 0 to 1, after which a unit that has dropped its bomb reports it is
	/// ready to reload.
	/// </summary>
	public float PercentReload = 0.9f;

	public float SmoothCoefficient = 12f;

	[Tooltip("0 : La recharge est tr\u00e8s lente ; Infinity : La recharge va tr\u00e8s vite")]
	public float ProgressCircleSpeed = 8.34f;

	public float GoingDownReloadingSpeed = 8f;

	/// <summary>
	/// Used both as the follower spacing and to stagger bomb drops by helicopter ID.
	/// </summary>
	public float DistanceBetweenHelicopters = 7f;

	/// <summary>
	/// Multiplied by the helicopter ID to give each unit's speed-change deadline.
	/// </summary>
	public float DelayBetweenHelicopters = 0.4f;

	public float DelayBeforeShooting = 0.2f;

	public float BeforeShootingSpeed = 4f;

	public float DistanceShoot = 1.75f;

	[HeaderAttribute("Animation Design")]
	public float FlyingHeightVariationFrequency = 10f;

	public float RandomHeightAmplitude = 1.5f;

	public float MaxFlyingHeight = 5.5f;

	public float SelfRotationSpeed = 0.5f;

	public float SelfRotationAmplitude = 45f;

	public float BonusRotationAmplitudeLaunchingBomb = 10f;

	public float BombAnimationDuration = 0.25f;

	public float LaunchingHeightGain = 15f;

	public float SpeedComingBackToHeight = 40f;

	/// <summary>
	/// Supplies the logic object that drives this component.
	/// </summary>
	protected override Unit CreateUnit()
	{
		return new HeliPigment();
	}
}
