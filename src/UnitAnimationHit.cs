using UnityEngine;

/// <summary>
/// A vehicle that takes a hit flashes white, fading back to its colour.
/// </summary>
public class UnitAnimationHit : UnitAnimationFlash
{
    private const float Duration = 0.2f;

    public UnitAnimationHit(string name) : base(name, 0f, Duration, 1f, Color.white)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Timer += deltaTime;
        if (Timer >= Duration)
            return false;

        float white = 1f - Timer / Duration;
        Apply(unit, new Color(white, white, white, 1f));
        return true;
    }
}
