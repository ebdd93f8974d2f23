/*
 * Keeps a loading indicator alive across scene loads and animates it on real time, so time scale
 * has no effect. The loadArrow object steps through -10, -20 and 0 degrees every 0.2 seconds, and
 * TurretDady steps through 0, 15 and -15 degrees every 0.6 seconds.
 */
using UnityEngine;

public class RootLoading : MonoBehaviour 
{

	void Awake()
	{
		// SceneIntro finds the indicator by this name and destroys it once its preload finishes.
		name = "RootVersus";
		DontDestroyOnLoad(gameObject);

		m_wheel = GameObject.Find("loadArrow");
		m_turret = GameObject.Find("TurretDady");
	}
	
	float m_lastLoadingChange;
	float m_lastLoadingChangeW;

	int m_currentIndex = 0;
	int m_currentIndexW = 0;

	GameObject m_wheel;
	GameObject m_turret;
	
	void Update ()
	{
		if (Time.realtimeSinceStartup - m_lastLoadingChange > 0.2f)
		{
			m_lastLoadingChange = Time.realtimeSinceStartup;
			
			m_currentIndex++;
			
			float angle = 0;
			if(m_currentIndex%3 == 1)
				angle = -10;
			else  if(m_currentIndex%3 == 2)
				angle = -20;
			
			m_wheel.transform.localRotation = Quaternion.Euler (0, 0, angle);
		}

		if (Time.realtimeSinceStartup - m_lastLoadingChangeW > 0.6f)
		{
			m_lastLoadingChangeW = Time.realtimeSinceStartup;
			
			m_currentIndexW++;
			
			float angle = -15;
			if(m_currentIndexW%3 == 1)
				angle = 0;
			else  if(m_currentIndexW%3 == 2)
				angle = 15;
			
			m_turret.transform.localRotation = Quaternion.Euler (0, 0, angle);
		}
	}
}
