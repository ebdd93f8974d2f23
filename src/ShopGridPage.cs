using System.Collections.Generic;
using UnityEngine;

// A page of the shop: the articles of its category in the shop's catalogue (ShopInfo), one entry each in its grid;
// the hard currency page keeps only the prism packs.
public class ShopGridPage : MonoBehaviour
{
	public ShopCategory Category;
	public bool HardCurrencyOnly;
	public UIGrid Grid;
	public GameObject ArticlePrefab;
	public ShopRootUI Shop;

	void OnEnable()
	{
		List<Transform> shown = new List<Transform>();
		foreach (Transform article in Grid.transform)
			shown.Add(article);
		foreach (Transform article in shown)
			DestroyImmediate(article.gameObject);

		foreach (Booster booster in ShopInfo.Instance.GetBoosterInCategory(Category))
		{
			if (!booster.Visible || (HardCurrencyOnly && booster.HardPurse <= 0))
				continue;
			GameObject article = Instantiate(ArticlePrefab) as GameObject;
			article.name = booster.Key;
			GenericTool.SetParentNGUI(article, Grid.gameObject);
			article.GetComponent<ShopArticle>().Show(booster, Shop);
		}
		Grid.repositionNow = true;
	}
}
