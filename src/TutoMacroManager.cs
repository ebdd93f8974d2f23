// Macro (map) tutorial: set while a tutorial step waits for the player's tap on a highlighted element.
public static class TutoMacroManager
{
	public static bool WaitPlayerInput = false;
}
