/*
 * Keeps a psycho mercenary's head on its owner each frame and destroys itself once the owner is
 * gone. It also drives the head's animations and eye. Initialise must run before Walk or Idle,
 * since only it and PlayAnimation fetch the SpriteAnimable. ReplaceEyeTexture picks an eye frame
 * and a roll angle, and LateUpdate applies that roll to the visual.
 */
using System;
using UnityEngine;

public class PsychoHead : MonoBehaviour
{
	public MercenaryPsycho Owner;
	public GameObject Eye;
	public GameObject Visual;
	public Vector3 Offset;

	private bool m_destroyed;
	private bool m_initialised;

	private float m_rotationOffset = 0f;

	private exSprite m_eyeSprite;

	private SpriteAnimable m_spriteAnimator;
	private float m_curentAlpha;
	private bool m_onLine;

	private void Start()
	{
	}

	public void Initialise ()
	{
		if (!m_initialised) {
			this.m_spriteAnimator = base.GetComponent<SpriteAnimable> ();

			this.m_eyeSprite = Eye.GetComponent<exSprite>();
			m_initialised = true;
		}
	}

	private void Update()
	{
		if (this.Owner == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		base.transform.position = this.Owner.Position + this.Offset;
	}

	private void LateUpdate()
	{
		this.Visual.transform.localRotation = Quaternion.Euler(new Vector3(30f, 45f, this.m_rotationOffset));
	}

	public void PlayAnimation(string animName, bool overrideAll = false)
	{
		if (this.m_spriteAnimator == null)
		{
			this.m_spriteAnimator = base.GetComponent<SpriteAnimable>();
		}
		SpriteAnimableAnimation currentAnimation = this.m_spriteAnimator.GetCurrentAnimation();
		// Unless overrideAll is set, a new animation only replaces Idle or Walk, so a one-shot
		// animation already playing is not cut. With no current animation, nothing plays.
		if (overrideAll || (currentAnimation != null && (currentAnimation.Name == "Idle" || currentAnimation.Name == "Walk")))
		{
			m_spriteAnimator.PlayAnimation (animName);
		}
	}

	public void Walk()
	{
		SpriteAnimableAnimation currentAnimation = this.m_spriteAnimator.GetCurrentAnimation();

		if (currentAnimation != null && currentAnimation.Name == "Idle")
		{
			this.m_spriteAnimator.PlayAnimation("Walk");
		}
	}

	public void Idle()
	{
		SpriteAnimableAnimation currentAnimation = this.m_spriteAnimator.GetCurrentAnimation();

		if (currentAnimation != null && currentAnimation.Name == "Walk")
		{
			this.m_spriteAnimator.PlayAnimation("Idle");
		}
	}

	public void ReplaceEyeTexture (int TexDirection, bool mirror)
	{
		if (m_destroyed)
		{
			return;
		}

		// Each direction step rolls the visual 20 degrees, so direction 3 gives 60. Direction 6
		// hides the eye instead of choosing a frame.
		this.m_rotationOffset = 20.0f * TexDirection;
		if (TexDirection == 6) {
			Eye.SetActive (false);
		} else {
			Eye.SetActive (true);
			string name = "Mercenari_0013_Eye_000" + TexDirection.ToString ();
			this.m_eyeSprite.SetSprite (this.m_eyeSprite.atlas, this.m_eyeSprite.atlas.GetIndexByName (name), false);
			// When mirror is true, X scale stays 1; when false, it flips to -1. Z is forced to 1.
			this.Eye.transform.localScale = new Vector3 (mirror ? 1.0f : -1.0f, this.Eye.transform.localScale.y, 1f);
		}
	}

	public void RemoveMe()
	{
		m_destroyed = true;
		Destroy(base.gameObject);
	}
}
