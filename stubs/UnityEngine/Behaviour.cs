// Stand-in for Unity's Behaviour (UnityEngine): a component that can be enabled/disabled (OnEnable/OnDisable).
namespace UnityEngine;

public class Behaviour : Component
{
	internal bool enabledField = true, onEnabled;

	public bool enabled
	{
		get => enabledField;
		set
		{
			if (enabledField == value) return;
			enabledField = value;
			if (value) { if (gameObject is not null && gameObject.activeInHierarchy) Engine.Wake(this); }
			else Engine.Disable(this);
		}
	}
	public bool isActiveAndEnabled => enabledField && gameObject is not null && gameObject.activeInHierarchy;
}
