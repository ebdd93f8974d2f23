// Difficulty of a territory (TerritoryInfos.Difficulty, AreaDescription.Difficulty).
public enum Difficulty
{
	Easy = 1,
	Normal = 2,
	Hard = 3,
	Master = 4,
}
