/*
 * Throws a ball from a mercenary at a target's squad. For WaitTimer seconds the bomb rides at
 * OffsetBomb beside the mercenary while its visual pops in. Initialize then fixes a straight flat
 * path to where the target stands at that moment. The bomb flies at Speed until its lifetime, the
 * distance divided by Speed, runs out. Explode then hits each unit of the target's squad within
 * AOERange of the target.
 */
using UnityEngine;


public class BulletAntiTriangle : MonoBehaviour
{
	public readonly Vector3 OffsetBomb = new Vector3(2f, 0f, 2f);

	public Unit Target;
	public Unit Mercenary;
	public float Speed;
	public float AOERange;
	public int Damage;
	public float WaitTimer;

	private GameObject m_visual;
	private Vector3 m_direction;
	private float m_lifeTime;
	private float m_initialLifeTime;
	private float m_waitTimer;
	private bool m_initialized;
	private GameObject m_visualChild;

	private void Start()
	{
		base.transform.position = Mercenary.Position + this.OffsetBomb;
		this.m_visual = base.transform.FindChild("Visual").gameObject;
		// The visual starts flat on Y and tweens to 1.5. The two added curve keys make the growth
		// overshoot before settling.
		this.m_visual.transform.localScale = new Vector3(1.5f, 0f, 1.5f);
		TweenScale tweenScale = TweenScale.Begin(this.m_visual, 0.25f, Vector3.one * 1.5f);
		tweenScale.animationCurve.AddKey(0.6f, 1.4f);
		tweenScale.animationCurve.AddKey(0.9f, 0.9f);
		TweenColor.Begin(this.m_visual, 0.3f, Color.black);
		this.m_waitTimer = this.WaitTimer;
		this.m_visualChild = base.transform.FindChild("TW_CannonBallA").gameObject;
		m_visualChild.renderer.material.SetColor ("_MyColor", GameTools.PlayerColor);
		m_visualChild.renderer.material.SetColor ("_TheirColor", GameTools.EnemyColor);
	}

	private void Initialize()
	{
		this.m_initialized = true;
		m_direction = this.Target.Position - base.transform.position;
		m_direction.y = 0f;
		float magnitude = this.m_direction.magnitude;
		if (magnitude > 0f)
		{
			m_direction = this.m_direction / magnitude;
		}
		// Lifetime is travel time: 12 units at Speed 8 gives 1.5 seconds. If the target sits on
		// the start point, the direction stays zero and the bomb explodes on its first moving
		// frame.
		this.m_lifeTime = magnitude / this.Speed;
		this.m_initialLifeTime = this.m_lifeTime;
	}

	private void Update()
	{
		if (this.m_waitTimer > 0f)
		{
			base.transform.position = this.Mercenary.Position + this.OffsetBomb;
			this.m_waitTimer -= Time.deltaTime;
			return;
		}
		if (!this.m_initialized)
		{
			this.Initialize();
		}
		this.m_lifeTime -= Time.deltaTime;
		base.transform.position += this.m_direction * this.Speed * Time.deltaTime;
		// The spin is tied to the remaining lifetime, at 360 degrees per second of flight left.
		this.m_visualChild.transform.rotation = Quaternion.Euler (new Vector3(this.m_lifeTime * 360f, 0f, 0f));

		if (this.m_lifeTime < 0f)
		{
			this.Explode();
		}
	}

	private void Explode()
	{
		AudioController.Play("Fight_Merc_AntiTriangle_Target");

		if (this.Target != null) {
			foreach (Unit unit in this.Target.Squad.Units) {
				Vector3 vector = unit.Position - this.Target.Position;
				vector.y = 0f;
				// The range test is squared and ignores Y. It is centred on the target's position
				// at explosion time, not on the bomb.
				if (vector.sqrMagnitude < this.AOERange * this.AOERange) {
					unit.Hit (this.Damage);
				}
			}
		}

		Destroy(base.gameObject);
	}
}
