/*
 * Sets Viewer's sprite once at Start from Difficulty: 1 to 4 give Switch_Map_000 plus
 * difficulty+4; any other value logs an error and shows Level_info_1.
 */
using UnityEngine;

public class DifficultyViewer : MonoBehaviour 
{
	public int Difficulty;

	public UISprite Viewer;

	void Start () 
	{
		Viewer.spriteName = GetSpriteNameFromDifficulty(Difficulty);
	}

	private string GetSpriteNameFromDifficulty(int difficulty)
	{
		if (difficulty == 1 || difficulty == 2 || difficulty == 3 || difficulty == 4)
		{
			// For example, difficulty 2 gives "Switch_Map_0006".
			return "Switch_Map_000" + (difficulty + 4);
		}
		
		Logger.LogError("difficulty error " + difficulty);
		return "Level_info_1";
	}
}
