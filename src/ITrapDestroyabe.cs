using UnityEngine;

/// <summary>
/// A trap that can be destroyed (mine field, tesla): the point to aim at and its destruction.
/// </summary>
public interface ITrapDestroyabe
{
    Vector3 GetTargetPoint();
    void DestroyTrap();
}
