/// <summary>
/// Kinds of boss module; ModuleSaveData.PrefabPath picks a resource folder for each kind.
/// </summary>
public enum ModuleType
{
    MOVE,
    SHORT,
    LONG,
    FRONT_DECO,
    BACK_DECO,
}
