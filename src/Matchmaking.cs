/*
 * Adjusts two Elo ratings after player A wins, by the same amount in opposite directions. The gain
 * follows the standard Elo expected-score curve, is scaled by A's defender grade, and never falls
 * below 4 points.
 */
using UnityEngine;

public class Matchmaking
{
	const int MaxVariation = 32;
	
	public Matchmaking()
	{
	}
	
	/// <summary>
	/// With equal ratings the expected score is 0.5, so the offset is 32 * 0.5 = 16; an S grade
	/// adds 25% for 20, so A gains 20 and B loses 20.
	/// </summary>
	public static void GetEloWinnerA(ScoringLevel.DefenderScore score, int eloA, int eloB, out int offsetEloA, out int offsetEloB)
	{
		float expScore = ExpectedScore(eloA, eloB);
		float scoreOffset = MaxVariation * (1f - expScore);
		scoreOffset += scoreOffset * GetScoreModification(score);
		offsetEloA = (int)Mathf.Max(4, scoreOffset);
		offsetEloB = -offsetEloA;
	}
	
	static float ExpectedScore(int eloA, int eloB)
	{
		return 1f / (1f + Mathf.Pow(10f, ((float)eloB - eloA) / 400));
	}
	
	static float GetScoreModification(ScoringLevel.DefenderScore score)
	{
		if (score == ScoringLevel.DefenderScore.S)
			return 0.25f;
		if (score == ScoringLevel.DefenderScore.A)
			return 0.1f;
		if (score == ScoringLevel.DefenderScore.B)
			return 0f;
		if (score == ScoringLevel.DefenderScore.C)
			return -0.1f;
		if (score == ScoringLevel.DefenderScore.D)
			return -0.25f;
		
		// Any grade other than S to D doubles the offset.
		return 1f;
	}
}
