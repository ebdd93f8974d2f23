// The map tile of the defence item a squad stands for (-1 when it comes from no tile).
public class MacroItemInformationUnit
{
	public int MacroTileIndex = -1;
}
