/*
 * Looks up per-tile destruction records: GetDestructionInfo returns the first record whose area
 * and tile both match, or null when none does.
 */
using System.Collections.Generic;

public class DestructionHelper
{
    public static DestructionInfo GetDestructionInfo(List<DestructionInfo> infos, int area, int tileIndex)
    {
        foreach (DestructionInfo i in infos)
        {
            if (i.AreaIndex == area && i.TileIndex == tileIndex)
            {
                return i;
            }
        }

        return null;
    }
}

public class DestructionInfo
{
    public int ItemIndex;
    public int TileIndex;
    public int Count;
    public int AreaIndex;
    /// <summary>
    /// Destroyed and Replace both start true.
    /// </summary>
    public bool Destroyed = true;
    public bool Replace = true;
}
