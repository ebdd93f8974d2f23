using System;
using UnityEngine;

// "No key left: buy one?" popup of the reward chest.
public class ShopValidationKey : MonoBehaviour
{
	public Action Validate;
	public Action Cancel;

	public void OnValidateClicked()
	{
		if (Validate != null)
			Validate();
	}

	public void OnCancelClicked()
	{
		if (Cancel != null)
			Cancel();
	}
}
