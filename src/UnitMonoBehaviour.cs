/*
 * Creates a unit through the subclass factory when Initialize is called, links it to this object
 * and gives it the designed starting life. After that, LateUpdate copies the unit's position onto
 * the transform each frame, unless UpdatePosition is off.
 */
using UnityEngine;

public abstract class UnitMonoBehaviour : MonoBehaviour
{
    protected abstract Unit CreateUnit();

    public Unit Unit;
    public bool UpdatePosition = true;

    [Header("Gameplay Design")]
    public int InitialLife = 1;

    public void Initialize()
    {
        Unit = CreateUnit();
        Unit.GameObject = gameObject;
        // Both the current and the initial life start from the designed value.
        Unit.Life = InitialLife;
        Unit.InitialLife = InitialLife;
        transform.position = Unit.Position;
    }

    protected void Awake()
    {
    }

    private void LateUpdate()
    {
        if (!UpdatePosition)
            return;

        // Before Initialize runs, Unit is null and the transform is left alone.
        if (Unit != null)
        {
            transform.position = Unit.Position;
        }
    }
}
