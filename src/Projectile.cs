/*
 * Empty MonoBehaviour base class; CanonBullet derives from it and adds all the behavior.
 */
using UnityEngine;

public class Projectile : MonoBehaviour 
{
}
