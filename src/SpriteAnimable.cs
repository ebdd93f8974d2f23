/*
 * Update advances a timer and applies the current animation's parts at timer/AnimDuration. At the
 * end it applies time 1, then plays the forced next animation, else NextAnimationName; failing
 * both, it restarts a looping animation or stops. PlayAnimation resets the timer and applies time
 * 0 at once. An unknown name only logs a warning and leaves the current animation playing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named animations of a sprite made of parts: one at a time, from DefaultAnimation when it starts.
/// </summary>
public class SpriteAnimable : MonoBehaviour
{
    public List<SpriteAnimableAnimation> Animations = new List<SpriteAnimableAnimation>();
    public string DefaultAnimation;

    private SpriteAnimableAnimation m_current;
    private float m_timer;
    private string m_forcedNext;

    void Start()
    {
        // Skipped when PlayAnimation or ForceNextAnim already started an animation before Start.
        if (m_current == null && !string.IsNullOrEmpty(DefaultAnimation))
            PlayAnimation(DefaultAnimation);
    }

    void Update()
    {
        if (m_current == null)
            return;

        m_timer += Time.deltaTime;
        // With AnimDuration 2 and a timer of 0.5, parts are applied at 0.25; a zero AnimDuration
        // goes straight to the end step.
        if (m_timer < m_current.AnimDuration)
        {
            Apply(m_timer / m_current.AnimDuration);
            return;
        }

        Apply(1f);
        // A forced name wins over the animation's own next, and it is used once and then cleared.
        string next = !string.IsNullOrEmpty(m_forcedNext) ? m_forcedNext : m_current.NextAnimationName;
        m_forcedNext = null;
        if (!string.IsNullOrEmpty(next))
            PlayAnimation(next);
        else if (m_current.Loop)
            m_timer = 0f;
        else
            m_current = null;
    }

    private void Apply(float time)
    {
        foreach (SpritePartAnimable part in m_current.AnimableParts)
            part.Apply(time);
    }

    public void PlayAnimation(string animationName)
    {
        SpriteAnimableAnimation animation = GetAnimation(animationName);
        if (animation == null)
        {
            Debug.LogWarning("SpriteAnimable " + name + " has no animation " + animationName);
            return;
        }

        m_current = animation;
        m_timer = 0f;
        Apply(0f);
    }

    /// <summary>
    /// Plays the animation once the current one is over.
    /// </summary>
    public void ForceNextAnim(string animationName)
    {
        if (m_current == null)
            PlayAnimation(animationName);
        else
            m_forcedNext = animationName;
    }

    public SpriteAnimableAnimation GetAnimation(string animationName)
    {
        return Animations.Find(animation => animation.Name == animationName);
    }

    public SpritePartAnimable GetAnimationPart(string animationName, int index)
    {
        SpriteAnimableAnimation animation = GetAnimation(animationName);
        return animation == null || index >= animation.AnimableParts.Count ? null : animation.AnimableParts[index];
    }

    public SpriteAnimableAnimation GetCurrentAnimation()
    {
        return m_current;
    }

    public float GetCurrentTimer()
    {
        return m_timer;
    }

    public void StopAnimation()
    {
        // Parts stay as last applied; DisposeCurrentAnimation restores them first.
        m_current = null;
        m_forcedNext = null;
    }

    /// <summary>
    /// Stops the current animation and puts its parts back where they were.
    /// </summary>
    public void DisposeCurrentAnimation()
    {
        if (m_current != null)
        {
            foreach (SpritePartAnimable part in m_current.AnimableParts)
                part.Restore();
        }
        StopAnimation();
    }

    /// <summary>
    /// Every matching key in every part of every animation is renamed, whether that animation plays
    /// or not.
    /// </summary>
    public void RenameSpriteKey(string oldKey, string newKey)
    {
        foreach (SpriteAnimableAnimation animation in Animations)
            foreach (SpritePartAnimable part in animation.AnimableParts)
                for (int i = 0; i < part.SpriteKeys.Count; i++)
                    if (part.SpriteKeys[i] == oldKey)
                        part.SpriteKeys[i] = newKey;
    }
}
