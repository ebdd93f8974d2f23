/*
 * Serializable tuning values with defaults for another mercenary: health, shot timing and damage,
 * and smoke cloud counts, durations and ranges.
 */
using System;
using UnityEngine;

[Serializable]
public class MercenaryHeliminatorInfos : MercenaryBehaviorInfos
{
    public bool OncePerWave = false;
    public float EffectDelay = 0f;
    public int Life = 300;
    public float DelayBeginShoot = 2;
    public int DamagePerSmokeShoot = 150;
    public float ShootBetweenDelay = 2;
    public int MaxCloudsCount = 6;
    public float CloudDuration = 3.0f;
    public float CloudEffectDuration = 2.25f;
    public float CloudDistanceRange = 1.0f;
    public float CloudEffectRange = 1.5f;
    public float AngleBetweenClouds = 1.5f;
    public bool InstantCloudRise = true;
    public float SmokeRangeShoot = 20;
}
