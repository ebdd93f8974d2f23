/*
 * Follows a psycho mercenary as its shield and destroys itself once the owner is gone. While the
 * Idle animation plays, the shield and shadow alpha fade toward 0.5 if the last SetIsOnLine call
 * passed true, and toward 0 otherwise. Any other animation snaps alpha to 0.5 without writing the
 * colours.
 */
using System;
using UnityEngine;


public class PsychoShield : MonoBehaviour
{
	public MercenaryPsycho Owner;
	public GameObject Shadow;
	public GameObject Visual;
	public float AlphaFadeTime = 0.5f;

	private bool m_destroyed;

	private SpriteAnimable m_spriteAnimator;
	private float m_curentAlpha;
	private bool m_onLine;
	private Material m_shadowSprite;
	private exSprite m_visualSprite;

	// Use this for initialization
	private void Start()
	{
		m_shadowSprite = Shadow.gameObject.renderer.material;
		m_visualSprite = Visual.GetComponent<exSprite>();
		m_spriteAnimator = base.GetComponent<SpriteAnimable>();
	}

	// Update is called once per frame
	private void Update()
	{
		if (Owner == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		base.transform.position = Owner.Position;

		if (m_spriteAnimator != null && m_spriteAnimator.GetCurrentAnimation() != null && m_spriteAnimator.GetCurrentAnimation().Name == "Idle")
		{
			if (this.m_onLine)
			{
				// AlphaFadeTime is a rate per second, so at the default 0.5 a full fade between 0
				// and 0.5 takes one second.
				this.m_curentAlpha = Mathf.Clamp(this.m_curentAlpha + AlphaFadeTime * Time.deltaTime, 0f, 0.5f);
			}
			else
			{
				this.m_curentAlpha = Mathf.Clamp(this.m_curentAlpha - AlphaFadeTime * Time.deltaTime, 0f, 0.5f);
			}

			m_visualSprite.color = new Color (m_visualSprite.color.r, m_visualSprite.color.g, m_visualSprite.color.b, this.m_curentAlpha);
			m_shadowSprite.color = new Color (m_shadowSprite.color.r, m_shadowSprite.color.g, m_shadowSprite.color.b, this.m_curentAlpha);
		}
		else {
			this.m_curentAlpha = 0.5f;
		}
	}

	public void PlayAnimation(string bump)
	{
		if (m_destroyed)
		{
			return;
		}
		if (bump == "Bump") {
			AudioController.Play ("Fight_Merc_PsychoCanons_ShieldImpact");
		}
		m_spriteAnimator.PlayAnimation(bump);
	}

	public void SetIsOnLine(bool onLine)
	{
		// Sounds play only when the state changes, so repeated calls with the same value stay
		// silent.
		if (onLine != this.m_onLine) {
			if (onLine) {
				AudioController.Play ("Fight_Merc_PsychoCanons_StartShield");
			} else {
				AudioController.Play ("Fight_Merc_PsychoCanons_ShieldEnd");
			}
		}

		this.m_onLine = onLine;
	}

	public bool IsOnLine()
	{
		return this.m_onLine;
	}

	public void RemoveMe()
	{
		m_destroyed = true;
		Destroy(base.gameObject);
	}
}
