/*
 * Draws and owns the ground warning of one canon: a TargetTank marker object and VectorLines
 * between the canon and the marker. Initialize draws a fading stub at each end plus a dashed line
 * over the whole span; each line is created on its first draw with the LineVectorMaterial set
 * then, and only remeshed afterwards. A separate GameObject carries a CanonCoroutine for timed
 * animation changes. InternalKill destroys the lines and fades out the marker.
 */
using System.Linq;
using UnityEngine;
using Vectrosity;

public class CanonFeedback
{
	/// <summary>
	/// Timer animation times; 31 and 111 match the start times CanonCoroutine uses, and 150 is also
	/// the RGB of every line colour.
	/// </summary>
	public const float s_startAnim = 31.0f;
	public const float s_endAnim = 128.2f;
	public const float s_bulletApproaching = 111.0f;
	public const float s_bulletExploded = 150.0f;

	public int ShootParameter;
	public Vector3 Position;
    public Material LineVectorMaterial;

	private GameObject m_canonCoroutine;
	private VectorLine m_warningLine;
	private VectorLine m_warningLineTransparent;
    private VectorLine m_warningLineP;
    private VectorLine m_warningLineE;
	private VectorLine m_warningDashLine;
	private GameObject m_warningObject;

	public CanonFeedback()
	{
		// CanonFeedback is not a MonoBehaviour, so the CanonCoroutine on this object is what runs
		// its coroutines.
		m_canonCoroutine = new GameObject();
		m_warningLine = null;
        m_warningLineP = null;
        m_warningLineE = null;
		m_warningDashLine = null;
		m_canonCoroutine.AddComponent(typeof(CanonCoroutine));

    }

	public GameObject WarningObject
	{
		get
		{
			return m_warningObject;
		}
	}

	public GameObject WarningCoroutine
	{
		get
		{
			return m_canonCoroutine;
		}
	}
 
    public void Initialize(Vector3 from, Vector3 to)
    {
        DrawLineFeedback(from, to);
    }

	public void InitializePosition(Vector3 position)
	{
        // Spawns the marker at the canon and starts its Appear sprite animation.
        m_warningObject = GameObjectExtension.Instantiate("TargetTank", position, Quaternion.identity);
        m_warningObject.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "Appear";
        m_warningObject.GetComponentInChildren<SpriteAnimable>().enabled = true;
	}

	/// <summary>
	/// Freezes the Timer animation at the given time by setting its speed to zero.
	/// </summary>
	private void PauseWarningObject(float time)
	{
		WarningObject.animation["Timer"].time = time;
		WarningObject.animation["Timer"].speed = 0.0f;
	}

    private void DrawLineFromWarning(Vector3 from, Vector3 to)
    {
        // Covers the last 7.5% of the span, at the marker end.
        Vector3 e0 = Vector3.Lerp(from, to, 0.925f);
        Vector3 e1 = Vector3.Lerp(from, to, 1.0f);

        Vector3[] c = new Vector3[] { e0, e1 };

		int itr = 0;
		int j = 0;
		int count = 50;
		Vector3[] linePoints = new Vector3[count];
		Color[] vc = new Color[count / 2];
		// t steps down from 1 by 0.04 while above 0.15, 22 steps, each adding a 0.04-long segment
		// with alpha t, so the stub is opaque at the marker end and fades toward e0; 44 of the 50
		// point slots are filled.
		for (float t = 1.0f; t > 0.15f; t -= 0.04f)
		{
			linePoints[itr++] = Vector3.Lerp(c[0], c[1], t);
			linePoints[itr++] = Vector3.Lerp(c[0], c[1], t - 0.04f);
			vc[j++] = new Color(s_bulletExploded, s_bulletExploded, s_bulletExploded, t);
		}
        // Created once, then only remeshed, so the colours from the first call stay.
        if (m_warningLineE == null)
        {
            m_warningLineE = new VectorLine("LineVector", linePoints, vc, LineVectorMaterial, 0.5f);
        }
        else
        {
            m_warningLineE.UpdateMesh(linePoints);
        }
        m_warningLineE.Draw3DFlat(to.y);
    }

    private void DrawLineFromCanon(Vector3 from, Vector3 to)
    {
        // Covers the first 7.5% of the span, at the canon end.
        Vector3[] c = new Vector3[] { from, Vector3.Lerp(from, to, 0.075f) };

		int itr = 0;
		int j = 0;
		int count = 50;
		Vector3[] linePoints = new Vector3[count];
		Color[] vc = new Color[count / 2];
        // Same stepping by 0.05, so segments start opaque at the canon and fade toward the 7.5%
        // point.
        for (float t = 1.0f; t > 0.15f; t -= 0.05f)
        {
            linePoints[itr++] = Vector3.Lerp(c[1], c[0], t);
            linePoints[itr++] = Vector3.Lerp(c[1], c[0], t - 0.05f);
			vc[j++] = new Color(s_bulletExploded, s_bulletExploded, s_bulletExploded, t);
        }
        if (m_warningLineP == null)
        {
            m_warningLineP = new VectorLine("LineVector", linePoints, vc, LineVectorMaterial, 0.5f);
        }
        else
        {
            m_warningLineP.UpdateMesh(linePoints);
        }
        m_warningLineP.Draw3DFlat(to.y);
    }

	private void DrawLine(Vector3 from, Vector3 to)
	{
		int count = 200;
		Vector3[] vectorPoints = new Vector3[count];
		Vector3[] vectorTransparentPoints = new Vector3[count];

        int itr = 0;
        int itr2 = 0;
        Color nonTransparent = new Color(s_bulletExploded, s_bulletExploded, s_bulletExploded, 1);
        Color transparent = new Color(s_bulletExploded, s_bulletExploded, s_bulletExploded, 0.1f);
        Color[] temp = new Color[count / 2];
        int i = 0;

        float distFromTo = CalculateDistanceBetweenTwoPoints(to, from),
            distFromToDivideBy2 = distFromTo / 2,
            distFromToDivideBy4 = distFromTo / 4,
            distOutside = 0.0f;

		// Walks the span in 0.02 steps, skipping t = 0; each step adds a dash from t+0.01 to
		// t+0.02 to the main line and one from t to t+0.01 to the transparent line, so the two
		// interleave.
		for (float t = 0.0f; t < 1.0f; t += 0.02f)
		{
			if (t < 1.0f && t > 0.0f)
			{
				// Alpha is 0.3 in the middle half and rises toward both ends: at fraction 0.9 the
				// far branch measures 0.1 of the span and gives 1 − (0.4 − 0.3) = 0.9; at fraction
				// 0.01 the near branch gives 1 − 0.04 + 0.3 = 1.26.
				float trans = 0.3f;
				
				if (CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, t + 0.01f)) > distFromToDivideBy4 + distFromToDivideBy2)
				{
					distOutside = CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(to, from, t + 0.01f));
					trans = 1.0f - ((distOutside / distFromToDivideBy4) - 0.30f);
				}
				else if (CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, t + 0.01f)) < distFromToDivideBy4)
				{
					distOutside = CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, t + 0.01f));
					trans = 1.0f - (distOutside / distFromToDivideBy4) + 0.30f;
				}

				vectorPoints[itr++] = Vector3.Lerp(from, to, t + 0.01f);
				vectorPoints[itr++] = Vector3.Lerp(from, to, t + 0.02f);
				
				temp[i++] = new Color(s_bulletExploded, s_bulletExploded, s_bulletExploded, trans);

				vectorTransparentPoints[itr2++] = Vector3.Lerp(from, to, t);
				vectorTransparentPoints[itr2++] = Vector3.Lerp(from, to, t + 0.01f);
			}
		}
		// The per-dash alphas in temp are fixed when the line is created.
		if (m_warningLine == null)
		{
			m_warningLine = new VectorLine("DashedWhiteLine", vectorPoints, temp, LineVectorMaterial, 0.5f, LineType.Discrete);
		}
		else
		{
            m_warningLine.UpdateMesh(vectorPoints);
		}
        m_warningLine.Draw3DFlat(to.y);

		if (m_warningLineTransparent == null)
		{
			m_warningLineTransparent = new VectorLine("WhiteTransparentDashedLine", vectorTransparentPoints, transparent, LineVectorMaterial, 0.5f, LineType.Discrete);
		}
		else
		{
			m_warningLineTransparent.UpdateMesh(vectorTransparentPoints);
		}
		m_warningLineTransparent.Draw3DFlat(to.y);
	}

    private float CalculateDistanceBetweenTwoPoints(Vector3 p1, Vector3 p2)
    {
        // Plain 3D Euclidean distance.
        return Mathf.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z));
    }

    private void DrawLineFeedback(Vector3 from, Vector3 to)
    {
        DrawLineFromCanon(from, to);
        DrawLineFromWarning(from, to);
        DrawLine(from, to);
    }

	public void InternalKill()
	{
		// Destroys the four lines, then plays the marker's Disappear animation and removes it
		// after 2 seconds.
		VectorLine.Destroy(ref m_warningLine);
		VectorLine.Destroy(ref m_warningLineTransparent);
		VectorLine.Destroy(ref m_warningLineE);
		VectorLine.Destroy(ref m_warningLineP);
		
		WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");
		WarningObject.AddComponent<DestroyDelay>();
		WarningObject.GetComponent<DestroyDelay>().TimeToLive_s = 2.0f;
	}
}
