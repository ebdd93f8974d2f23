// How the last attack ended, kept from the battle to the scenes after it.
public class AttackState
{
	public static readonly AttackState Instance = new AttackState();

	public bool Victory;
}
