using System.Collections.Generic;
using UnityEngine;

// Values put into the {0}, {1}... of the translated text of the label beside it.
public class UILabelParameters : MonoBehaviour
{
	public List<string> Parameters = new List<string>();
}
