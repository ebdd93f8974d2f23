using UnityEngine;

/// <summary>
/// The muzzle flash of a boosted soldier: its sprite lights up with the colour for an instant.
/// </summary>
public class unitAddMuzzleAnimation : UnitAnimationFlash
{
    public unitAddMuzzleAnimation(string name, float timeToWait, float durability, float value, Color color)
        : base(name, timeToWait, durability, Mathf.Max(value, 0.5f), color)
    {
    }
}
