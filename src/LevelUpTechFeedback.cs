/*
 * Reveals the slots in NewNodes one at a time, the first after StartDelay and each later one after
 * NextDelay divided by its position, so the reveals speed up. A slot animates only if it has a
 * UISprite and its first child has children; any other slot still takes its turn.
 */
using UnityEngine;

public class LevelUpTechFeedback : MonoBehaviour {

    public Transform[] NewNodes;

    public float StartDelay = 0.5f;

    public float NextDelay = 0.2f;

    public float AnimationTiming = 0.3f;

    private int m_index = 0;

    private float m_timer = 0;

    private float m_nextTime;

    void Start()
    {
        m_nextTime = StartDelay;
    }

    void Update()
    {
        if (m_index >= NewNodes.Length)
            return;

        m_timer += Time.deltaTime;

        if (m_timer > m_nextTime)
        {
            m_timer = 0;
            // Uses the index just revealed: with NextDelay at 0.2, the gaps after slots 0, 1 and 2
            // are 0.2, 0.1 and about 0.067 s.
            m_nextTime = NextDelay / (m_index + 1);
            
            UISprite spriteNode = NewNodes[m_index].GetComponent<UISprite>();
            Transform parentNode = NewNodes[m_index].GetChild(0);
            
            if (spriteNode != null && parentNode.childCount != 0)
            {
                parentNode.gameObject.SetActive(true);
                AudioController.Play("Gui_LevelUp_Bonus_Apparition");
                GenericTool.TweenScaleBump(spriteNode.gameObject, Vector3.one, AnimationTiming, 1.2f, 0);
                // Alpha is snapped to 0 first so the second tween fades the slot in from
                // transparent while its scale bumps to 1.2.
                TweenAlpha.Begin(spriteNode.gameObject, 0, 0);
                TweenAlpha.Begin(spriteNode.gameObject, AnimationTiming, 1);
            }

            ++m_index;
        }
    }
}
