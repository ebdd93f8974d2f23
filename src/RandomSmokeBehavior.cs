/*
 * After the frame ends, clones its first child Count times, tweens each clone outward by Range in
 * roughly evenly spaced directions, then destroys the original child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomSmokeBehavior : MonoBehaviour
{
    public int Count = 5;
    public float Speed = 17.5f;
    public float Range = 1.33f;
    public float AlphaTime = 0.75f;
    private List<Vector3> m_listDirections;
    private float m_delta;
    private void Start()
    {
        StartCoroutine(CreateSmokes());
    }
    private IEnumerator CreateSmokes()
    {
        yield return new WaitForEndOfFrame();
        m_listDirections = new List<Vector3>();
        // Angle step between smokes: Count 5 gives 2π/5, or 72 degrees. The start angle is random
        // up to 45 degrees, and each step adds up to ±18 degrees of jitter.
        m_delta = Mathf.PI * 2 / Count;

        float xx = Random.Range(0.0f, Mathf.PI / 4);
        float x = Range * Mathf.Cos(xx);
        float y = Range * Mathf.Sin(xx);
        xx += m_delta;

        Vector3 add = new Vector3(x, y);

        for (int i = 0; i < Count; ++ i)
        {
            GameObject smoke = Instantiate(transform.GetChild(0).gameObject) as GameObject;
            smoke.SetParentNGUI(gameObject);
			// Each clone sits at depth i, so later clones stack further along Z.
			smoke.transform.localPosition = new Vector3(0f,0f,i);
			smoke.transform.localRotation = Quaternion.identity;
			
			
            x = Range * Mathf.Cos(xx);
            y = Range * Mathf.Sin(xx);
            xx += m_delta + Random.Range(- Mathf.PI / 10, Mathf.PI / 10);
            add = new Vector3(x, y);
            TweenPosition tp = TweenPosition.Begin(smoke, AlphaTime, Vector3.one);
            tp.from = smoke.transform.localPosition;
            tp.to = smoke.transform.localPosition + add;
            // The curve's two starting keys are replaced with an ease-out that covers 90% of the
            // distance in the first quarter of AlphaTime.
            tp.animationCurve.RemoveKey(0);
            tp.animationCurve.RemoveKey(0);
            tp.animationCurve.AddKey(0.0f, 0.0f);
            tp.animationCurve.AddKey(0.25f, 0.9f);
            tp.animationCurve.AddKey(0.75f, 0.95f);
            tp.animationCurve.AddKey(1f, 1f);
            tp.enabled = true;
			tp.ignoreTimeScale = false;
		}

        // Removes the template child so only the clones remain.
        Destroy(transform.GetChild(0).gameObject);
    }
	
	
}
