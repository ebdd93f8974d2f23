/*
 * Holds static tuning values and feature switches that other code reads and writes directly, with
 * no instance ever created. Nothing shown here resets them, so a value set by one writer stays for
 * the rest of the run. For example, the boss resistance node writes BossResitanceBonus when its
 * effect is applied, and its empty UnApplyEffect leaves that value in place. Fields with no
 * initializer start at the language default: zero, false or null.
 */
using UnityEngine;

public class GlobalsVariables
{
    public static bool EnableDifficultyChange;


	public static float SalesUB;
	public static float SalesTroops;
	public static float SalesTraps;

    public static bool Stealth;

	/// <summary>
	/// These three start at 1 rather than 0, unlike the sweep and bonus values around them.
	/// </summary>
	public static float MineBurstDelay = 1f;
	public static float MineBurstAreaMultiplicator = 1f;
	public static float MineDetectionArea = 1f;
    public static float MineSweepedPercent = 0;

	public static float GeyserBurstRate = 0.0f;
    public static float GeyserSweepedPercent = 0;
    public static bool GeyserAsyncBurst = false;

	public static float DalleTrapSize = 1.7f;
    public static float DalleTrapActivationDelay = 0.6f;
    public static float DalleTrapSweepedPercent = 0;
    /// <summary>
    /// Defaults to -1, while the other delay and sweep values here start at 0 or a positive figure.
    /// </summary>
    public static float DalleTrapReactivationDelay = -1;

    public static int TeslaSize = 1;
	public static float TeslaSpeed = 1.0f;
    public static float TeslaSweepedPercent = 0;

	public static float PVBonusTrackers = 0;
    public static float TrackersShootRangeBonus = 0f;
    public static int TrackersSweepCount = 0;
    
    public static float TurretSweepedCount = 0;
    public static float PVBonusTurret = 0;

    public static float TurtleSpeedupPercent = 0;

    public static float TankSweepedCount = 0;
    public static float PVBonusTank = 0;

    public static float CanonSweepedCount = 0;
    public static float CanonShootRateBonus = 0;

    public static float RotoTankSweepedCount = 0;
    public static float PVBonusRotoTank = 0;

    public static float VanSweepedCount = 0;
    public static float PVBonusVan = 0;

    /// <summary>
    /// BossResistanceNode.ApplyEffect assigns this value rather than adding to it, so applying a
    /// second resistance node replaces the first value instead of stacking.
    /// </summary>
    public static int BossResitanceBonus;
	public static float PowerUpDropChanceUpgrade = 1.0f;
	/// <summary>
	/// One slot per power-up, six in all, and every slot starts at 0. Only indexes 0 through 5 are
	/// valid.
	/// </summary>
	public static int[] PowerUpsLevel = new int[6];

	public static int ColorWarInvincibilityDuration = 25;
	public static int SquadCountThreshold = 30;

	public static int MedalGaugeBonus;
	public static int UBGaugeBonus;
	public static int Invincibility = 0;

	public static float PowerUpDurability;
    public static bool ShootRateActivated = false;

    public static float BunkerSpawnDistance;
    public static float BunkerSpawnRate;
    public static float BunkerSweepedCount = 0;

    public static int SniperRangeBonus = 0;
    public static int SniperSweepedCount = 0; 

    public static int RucheSweepedCount = 0;

    public static float HelicopterBombDuration = 1;

    public static float RucheDetectionPercent;

    public static int SoldierSupportBoost;

    public static int SoldierEmergencyTreshold;

    public static int SupportBoostOnEmergency;

    public static int DefenseSupportBoost;

    public static bool ShootRateBoost;

    public static int ShootRateDuration;

    public static int MapCostBonus;

    public static bool Pillaging;

    public static bool ActiveLeure = false;

    public static int FirstTileUnlockCount;

    public static bool DividEnable = false;

    public static bool DailyQuestEnable = false;

    public static int BlackSquadPercent;
    public static bool MercenaryUnlocked = false;
    public static int MercsReviveCount;
    public static float MercsHPBoost;

    /// <summary>
    /// Both start at non-zero values, so code that reads them before any write gets 3 and 1, not 0.
    /// </summary>
    public static int DefeatCountConsecutif = 3;
    public static int RetryArtcleStartIndex = 1;

    public static int DefaultSkin = 0;
}
