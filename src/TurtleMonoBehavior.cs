using UnityEngine;

/// <summary>
/// The component of a turtle prefab (an armoured block of a turtle squad): it makes its Turtle and carries its settings.
/// </summary>
public class TurtleMonoBehavior : UnitMonoBehaviour
{
    public float SpeedSlow = 4f;
    public float TimeToCloseDoor = 2f;
    public bool CanBackToDefense = true;
    public bool StopToShoot = true;
    public float TurtleDoorAnimationOpenDurationMin = 0.2f;
    public float TurtleDoorAnimationOpenDurationMax = 0.4f;
    public AnimationCurve TurtleDoorAnimationCurve;
    public float TurtleDoorAnimationCloseDuration = 0.3f;
    public Transform Door;
    public Transform Visual;

    protected override Unit CreateUnit()
    {
        return new Turtle();
    }
}
