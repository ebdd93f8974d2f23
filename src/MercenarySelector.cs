using UnityEngine;

// An entry of the mercenary bar: hidden while its mercenary is not in the collection.
public class MercenarySelector : MonoBehaviour
{
	public int MercenaryIndex;

	public bool IsHided()
	{
		return !gameObject.activeSelf;
	}

	void OnClick()
	{
		MercenariesManager.MercenarySelected = MercenariesManager.MercenarySelected == MercenaryIndex ? -1 : MercenaryIndex;
	}
}
