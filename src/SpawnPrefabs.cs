/*
 * Action node that loads a prefab from Resources by PathName and instantiates it at an anchor: the
 * current capture point, or the spawn point tagged SpawnTagName. A missing anchor logs an error
 * and returns Running, so the lookup is tried again on the next update. After spawning it
 * registers any SpawnPoints child with GameplayHelper and can parent the instance to the anchor.
 * Each successful update spawns one more instance.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass ("Micro/Gameplay")]
public class SpawnPrefabs : BehaviorNode
{
    [Order(1)]
    public string PathName;

    [Order(2)]
    public string SpawnTagName;

    [Order(3)]
    public bool CurrentCapturePoint;

    [Order(4)]
    public bool SetParent;

    public SpawnPrefabs ()
    {
    }

    public SpawnPrefabs (string pathName, string spawnTagName, bool currentCapturePoint, bool setParent)
    {
        PathName = pathName;
        SpawnTagName = spawnTagName;
        CurrentCapturePoint = currentCapturePoint;
        SetParent = setParent;
    }

    [XmlIgnore]
    public override Vector2 EditorSize {
        get {
            return new Vector2 (200, 120);
        }
    }

    #region implemented abstract members of BehaviorNode

    protected override NodeState UpdateInternal ()
    {
        Vector3 position = new Vector3 ();
        Transform parent = null;

        if (CurrentCapturePoint) {
            // When no capture point is current, the first one found in the scene is stored as
            // current, so other readers of CapturePoint.CurrentPoint see it too.
            if (CapturePoint.CurrentPoint == null) {
                CapturePoint.CurrentPoint = UnityEngine.Object.FindObjectOfType<CapturePoint> ();
            }

            if (CapturePoint.CurrentPoint == null) {
                Debug.LogError ("CapturePoint.CurrentPoint");
                return NodeState.Running;
            }

            parent = CapturePoint.CurrentPoint.gameObject.transform;
        } else {
            parent = GameplayHelper.GetSpawnPoint (SpawnTagName);
        }

        if (parent == null) {
            Debug.LogError ("parent == null");
            return NodeState.Running;
        }

        Debug.Log (parent);

        position = parent.position;
        
        // PathName is resolved against the Resources folders; the instance is cast with as, so go
        // is non-null only when the asset is a GameObject prefab.
        var pref = Resources.Load (PathName);
        // only object of type UnityEngine.Object can be instantiate using Object.Instantiate
		var go = UnityEngine.Object.Instantiate(pref, position, Quaternion.identity) as GameObject;

        // Reusing the prefab's name drops the "(Clone)" suffix Unity gives instantiated objects.
        go.name = pref.name;

        if (go) {
            // Add spawn points.
            Transform spawnPointsParent = go.transform.FindChild("SpawnPoints");

            // Only a child named SpawnPoints is registered, as a parent of spawn points, with
            // GameplayHelper.
            if (spawnPointsParent != null) {
                GameplayHelper.AddSpawnPointParent(spawnPointsParent);
            }
        }

        if (SetParent) {
            // Setting parent keeps the world transform, so the local scale is reset to one
            // afterwards in the anchor's space.
            go.transform.parent = parent;
            go.transform.localScale = Vector3.one;
        }

        return NodeState.Success;
    }

    #endregion

    protected override BehaviorNode CopyInternal ()
    {
        return new SpawnPrefabs (PathName, SpawnTagName, CurrentCapturePoint, SetParent);
    }
}
