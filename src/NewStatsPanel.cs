/*
 * Shows the player's life and damage rising on level-up. Initialize must come first: it tints the
 * panel, reads both stats for the previous and current level from PlayerProgression, and shows the
 * old values with "+ difference" bonuses. PlayNewValue then counts the values up and plays the
 * soldier and panel animations on a short timeline, and HideNewValue hides the bonus labels.
 */
using UnityEngine;
using System.Collections;

public class NewStatsPanel : MonoBehaviour
{
    private int m_previousLevelLife;
    private int m_previousLevelDamage;

    private int m_levelLife;
    private int m_levelDamage;

    public UILabel LabelLife;
    public UILabel LabelDamage;

    public UILabel LabelLifeBonus;
    public UILabel LabelDamageBonus;

    public UISprite[] SpritesToColor;

    public SpriteAnimable Soldier;

	internal void Initialize()
	{
		foreach (UISprite sprite in SpritesToColor)
		{
			sprite.color = GameTools.Player.Color;
		}

        // For example, life 100 at the previous level and 120 now shows "100" and "+ 20".
        m_previousLevelLife = PlayerProgression.GetLife(GameTools.Player.Level - 1);
        m_levelLife = PlayerProgression.GetLife(GameTools.Player.Level);

        m_previousLevelDamage = PlayerProgression.GetDamage(GameTools.Player.Level - 1);
        m_levelDamage = PlayerProgression.GetDamage(GameTools.Player.Level);

        LabelLife.text = m_previousLevelLife.ToString();
        LabelDamage.text = m_previousLevelDamage.ToString();

        LabelLifeBonus.text = "+ " + (m_levelLife - m_previousLevelLife).ToString();
        LabelDamageBonus.text = "+ " + (m_levelDamage - m_previousLevelDamage).ToString();

        LabelDamageBonus.color = GameTools.PlayerColor;
        LabelLifeBonus.color = GameTools.PlayerColor;
    }

    internal void PlayNewValue()
    {
        StartCoroutine(PlayNewValueIEnumerator());
    }
    
    /// <summary>
    /// Timeline: the soldier plays Happy at 0, 0.4 and 0.8 s and the panel plays BumpNumbers at 0.6
    /// s, while the counts tween over 0.6 s. The bonus labels turn plain white with no outline and
    /// fade to 0.4 alpha within 0.2 s.
    /// </summary>
    IEnumerator PlayNewValueIEnumerator()
    {
        Soldier.PlayAnimation("Happy");
        TweenTextValue.Begin(LabelLife.gameObject, 0.6f, m_previousLevelLife, m_levelLife, "{0}");
        TweenTextValue.Begin(LabelDamage.gameObject, 0.6f, m_previousLevelDamage, m_levelDamage, "{0}");

        LabelDamageBonus.color = Color.white;
        LabelLifeBonus.color = Color.white;

        LabelDamageBonus.effectStyle = UILabel.Effect.None;
        LabelLifeBonus.effectStyle = UILabel.Effect.None;
        
        TweenAlpha.Begin(LabelDamageBonus.gameObject, 0.2f, 0.4f);
        TweenAlpha.Begin(LabelLifeBonus.gameObject, 0.2f, 0.4f);

        yield return new WaitForSeconds(0.4f);

        Soldier.PlayAnimation("Happy");

        yield return new WaitForSeconds(0.2f);
        GetComponent<SpriteAnimable>().PlayAnimation("BumpNumbers");

        yield return new WaitForSeconds(0.2f);
        Soldier.PlayAnimation("Happy");
    }

    internal void HideNewValue()
    {
        LabelDamageBonus.enabled = false;
        LabelLifeBonus.enabled = false;
    }
}
