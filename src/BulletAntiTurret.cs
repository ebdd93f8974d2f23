/*
 * Steers a homing missile toward the cork object of a Turret target, and on impact calls
 * OnCorkEnabled with CorkCooldown. Like the anti-tank missile, it starts at a random heading
 * within 60 degrees of InitialDirection and a speed of 30 to 44. Speed rises 5 per second up to
 * 55, and the turn rate grows with flight time. Smoke puffs come every 0.01 to 0.03 seconds while
 * the visual bobs. It explodes when the target is null or dead, or when it is close enough to the
 * cork.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class BulletAntiTurret : MonoBehaviour
{
	public Unit Target;
	public Vector3 InitialDirection;
	public float CorkCooldown;

	private static Dictionary<Unit, Vector3> s_initialScales = new Dictionary<Unit, Vector3>();
	private float m_noForceTimer;
	private float m_speed;
	private Vector3 m_position;
	private float m_offsetPositionTimer;
	private Vector3 m_lastCrossDistance;
	private GameObject m_visual;
	private float m_angle;
	private float m_angleSpeed;
	private float m_timerSmoke;

	void Start ()
	{
		m_angle = Mathf.Atan2 (InitialDirection.z, InitialDirection.x);
		m_angle += UnityEngine.Random.Range (-1.04719758f, 1.04719758f);
		m_speed = (float)UnityEngine.Random.Range (30, 45);
		m_noForceTimer = 0f;
		m_position = base.transform.position;
		m_visual = base.transform.FindChild ("Visual").gameObject;
		m_angleSpeed = 1f;
		SetRotation ();
	}

	private void Update ()
	{
		this.m_timerSmoke -= Time.deltaTime;
		if (this.m_timerSmoke < 0f) {
			this.m_timerSmoke = UnityEngine.Random.Range (0.01f, 0.03f);
			GameObject smoke = GameObjectExtension.Instantiate ("Mercenaries/AntiTankSmoke", this.m_visual.transform.position, Quaternion.Euler (0f, 0f, 0f));
			smoke.transform.localScale = Vector3.one * UnityEngine.Random.Range (0.8f, 1.3f);
		}

		SetRotation ();

		this.m_noForceTimer -= Time.deltaTime;

		m_speed += Time.deltaTime * 5.0f;
		m_angleSpeed += Time.deltaTime;

		if (m_speed > 55.0f) {
			m_speed = 55.0f;
		}
		Vector3 heading = new Vector3 (Mathf.Cos (this.m_angle), 0f, Mathf.Sin (this.m_angle));

		m_position += Time.deltaTime * this.m_speed * heading;
		m_visual.transform.localPosition = new Vector3 (this.m_visual.transform.localPosition.x, Mathf.Sin (this.m_offsetPositionTimer * 2.0f) + 2f, this.m_visual.transform.localPosition.z);

		if (this.m_noForceTimer > 0f) {
			base.transform.position = this.m_position;
		} else {
			m_offsetPositionTimer += Time.deltaTime * 1.5f * Mathf.PI;

			// Target must be a Turret, because the 'as' casts here and in Explode yield null for
			// any other Unit.
			if (Target == null || Target.Life == 0) {
				Explode ();
				return;
			}

			GameObject cork = (Target as Turret).MTurret.Cork;
			Vector3 toCork = cork.transform.position - (base.transform.position - this.m_lastCrossDistance);
			// The hit distance ignores height, so a missile flying high can still reach a cork
			// below it. Homing only uses the X and Z of the direction.
			float distanceToCork = GenericTool.GetDistanceWithoutY (cork.transform.position, base.transform.position - this.m_lastCrossDistance);
			base.transform.position = m_position;

			// The hit radius is half the CylinderSize: a size of 4 means the missile explodes
			// within 2 units of the cork on the XZ plane.
			if (distanceToCork < Target.CylinderSize/2.0f) {
				Explode ();
			} else {
				toCork.Normalize ();
				float corkAngle = Mathf.Atan2 (toCork.z, toCork.x);
				float distanceAngle = GenericTool.GetDistanceAngle (corkAngle, this.m_angle);
				if (Math.Abs (distanceAngle) > 0.1f) {
					this.m_angle += (float)Math.PI * Time.deltaTime * Mathf.Sign (distanceAngle) * 1.5f * this.m_angleSpeed;
				}
			}
		}
	}

	private void SetRotation ()
	{
		m_visual.transform.localRotation = Quaternion.Euler (30f, 45f, (m_angle - Mathf.PI / 4.0f) * Mathf.Rad2Deg);
	}

	private void Explode ()
	{
		AudioController.Play ("Fight_Merc_CrocTourelles_Impact");
		if (Target != null) {
			(Target as Turret).OnCorkEnabled (this.CorkCooldown);

			// The squash uses this class's own dictionary. The first hit stores the turret's
			// resting scale, and later hits restore it before tweening Y up 20% and back.
			if (!s_initialScales.ContainsKey (Target)) {
				s_initialScales [Target] = Target.GameObject.transform.localScale;
			} else {
				Target.GameObject.transform.localScale = s_initialScales[Target];
			}
			Vector3 initialScale = s_initialScales [Target];
			initialScale.y *= 1.2f;
			TweenScale tweenScale = TweenScale.Begin (Target.GameObject, 0.05f, initialScale);
			tweenScale.style = UITweener.Style.PingPongOnce;
		}
		// The explosion spawns at a fixed height of 4.3 above the missile's XZ point, at twice the
		// prefab scale, with a random spin and a sprite size of 0.6 to 1.
		Vector3 pos = new Vector3 (base.transform.position.x, 4.3f, base.transform.position.z);
		GameObject explosion = GameObjectExtension.Instantiate ("Feedbacks/Explosion", pos, Quaternion.Euler (30f, 45f, 0f));
		explosion.transform.localScale *= 2.0f;
		explosion.transform.FindChild ("SpriteObject").localRotation = Quaternion.Euler (0f, 0f, (float)UnityEngine.Random.Range (0, 360));
		explosion.transform.FindChild ("SpriteObject").localScale = Vector3.one * UnityEngine.Random.Range (0.6f, 1f);
		UnityEngine.Object.Destroy (base.gameObject);
	}
}
