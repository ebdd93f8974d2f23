using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace TechTreeSpace
{
	public class TechTree : MonoBehaviour
	{
		private class Branch
		{
			public string Id;
			public bool Defensive;
			public List<TechTreeNode> Nodes;
		}

		// Each child of a root is a branch named by its id, holding its nodes in unlock order
		public TechTreeRoot DefensiveRoot;
		public TechTreeRoot OffensiveRoot;
		public Color OwnedColor = Color.green;
		public Color AvailableColor = Color.white;

		private List<Branch> m_branches;
		private List<TechTreeNode> m_appliedDefensive = new List<TechTreeNode>();
		private List<TechTreeNode> m_appliedOffensive = new List<TechTreeNode>();

		void Awake()
		{
			m_branches = new List<Branch>();
			foreach (TechTreeRoot root in new TechTreeRoot[] { DefensiveRoot, OffensiveRoot })
			{
				foreach (Transform branch in root.transform)
				{
					Branch newBranch = new Branch();
					newBranch.Id = branch.name;
					newBranch.Defensive = root == DefensiveRoot;
					newBranch.Nodes = new List<TechTreeNode>(branch.GetComponentsInChildren<TechTreeNode>(true));
					m_branches.Add(newBranch);
				}
			}

			// Before the battle's objects read them: traps defend the attacked player's map, the attacker brings his offensive tree
			NetworkPlayer defender = LevelAttack.PlayerToAttack != null ? LevelAttack.PlayerToAttack : GameTools.Player;
			if (defender != null)
				Apply(defender, true);
			if (GameTools.Player != null)
				Apply(GameTools.Player, false);
		}

		void OnDestroy()
		{
			UnApply(true);
			UnApply(false);
		}

		private static int BranchCount(NetworkPlayer player, string branchId)
		{
			if (player == null || player.TechTree == null || player.TechTree[branchId] == null)
				return 0;
			return player.TechTree[branchId]["count"].AsInt;
		}

		public void Apply(NetworkPlayer player, bool defensive)
		{
			UnApply(defensive);
			List<TechTreeNode> applied = defensive ? m_appliedDefensive : m_appliedOffensive;
			foreach (Branch branch in m_branches)
			{
				if (branch.Defensive != defensive)
					continue;
				int count = Mathf.Min(BranchCount(player, branch.Id), branch.Nodes.Count);
				for (int i = 0; i < count; ++i)
				{
					branch.Nodes[i].ApplyEffect();
					applied.Add(branch.Nodes[i]);
				}
			}
		}

		public void UnApply(bool defensive)
		{
			List<TechTreeNode> applied = defensive ? m_appliedDefensive : m_appliedOffensive;
			for (int i = applied.Count - 1; i >= 0; --i)
				applied[i].UnApplyEffect();
			applied.Clear();
			TechTreeRoot root = defensive ? DefensiveRoot : OffensiveRoot;
			if (root != null)
				root.UnApplyEffect(defensive);
		}

		public bool Unlock(TechTreeNode node)
		{
			Branch branch = GetBranch(node);
			NetworkPlayer player = GameTools.Player;
			if (branch == null || GetNodeColor(node) != AvailableColor)
				return false;

			if (player.TechTree == null)
				player.TechTree = new JSONClass();
			JSONClass count = new JSONClass();
			count["count"] = (BranchCount(player, branch.Id) + 1).ToString();
			player.TechTree[branch.Id] = count;

			node.ApplyEffect();
			(branch.Defensive ? m_appliedDefensive : m_appliedOffensive).Add(node);
			node.UnlockFirstTime();
			NetworkWrapper.Instance.UpdatePlayerTechtree(player.TechTree);
			return true;
		}

		public List<TechTreeNode> GetNewNodesAtLevel(int level)
		{
			List<TechTreeNode> nodes = new List<TechTreeNode>();
			foreach (Branch branch in m_branches)
				nodes.AddRange(branch.Nodes.FindAll(n => n.LevelRequired == level));
			return nodes;
		}

		/// <summary>
		/// Owned, available to unlock, or locked (red)
		/// </summary>
		public Color GetNodeColor(TechTreeNode node)
		{
			Branch branch = GetBranch(node);
			NetworkPlayer player = GameTools.Player;
			if (branch == null || player == null)
				return Color.red;
			int index = branch.Nodes.IndexOf(node);
			int count = BranchCount(player, branch.Id);
			if (index < count)
				return OwnedColor;
			if (index == count && node.LevelRequired <= player.Level)
				return AvailableColor;
			return Color.red;
		}

		private Branch GetBranch(TechTreeNode node)
		{
			return m_branches.Find(b => b.Nodes.Contains(node));
		}
	}
}
