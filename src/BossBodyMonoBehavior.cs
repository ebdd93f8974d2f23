/*
 * Inspector-assigned anchor points, visual, shadow and particle references that describe a boss
 * body's layout.
 */
using UnityEngine;

public class BossBodyMonoBehavior : MonoBehaviour
{
    public Transform PositionMainCanon;
    public Transform[] PositionCanons;
    public Transform PositionBackDeco;
    public Transform PositionFrontDeco;
    public GameObject Visual;
    public GameObject Shadow;
    public ParticleSystem[] Particles;

}
