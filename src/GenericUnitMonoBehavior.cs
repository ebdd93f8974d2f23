using UnityEngine;

/// <summary>
/// The component of a vehicle prefab driven by a behaviour tree: it makes its GenericUnit and carries its settings.
/// </summary>
public class GenericUnitMonoBehavior : UnitMonoBehaviour
{
    public int Level = 1;
    public float Speed = 10f;
    public float Radius = 3f;
    public float CylinderSize = 2f;
    public string AnimationRootName = "Visual";

    protected override Unit CreateUnit()
    {
        return new GenericUnit();
    }
}
