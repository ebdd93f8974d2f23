using UnityEngine;

/// <summary>
/// The legs module of a boss (caterpillar tracks, wheels, ball, jumpers): it carries the body and moves the boss its own way.
/// </summary>
public abstract class BossLegsMonoBehavior : MonoBehaviour
{
    public GameObject Visual;
    public Transform PositionBody;
    public float RotationSpeed = 300f;
    /// <summary>
    /// How much higher the body stands on these legs, for the paint brush cannon to reach the ground.
    /// </summary>
    public float PaintBrushHeightDelta;

    /// <summary>
    /// The name of the boss these legs make (translation key).
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// How far from its spawn point the boss may go.
    /// </summary>
    public virtual float DistanceMaxFromCenter
    {
        get { return 30f; }
    }

    public abstract void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction);

    /// <summary>
    /// Moves the boss along the waypoints; false once it stops.
    /// </summary>
    public abstract bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoint);

    /// <summary>
    /// Starts the idle sound loop of the legs.
    /// </summary>
    public virtual void PlayLoop()
    {
    }

    /// <summary>
    /// The legs change when the boss goes to its second phase.
    /// </summary>
    public virtual void SetPhase2()
    {
    }
}
