/*
 * Behavior-tree action that spawns a prefab by name and reports success. It places the prefab at a
 * tagged spawn point, or at the world origin when no tag is given, and renames it if a name is
 * set.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class InstantiateAction : BehaviorNode
{
    public string PrefabName;
    public string WorldTagName;
    public string Name;

    protected override NodeState UpdateInternal()
    {
        Vector3 position = Vector3.zero;
        if (!string.IsNullOrEmpty(WorldTagName))
        {
            position = GameplayHelper.GetSpawnPoint(WorldTagName).position;
        }

        GameObject go = GameObjectExtension.Instantiate(PrefabName, position, Quaternion.identity);
        if (!string.IsNullOrEmpty(Name))
        {
            go.name = Name;
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        // The copy is a fresh node with the same prefab, spawn tag and name settings.
        return new InstantiateAction() { PrefabName = PrefabName, WorldTagName = WorldTagName, Name = Name };
    }
}
