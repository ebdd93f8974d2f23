/*
 * Scene singleton holding team settings: player team variants, enemy teams and difficulty
 * modifiers. Awake registers the instance and default player variant indices, and Start applies
 * difficulty scaling once, changing the TeamInformation entries in place. Lookups treat team 0 as
 * the player and enemy ids as 1-based positions in TeamEnemies.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class TeamInformations : MonoBehaviour
{
    public const int TeamPlayer = 0;
    public const int TeamEnemyNoIndex = 100;
    public const int TeamEnemyMercenary = 101;
    public const int TeamTemp = 105;

    /// <summary>
    /// Two indices into PlayerTeam, selected by GetInformation's alternativeIndex; Awake sets {2,
    /// 1} and SetPlayerIndexInfos replaces them.
    /// </summary>
    [NonSerialized]
    public int[]                CurrentAlternativeIndex;

    public Texture[]            Logos;
    public TeamInformation[]    PlayerTeam;
    public TeamInformation[]    TeamEnemies;
    public static TeamInformations Instance;

    public TeamInfosDifficultyModifier[] DifficultyModifiers;

    public int CurrentEnemyTeam { get; set; }

    void OnDestroy()
    {
        Instance = null;
    }
    // Use this for initialization
    void Awake()
    {
        Instance = this;
        CurrentEnemyTeam = 1;
        CurrentAlternativeIndex = new int[] { 2, 1 };
    }

    private void Start()
    {
        ModifyDifficulty();
    }

    /// <summary>
    /// First, each modifier for the current difficulty scales every enemy entry with its reference
    /// name, truncating to int, so a range of 12.5 times 1.1 becomes 13. Then, outside challenge
    /// boss mode and when attacking another player, the level gap (capped at 8) boosts one side.
    /// </summary>
    void ModifyDifficulty()
    {
        int diffIndex = CommonLoader.Instance.DifficultyIndex;
        foreach (var diffModifier in DifficultyModifiers)
        {
            if (diffModifier.DifficultyIndex != diffIndex)
                continue;

            var enemies = GetEnemiesByName(diffModifier.ReferenceName);
            foreach(var enemy in enemies)
            {
                enemy.Life = (int)(enemy.Life * diffModifier.LifeModifier);
                enemy.ShootDamage = (int)(enemy.ShootDamage * diffModifier.DamageModifier);
                enemy.ShootRange = (int)(enemy.ShootRange * diffModifier.RangeModifier);
                enemy.ShootRate = (int)(enemy.ShootRate * diffModifier.ShootRateModifier);
            }

        }

        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
            return;

        if (LevelAttack.PlayerToAttack != null && GameTools.Player != null)
        {
            var diff = GameTools.Player.Level - LevelAttack.PlayerToAttack.Level;
            var absDiff = Math.Min(8, Math.Abs(diff));
            // A player 3 levels below gives a multiplier of 1 + 3 × 0.2 = 1.6, so 100 life becomes
            // 160 for enemy "Soldiers" entries.
            if (diff < 0) // bot stronger => increase team bot strength
            {
                // every higher level => +20% cure and damage
                var damageMult = 1f + absDiff * 0.2f;
                var lifeMult = 1f + absDiff * 0.2f;

                var enemies = GetEnemiesByName("Soldiers");
                foreach(var enemy in enemies)
                {
                    enemy.Life = (int)(enemy.Life * lifeMult);
                    enemy.ShootDamage = (int)(enemy.ShootDamage * damageMult);
                }

                Debug.Log("[DIFFICULTY] modify difficulty ennemy + " + damageMult);
            }
            else if (diff > 0) // player stronger => make team easier
            {
                // every higher level => +15% cure and damage
                var damageMult = 1f + absDiff * 0.15f;
                var lifeMult = 1f + absDiff * 0.15f;

                // A higher player level boosts the player's own team by 15% per level instead;
                // equal levels change nothing.
                foreach (var teamInfos in PlayerTeam)
                {
                    teamInfos.Life = (int)(teamInfos.Life * lifeMult);
                    teamInfos.ShootDamage = (int)(teamInfos.ShootDamage * damageMult);
                }
                
                Debug.Log("[DIFFICULTY] modify difficulty player + " + lifeMult);
            }
        }
    }

    List<TeamInformation> GetEnemiesByName(string teamName)
    {
        List<TeamInformation> names = new List<TeamInformation>();
        foreach (var t in TeamEnemies)
        {
            if (t.Name == teamName)
                names.Add(t);
        }
        return names;
    }

    public TeamInformation GetEnemyByName(string team)
    {
        foreach (var t in TeamEnemies)
        {
            if (t.Name == team)
                return t;
        }
        Debug.LogError("can't find team : " + team);
        return null;
    }

    /// <summary>
    /// Returns the 1-based position of the first enemy team with this name, matching
    /// GetInformation; an unknown name logs an error and returns 1.
    /// </summary>
    public int GetEnemyIndex(string team)
    {
        int i = 1;
        foreach (var t in TeamEnemies)
        {
            if (t.Name == team)
                return i;
            i++;
        }
        Debug.LogError("can't find team : " + team);
        return 1;
    }

    public void SetPlayerIndexInfos(int index0, int index1)
    {
        CurrentAlternativeIndex = new int[] { index0, index1 };
    }

    /// <summary>
    /// Team 0 picks a player variant through CurrentAlternativeIndex, so alternativeIndex must be 0
    /// or 1. Other ids map to TeamEnemies[teamId - 1], so 1 gives the first enemy, and ids past the
    /// array get a fresh default TeamInformation.
    /// </summary>
    public TeamInformation GetInformation(int teamId, int alternativeIndex)
    {
        
        if (teamId == TeamPlayer)
        {
            return PlayerTeam[CurrentAlternativeIndex[alternativeIndex]];
        }

        if (teamId > TeamEnemies.Length)
        {
            return new TeamInformation();
        }

        return TeamEnemies[teamId - 1];
    }

    public Color GetColorFromTeam(int teamId)
    {
        if (teamId == 0)
            return GameTools.PlayerColor;
        else
            return GameTools.EnemyColor;
    }


	/// <summary>
	/// True only when exactly one of the two teams is the player's; two non-player teams are not
	/// enemies.
	/// </summary>
	public bool IsEnemyTeam(int team1, int team2)
	{
		if (team1 == TeamPlayer)
		{
			return team2 != TeamPlayer;
		}
		else if (team2 == TeamPlayer)
		{
			return team1 != TeamPlayer;
		}
		// otheres are all enemies
		return false;
	}
}
