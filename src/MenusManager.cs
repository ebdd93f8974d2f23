// Only one menu (scoring, pillage reward...) may be open at once.
public class MenusManager
{
	static MenusManager s_instance;

	public bool IsUsed;

	public static MenusManager Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new MenusManager();
			return s_instance;
		}
	}
}
