/*
 * Plays a scripted shot from a MercenaryUFOZ onto a geyser. While LateUpdate pins the bullet above
 * its owner, the Start coroutine tweens the visual out and queues the owner's shooting animation.
 * It then detaches the bullet and tweens it onto the geyser. On arrival it shows the on-ground
 * frame and stops the geyser's ScriptBehavior.
 */
using UnityEngine;


public class BulletAntiGeyser : MonoBehaviour
{
	public MercenaryUFOZ Owner;
	public GameObject TargetGeyser;
	public GameObject Visual;
	public GameObject VisualTop;
	public Vector3 Offset = new Vector3(0f, 0.2f, 0.3f);
	public Vector3 OffsetDestinationOut = new Vector3(0f, 0.2f, 0.3f);
	public Vector3 OffsetDestinationGround = new Vector3(0.33f, 0.75f, 0.1f);

	private bool m_attached = true;

	private System.Collections.IEnumerator Start()
	{
		exSprite sprite = Visual.GetComponent<exSprite>();
		int onGroundIndex = sprite.atlas.GetIndexByName("Shoot_0009_0002");

		Visual.transform.localPosition = Offset;
		VisualTop.transform.localPosition = Offset;

		TweenPosition.Begin(Visual.gameObject, 0.1f, OffsetDestinationOut);

		yield return new WaitForSeconds(0.2f);

		this.Owner.Animations.Add(new UnitAnimationExpulse("PrepareShoot", 0.2f, 0.6f, 10f, 0f, 1f));

		yield return new WaitForSeconds(0.05f);

		// This must come before the tween, or LateUpdate would snap the bullet back onto the owner
		// every frame.
		m_attached = false;
		// OffsetDestinationOut is subtracted because the visual already sits at that local offset,
		// so the visual lands at the geyser plus OffsetDestinationGround.
		TweenGlobalPosition.Begin(base.gameObject, 0.15f, TargetGeyser.transform.position + (OffsetDestinationGround - OffsetDestinationOut));

		yield return new WaitForSeconds(0.025f);

		Visual.SetActive(false);
		VisualTop.SetActive(true);

		yield return new WaitForSeconds(0.125f);


		Visual.SetActive(true);
		VisualTop.SetActive(false);
		sprite.SetSprite (sprite.atlas, onGroundIndex, false);

		DestroyMine (TargetGeyser);
	}

	private void DestroyMine(GameObject bombToDestroy)
	{
		// A disabled ScriptBehavior means the geyser is already stopped, so the quest count and
		// the sound are not repeated.
		if (!bombToDestroy.GetComponent<ScriptBehavior>().enabled) {
			return;
		}

		DailyQuestSingleton.Instance.PushDailyQuest ("M3024", 1);
		bombToDestroy.GetComponentInChildren<exSpriteAnimation>().Play("GeyserAnimIdle");
		bombToDestroy.GetComponent<ScriptBehavior>().Stop();
		AudioController.Play("Fight_Merc_AntiGeysers_Target");
	}

	private void LateUpdate()
	{
		if (m_attached) {
			base.transform.position = this.Owner.Position + this.Owner.DrawingOffset + new Vector3 (0f, 0.2f, 0f);
		}
	}
}
