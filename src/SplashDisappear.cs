/*
 * Counts elapsed time after Initialize resets it; once LifeTime seconds pass, it queues
 * AnimationDestroy(1f) on its object and disables itself, so this fires once.
 */
using UnityEngine;

public class SplashDisappear : MonoBehaviour
{
    private float m_timer = 0.0f;

    public float LifeTime = 15.0f;

    public void Initialize()
    {
        m_timer = 0.0f;
        this.enabled = true;
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer > LifeTime)
        {
            m_timer = float.MaxValue;
            Animable.AddAnimation(this.gameObject, new AnimationDestroy(1f));
            this.enabled = false;
        }
    }
}
