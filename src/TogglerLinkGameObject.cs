/*
 * PrefabLoader loads the prefab at AssetPath asynchronously in Start and parents the new instance
 * under itself with an identity local transform. It then hands its Links list to the instance's
 * GameObjectLinkContainer, whose subclass handles the list in ReadLinks. GameObjectLink pairs a
 * name with a GameObject so the list can be serialised and edited in the inspector.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GameObjectLinkContainer : MonoBehaviour
{
	public List<GameObjectLink> Links;

	public abstract void ReadLinks();
}

public class PrefabLoader : MonoBehaviour
{
	public string AssetPath;
	public List<GameObjectLink> Links;

	private IEnumerator Start()
	{
		ResourceRequest request = Resources.LoadAsync(AssetPath);
		yield return request;

		GameObject asset = Instantiate(request.asset) as GameObject;
		asset.transform.parent = transform;

		asset.transform.localPosition = Vector3.zero;
		asset.transform.localRotation = Quaternion.identity;
		asset.transform.localScale = Vector3.one;

		GameObjectLinkContainer component = asset.GetComponent<GameObjectLinkContainer>();
		// The list is passed by reference, so the loader and the container share the same list
		// object.
		component.Links = Links;
		component.ReadLinks();
	}
}

[Serializable]
public class GameObjectLink
{
	public string Name;
	public GameObject GameObject;
}
