/// <summary>
/// Three sales groups, whose int values 0, 1 and 2 follow declaration order.
/// </summary>
public enum SalesGroups
{
	UB,
	TRAPS,
	TROOPS,
}
