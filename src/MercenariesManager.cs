/*
 * Holds the mercenary list set in the inspector and a static selected index. The static lookups
 * all go through the last initialised Instance and return null while there is none.
 */
using System.Collections.Generic;
using UnityEngine;

// The mercenaries (collection items) and the one the player takes into the fight.
public class MercenariesManager : MonoBehaviour
{
	[System.Serializable]
	public class MercenaryInfos
	{
		public int Index;
		public MercenaryType Type;
		public string TextureName;
		public string UITextureName;
		public float UnitSizeX = 2.4f;
		public float UnitSizeY = 2.4f;
		// The defence item (CommonLoader.SpecialItem) this mercenary is best against.
		public int Against = -1;
	}

	public static MercenariesManager Instance;
	/// <summary>
	/// -1 means no mercenary is chosen, and GetCurrentMercenary then returns null.
	/// </summary>
	public static int MercenarySelected = -1;

	public List<MercenaryInfos> Mercenaries = new List<MercenaryInfos>();

	void Awake()
	{
		Initialize();
	}

	void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying an older manager leaves a
		// newer one in place.
		if (Instance == this)
			Instance = null;
	}

	public void Initialize()
	{
		Instance = this;
	}

	public static MercenaryInfos GetMercenary(int index)
	{
		if (Instance == null)
			return null;
		return Instance.Mercenaries.Find(m => m.Index == index);
	}

	public static MercenaryInfos GetCurrentMercenary()
	{
		return MercenarySelected == -1 ? null : GetMercenary(MercenarySelected);
	}

	public static bool HasMercenary(MercenaryType type)
	{
		MercenaryInfos current = GetCurrentMercenary();
		return current != null && current.Type == type;
	}

	public MercenaryInfos GetMercenaryAgainst(int itemType)
	{
		// Returns the first mercenary whose Against equals itemType, or null.
		return Mercenaries.Find(m => m.Against == itemType);
	}
}
