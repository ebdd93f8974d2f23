/*
 * Holds the reward tables for a match grade and turns a grade index into gold and experience.
 * GetMoney and GetXp read their own six-entry lists, so noteAsInt must stay between 0 and 5. Each
 * then shifts the base value by the level gap between GameTools.Player and
 * LevelAttack.PlayerToAttack when both are set.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ScoringDatas : MonoBehaviour
{
    public ScoringSteps Steps;
    public List<List<int>> NoteArrayReference;
    public List<List<int>> NoteArraySteps;
    public List<int> XpToGoldMultipier;
    private List<int> NewXPReference = new List<int>() { 50, 80, 85, 90, 100, 125 };
    private List<int> NewMoneyReferences = new List<int>() { 12, 14, 15, 16, 18, 22 };

    /// <summary>
    /// Each call builds fresh lists and replaces the earlier ones rather than appending to them.
    /// </summary>
    public void BuildReference()
    {
        NoteArrayReference = new List<List<int>>();

        NoteArrayReference.Add(new List<int>() { 10, 10, 15, 20, 25, 30, 35, 40, 45 });
        NoteArrayReference.Add(new List<int>() { 18, 18, 28, 35, 48, 67, 98, 146, 200 });
        NoteArrayReference.Add(new List<int>() { 23, 30, 60, 75, 118, 165, 241, 361, 520 });
        NoteArrayReference.Add(new List<int>() { 30, 50, 89, 116, 160, 223, 325, 487, 690 });
        NoteArrayReference.Add(new List<int>() { 50, 75, 115, 155, 221, 298, 433, 650, 900 });
        NoteArrayReference.Add(new List<int>() { 100, 125, 175, 223, 319, 446, 576, 780, 1300 });


        NoteArraySteps = new List<List<int>>();
        NoteArraySteps.Add(new List<int>() { 0, 75, 100 });
        NoteArraySteps.Add(new List<int>() { 0, 85, 115 });
        NoteArraySteps.Add(new List<int>() { 0, 100, 130 });
        NoteArraySteps.Add(new List<int>() { 0, 100, 140 });
        NoteArraySteps.Add(new List<int>() { 0, 100, 150 });
        NoteArraySteps.Add(new List<int>() { 0, 100, 165 });
        NoteArraySteps.Add(new List<int>() { 0, 100, 175 });

        XpToGoldMultipier = new List<int>();
        XpToGoldMultipier.Add(13);
        XpToGoldMultipier.Add(13);
        XpToGoldMultipier.Add(14);
        XpToGoldMultipier.Add(15);
        XpToGoldMultipier.Add(18);
        XpToGoldMultipier.Add(24);
        XpToGoldMultipier.Add(28);
    }

    public int GetMoney(int noteAsInt)
    {
        int toReturn = NewMoneyReferences[noteAsInt];

        // Integer division rounds the floor down: grade 2 gives 15 gold and a floor of 7.
        int minOffsetReward = toReturn / 2;

        if (GameTools.Player != null && LevelAttack.PlayerToAttack != null)
        {
            // Gold drops by one per level the player is above the opponent and rises by one per
            // level below. A level 5 player facing level 8 gets 15 + 3 = 18 for grade 2, while
            // level 20 against level 5 would get 0, which is lifted to 7.
            int offsetLevel = GameTools.Player.Level - LevelAttack.PlayerToAttack.Level;
            if (offsetLevel > 0)
            {
                toReturn -= 1 * Mathf.Abs(offsetLevel);
            }
            else if (offsetLevel < 0)
            {
                toReturn += 1 * Mathf.Abs(offsetLevel);
            }
            if (noteAsInt > 0 && toReturn < minOffsetReward)
            {
                toReturn = minOffsetReward;
            }
        }
        // This minimum applies to every grade, including grade 0, which skips the half floor:
        // grade 0 with an 11-level lead gives 12 - 11 = 1, which is raised here to 2.
        if (toReturn < 2)
        {
            toReturn = 2;
        }
        return toReturn;
    }

    public float GetXp(int noteAsInt, int terrainCount, int terrainWeight)
    {
        int toReturn = NewXPReference[noteAsInt];

        if (GameTools.Player != null && LevelAttack.PlayerToAttack != null)
        {
            // Experience moves unevenly: minus 3 per level above the opponent and plus 5 per level
            // below. Grade 1 (80) against a player 3 levels higher yields 95, while 10 levels
            // lower yields 50, which is raised to 60. Grade 0 gets no floor.
            int offsetLevel = GameTools.Player.Level - LevelAttack.PlayerToAttack.Level;
            if (offsetLevel > 0)
            {
                toReturn -= 3 * Mathf.Abs(offsetLevel);
            }
            else if (offsetLevel < 0)
            {
                toReturn += 5 * Mathf.Abs(offsetLevel);
            }

            if (noteAsInt > 0 && toReturn < 60)
            {
                toReturn = 60;
            }
        }
        return toReturn;
    }
}
