// Stand-in for the game's analytics wrapper (its service code is absent): every event it receives is written to the log.
using UnityEngine;

public class Analytics
{
	public enum LoadingScreenType { StartToCreation, ScoreToCreation }

	public static Analytics Instance { get; } = new Analytics();

	static void Track(string name, object[] args)
	{
		Debug.Log("[Analytics] " + name + "(" + string.Join(", ", args) + ")");
	}

	public void AchievementGetReward(params object[] args) => Track(nameof(AchievementGetReward), args);
	public void AchievementSuccess(params object[] args) => Track(nameof(AchievementSuccess), args);
	public void AttackEnd(params object[] args) => Track(nameof(AttackEnd), args);
	public void AttackLossDetails(params object[] args) => Track(nameof(AttackLossDetails), args);
	public void AttackStart(params object[] args) => Track(nameof(AttackStart), args);
	public void BuildDefenseUnit(params object[] args) => Track(nameof(BuildDefenseUnit), args);
	public void BuyBooster(params object[] args) => Track(nameof(BuyBooster), args);
	public void CallsBackupUnits(params object[] args) => Track(nameof(CallsBackupUnits), args);
	public void CaptureAndDefendStrategicLocations(params object[] args) => Track(nameof(CaptureAndDefendStrategicLocations), args);
	public void CapturesEnemyBase(params object[] args) => Track(nameof(CapturesEnemyBase), args);
	public void ClickStart(params object[] args) => Track(nameof(ClickStart), args);
	public void CollectCoins(params object[] args) => Track(nameof(CollectCoins), args);
	public void DefenseEnd(params object[] args) => Track(nameof(DefenseEnd), args);
	public void DrawLineToAdaptToEnemy1(params object[] args) => Track(nameof(DrawLineToAdaptToEnemy1), args);
	public void DrawLineToAdaptToEnemy2(params object[] args) => Track(nameof(DrawLineToAdaptToEnemy2), args);
	public void DrawsToChangeTroopPosition(params object[] args) => Track(nameof(DrawsToChangeTroopPosition), args);
	public void FirstAchievementGetReward(params object[] args) => Track(nameof(FirstAchievementGetReward), args);
	public void FirstAchievementUnlock(params object[] args) => Track(nameof(FirstAchievementUnlock), args);
	public void FirstMoveSoldier(params object[] args) => Track(nameof(FirstMoveSoldier), args);
	public void FirstTrainingAttackEnd(params object[] args) => Track(nameof(FirstTrainingAttackEnd), args);
	public void FirstTrainingAttackStart(params object[] args) => Track(nameof(FirstTrainingAttackStart), args);
	public void GoesInsideEnemyBase(params object[] args) => Track(nameof(GoesInsideEnemyBase), args);
	public void GoesThroughPass(params object[] args) => Track(nameof(GoesThroughPass), args);
	public void ItemsInReserve(params object[] args) => Track(nameof(ItemsInReserve), args);
	public void KillsEnemyLeader1(params object[] args) => Track(nameof(KillsEnemyLeader1), args);
	public void KillsEnemyLeader2(params object[] args) => Track(nameof(KillsEnemyLeader2), args);
	public void KillsEnemyLeader3(params object[] args) => Track(nameof(KillsEnemyLeader3), args);
	public void KillsEnemyUnit1(params object[] args) => Track(nameof(KillsEnemyUnit1), args);
	public void KillsEnemyUnit2(params object[] args) => Track(nameof(KillsEnemyUnit2), args);
	public void KillsEnemyUnit3(params object[] args) => Track(nameof(KillsEnemyUnit3), args);
	public void KillsEnemyWave1(params object[] args) => Track(nameof(KillsEnemyWave1), args);
	public void KillsEnemyWave2(params object[] args) => Track(nameof(KillsEnemyWave2), args);
	public void LeadSoldiers(params object[] args) => Track(nameof(LeadSoldiers), args);
	public void PerformsFirstQuickCombo(params object[] args) => Track(nameof(PerformsFirstQuickCombo), args);
	public void PvpRankingCategoryChange(params object[] args) => Track(nameof(PvpRankingCategoryChange), args);
	public void ReachesCheckPoint1(params object[] args) => Track(nameof(ReachesCheckPoint1), args);
	public void ReachesCheckPoint2(params object[] args) => Track(nameof(ReachesCheckPoint2), args);
	public void ReachesCheckPoint3(params object[] args) => Track(nameof(ReachesCheckPoint3), args);
	public void ReceiveCard(params object[] args) => Track(nameof(ReceiveCard), args);
	public void StartLoadingScreen(params object[] args) => Track(nameof(StartLoadingScreen), args);
	public void TakeBase(params object[] args) => Track(nameof(TakeBase), args);
	public void TrailerEnd(params object[] args) => Track(nameof(TrailerEnd), args);
	public void TrailerStart(params object[] args) => Track(nameof(TrailerStart), args);
	public void TutoStarts(params object[] args) => Track(nameof(TutoStarts), args);
	public void UseRetry(params object[] args) => Track(nameof(UseRetry), args);
	public void WatchAdVIdeo(params object[] args) => Track(nameof(WatchAdVIdeo), args);
}
