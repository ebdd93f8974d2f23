/*
 * Models one multi-step achievement. Parallel per-step lists hold the rewards and goal values,
 * CurrentStep indexes them, and State moves between locked, unlocked and completed.
 * OnCollectReward grants the current step's rewards, advances the step and reports to the success
 * manager, which is told to save and, on completion, to raise a per-category counter. The XP, card
 * and item getters clamp the step to TotalStepCount - 1, so a completed success keeps showing its
 * last step. The soft, hard and var-step getters do not clamp; they fall back to 0 or int.MaxValue
 * when their list is too short.
 */
using System.Collections.Generic;
using UnityEngine;

public class Success : System.IComparable<Success>
{
	public SuccesState State;

	public int CurrentStep;
	/// <summary>
	/// Defaults to 3 steps. setSteps overwrites it, and a string that fails to parse sets it to 0,
	/// because TryParse writes 0 on failure.
	/// </summary>
	public int TotalStepCount = 3;

	public bool NeedRefreshVisual;
	public SuccesCat Category;
	public string ID;
	public string Title;
	public List<string> Description;
	public bool IsHidden;
	public bool IsDisable;
	public List<SafeInt> SoftCurrencyReward;
	public List<int> HardCurrencyReward;
	public List<int> XPReward;
	public List<int> CardReward;
	public List<CommonLoader.SpecialItem> ItemsRewardStep;
	public List<int> ItemsRewardStepAmound;
	public List<int> ItemsRewardStep_upgrade;
	public List<int> VarStepData;

	public Success()
	{
		XPReward = new List<int>();
		CardReward = new List<int>();
		SoftCurrencyReward = new List<SafeInt>();
		HardCurrencyReward = new List<int>();
		ItemsRewardStepAmound = new List<int>();
		ItemsRewardStep = new List<CommonLoader.SpecialItem>();
		ItemsRewardStep_upgrade = new List<int>();
		VarStepData = new List<int>();
		CurrentStep = 0;
	}

	public string GetTitle()
	{
		return Title;
	}

	public string GetDescription()
	{
		// A hidden success that is still locked returns the fixed string AHD instead of its
		// description.
		if (IsHidden && State == SuccesState.Locked)
		{
			return "AHD";
		}
		// The index is clamped, so with 3 steps and CurrentStep at 3 the third description (index
		// 2) is still shown.
		return Description[Mathf.Min(CurrentStep, TotalStepCount - 1)];
	}

	public bool IsMetaSucces()
	{
		// Meta status depends only on these three fixed title values; no field marks it.
		return Title == "AD013T" || Title == "AP012T" || Title == "AA015T";
	}

    public int GetSoftReward()
    {
        return GetSoftReward(CurrentStep);
    }

	public int GetSoftReward(int step)
	{
		if (SoftCurrencyReward.Count > step)
		{
			return SoftCurrencyReward[step];
		}

		return 0;
	}

	public int GetVarStep()
	{
		if (VarStepData.Count > CurrentStep)
		{
			return VarStepData[CurrentStep];
		}

		// Returns int.MaxValue when VarStepData lists no goal for the current step.
		return int.MaxValue;
	}

    public int GetHardReward()
    {
        return GetHardReward(CurrentStep);
    }

    public int GetHardReward(int step)
    {

        if (HardCurrencyReward.Count > step)
        {
            return HardCurrencyReward[step];
        }

        return 0;
    }

    public int GetCardReward()
    {
        return GetCardReward(CurrentStep);
    }

    public int GetCardReward(int Steps)
    {
        if (CardReward.Count > Steps)
        {
            // The length test uses the raw step but the index is clamped. With 3 steps, a list of
            // 4 and step 3, the test passes and index 2 is read.
            return CardReward[Mathf.Min(Steps, TotalStepCount - 1)];
        }

        return 0;
    }

    public int GetXpReward()
    {
        return GetXpReward(CurrentStep);
    }

    public int GetXpReward(int Steps)
    {
        if (XPReward.Count > Steps)
        {
            return XPReward[Mathf.Min(Steps, TotalStepCount - 1)];
        }

        return 0;

    }
    public void SetCategory(string CatDef)
    {
        if (CatDef == "PRO")
        {
            Category = SuccesCat.Progress;
        }
        if (CatDef == "DEF")
        {
            Category = SuccesCat.Defence;
        }
        if (CatDef == "ATK")
        {
            Category = SuccesCat.Attack;
        }

    }
    public void setSteps(string str)
    {
        int.TryParse(str, out TotalStepCount);
    }

    public CommonLoader.SpecialItem GetItemReward()
	{
        return GetItemReward(CurrentStep);
	}

	public CommonLoader.SpecialItem GetItemReward(int steps)
	{
		// There is no length check, so the list needs at least TotalStepCount entries.
		return ItemsRewardStep[Mathf.Min(steps, TotalStepCount - 1)];
	}

    public int GetItemRewardUpgrade()
	{
        return GetItemRewardUpgrade(CurrentStep);
	}

    public int GetItemRewardUpgrade(int step)
    {
        return ItemsRewardStep_upgrade[Mathf.Min(step, TotalStepCount - 1)];
    }

    public int GetItemRewardAmound()
	{
        return GetItemRewardAmound(CurrentStep);
	}

    public int GetItemRewardAmound(int step)
    {
        return ItemsRewardStepAmound[Mathf.Min(step, TotalStepCount - 1)];
    }

    public void OnCollectReward()
    {
	    AudioController.Play("Gui_Achievements_Buy");

        // Collecting these two IDs raises the tutorial to at least step 3 or step 7; it never
        // lowers it.
        if (ID == "AD012" && GameTools.Player.TutorialStep < 3)
            GameTools.Player.TutorialStep = 3;

        if (ID == "AP001" && GameTools.Player.TutorialStep < 7)
            GameTools.Player.TutorialStep = 7;

        // State is set to Locked before the step advances, and it is overwritten with Completed
        // below if that was the last step.
        State = SuccesState.Locked;

        // Every reward getter here reads CurrentStep before the increment, so the step being
        // collected is the one that pays out.
        var XPToAdd = GetXpReward();
        DailyQuestSingleton.Instance.PushDailyQuest("M2014", XPToAdd);
		ScoringLevel.XPToAdd += XPToAdd;
        ScoringLevel.MedalToAdd += GetSoftReward();

        // Each card counted by GetCardReward calls LootPlatinium once, adding 1 to the AP020
        // counter; a card reward of 2 adds 2.
        for (int i = 0; i < GetCardReward(); i++)
            LootPlatinium();

        Inventory playerInventory = LevelCreation.Instance.Inventory;

        var rewardItems = new Dictionary<ItemInfos, int>();
        // When the lookup returns null no item is granted, but the empty dictionary still goes to
        // UpdateInventoryCount and the inventory is still sent.
        ItemInfos rewardItem = GetItemInfo(GetItemReward(), GetItemRewardUpgrade());

        if (rewardItem != null)
        {
            rewardItems.Add(rewardItem, GetItemRewardAmound());

            for (int i = 0; i < GetItemRewardAmound(); i++)
                playerInventory.AddItem(rewardItem);
        }

        LevelCreation.Instance.UpdateInventoryCount(rewardItems);

        // The whole inventory is sent, not only the new items.
        NetworkWrapper.Instance.UpdatePlayerInventory(playerInventory.ToNode(), null);

        CurrentStep++;

        if (CurrentStep >= TotalStepCount)
        {
            State = SuccesState.Completed;
        }

        // Saving happens after the step and state change, so the saved record reflects the
        // collected step.
        SuccesManager.Instance.NeedSaveSucces(this);


        // Completing a success adds 1 to AA099, AD099 or AP099, depending on its category.
        if (State == SuccesState.Completed)
        {
            if (Category == SuccesCat.Attack)
                SuccesManager.Instance.AddVarData("AA099", 1);

            if (Category == SuccesCat.Defence)
                SuccesManager.Instance.AddVarData("AD099", 1);

            if (Category == SuccesCat.Progress)
                SuccesManager.Instance.AddVarData("AP099", 1);
        }
    }

    private void LootPlatinium()
    {
        SuccesManager.Instance.AddVarData("AP020", 1);
    }

    private ItemInfos GetItemInfo(CommonLoader.SpecialItem item, int upgrade)
    {
        return MacroItemInfos.Instance.GetItemFromType(item, upgrade);
    }

    public int CompareTo(Success other)
    {
        // The operands are reversed, which gives descending ID order.
        return other.ID.CompareTo(ID);
    }
}
