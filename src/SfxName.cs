// Names of the AudioController items played from code.
public static class SfxName
{
	/// <summary>
	/// Each value is the same text as its constant's name, so code passes the AudioController item
	/// name itself.
	/// </summary>
	public const string Gui_CaptureCamp_Lp = "Gui_CaptureCamp_Lp";
	public const string Gui_CaptureCamp_Reverse_Lp = "Gui_CaptureCamp_Reverse_Lp";
	public const string Gui_Pickup_GoldCoins_Apparition_Lp = "Gui_Pickup_GoldCoins_Apparition_Lp";
	public const string Mus_Jingle_CampDefense = "Mus_Jingle_CampDefense";
	public const string Mus_Jingle_NextPhase = "Mus_Jingle_NextPhase";
}
