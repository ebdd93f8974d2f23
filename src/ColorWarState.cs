using System.Collections.Generic;

// The colour war: the bonus the player's colour won for its fights (none until the server tells otherwise).
public class ColorWarState
{
	public enum ColorWarBonus
	{
		None,
		AddGatling,
		StartWithPowerUp,
		MoreSoldiers,
		MorePillaging,
		VictorySGivePrisms,
		VictoryXP,
		VictoryGold,
	}

	public enum ColorWarBonusSupport
	{
		PowerUpMore,
		PointCapturedInvincibility,
		PointCapturedPowerUp,
	}

	public static ColorWarState CurrentBonus = new ColorWarState();
	public static List<ColorWarBonusSupport> SupportBonuses = new List<ColorWarBonusSupport>();

	public ColorWarBonus BonusType = ColorWarBonus.None;

	public static bool HasSupportBonus(ColorWarBonusSupport support)
	{
		return SupportBonuses.Contains(support);
	}
}
