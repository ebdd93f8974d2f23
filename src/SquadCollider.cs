/*
 * Links a collider object back to the Squad that spawned it.
 */
using UnityEngine;

public class SquadCollider : MonoBehaviour
{
    public Squad Squad;

}
