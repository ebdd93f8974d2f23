/// <summary>
/// Contract for loading a scene given only by its name.
/// </summary>
public interface ISceneManager
{
	void LoadScene(string sceneName);
}
