/*
 * Each frame, moves this object to the followed unit's position plus Offset; with no unit set, it
 * stays where it is.
 */
using UnityEngine;

public class FollowUnitMonoBehaviour : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (UnitToFollow != null)
        {
            gameObject.transform.position = UnitToFollow.Position + Offset;
        }
    }

    public Unit UnitToFollow
    {
        get;
        set;
    }

    public Vector3 Offset
    {
        get;
        set;
    }
}
