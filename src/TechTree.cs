/*
 * Keeps the effects of unlocked tech nodes applied for two sides at once: defensive branches for
 * the defending player, offensive ones for the attacking player. Awake builds the branches from
 * the children of the two roots. Each frame, Refresh compares the current players and their tree
 * objects with the cached ones. On any change, Apply undoes that side's effects and re-applies the
 * first N nodes of each branch, where N is the branch's stored count. Unlock advances a branch by
 * one node, applies it at once and sends the new tree to the network. GetNodeColor separates
 * owned, next-available and locked nodes.
 */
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
		private NetworkPlayer m_defender;
		private NetworkPlayer m_attacker;
		private JSONNode m_defenderTree;
		private JSONNode m_attackerTree;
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
					// True includes inactive nodes. The hierarchy order of this list is the unlock
					// order that the stored counts index into.
					newBranch.Nodes = new List<TechTreeNode>(branch.GetComponentsInChildren<TechTreeNode>(true));
					m_branches.Add(newBranch);
				}
			}

			DontDestroyOnLoad(gameObject);
			Refresh();
		}

		void Update()
		{
			Refresh();
		}

		// Re-applies a side when its player or his tree changes: in a fight the traps are the attacked player's and the
		// troops the player's; at the headquarters both are the player's.
		private void Refresh()
		{
			NetworkPlayer attacker = GameTools.Player;
			NetworkPlayer defender = LevelCreation.Instance == null && LevelAttack.PlayerToAttack != null ? LevelAttack.PlayerToAttack : attacker;
			// ReferenceEquals notices a tree replaced by a new object on the same player, such as
			// the JSONClass that Unlock creates when none existed. Edits inside the same object go
			// unseen here, so Unlock applies its own node directly.
			if (defender != m_defender || !ReferenceEquals(TreeOf(defender), m_defenderTree))
			{
				m_defender = defender;
				m_defenderTree = TreeOf(defender);
				Apply(defender, true);
			}
			if (attacker != m_attacker || !ReferenceEquals(TreeOf(attacker), m_attackerTree))
			{
				m_attacker = attacker;
				m_attackerTree = TreeOf(attacker);
				Apply(attacker, false);
			}
		}

		private static JSONNode TreeOf(NetworkPlayer player)
		{
			return player != null ? player.TechTree : null;
		}

		void OnDestroy()
		{
			UnApply(true);
			UnApply(false);
		}

		/// <summary>
		/// Gives the unlocked count of a branch, or 0 when the player, the tree or the branch entry
		/// is absent.
		/// </summary>
		private static int BranchCount(NetworkPlayer player, string branchId)
		{
			if (player == null || player.TechTree == null || player.TechTree[branchId] == null)
				return 0;
			return player.TechTree[branchId]["count"].AsInt;
		}

		private void Apply(NetworkPlayer player, bool defensive)
		{
			// Undoing first keeps each node applied at most once per side, however often the
			// players change.
			UnApply(defensive);
			List<TechTreeNode> applied = defensive ? m_appliedDefensive : m_appliedOffensive;
			foreach (Branch branch in m_branches)
			{
				if (branch.Defensive != defensive)
					continue;
				// The stored count is capped by the branch's node count: a count of 5 on a 3-node
				// branch applies only nodes 0, 1 and 2.
				int count = Mathf.Min(BranchCount(player, branch.Id), branch.Nodes.Count);
				for (int i = 0; i < count; ++i)
				{
					branch.Nodes[i].ApplyEffect();
					applied.Add(branch.Nodes[i]);
				}
			}
		}

		private void UnApply(bool defensive)
		{
			List<TechTreeNode> applied = defensive ? m_appliedDefensive : m_appliedOffensive;
			// Effects are undone newest first, the reverse of the order Apply added them.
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
			// A fresh object replaces the branch entry and holds the count as a string: a stored 2
			// becomes "3".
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
			// With 2 nodes unlocked, indices 0 and 1 are owned, and index 2 is available once the
			// player's level reaches its LevelRequired. Index 3 and beyond are red.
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
