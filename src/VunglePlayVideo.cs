/*
 * Controls a rewarded-video button. The button stays disabled, with the out-of-stock root shown,
 * until AdManager reports an ad is ready; it then registers the start, end and finish callbacks
 * and enables itself. A click disables the collider and shows the ad. The finish callback grants a
 * random soft-currency reward once per click and animates the currency labels counting up. The end
 * callback disables the button again, switches the ad provider, and prepares the next ad.
 */
using System;
using System.Collections;
using UnityEngine;
using Logger = DebugLogger.Logger;

public class VunglePlayVideo : MonoBehaviour
{
	public UILabel HardCurrencyLabel;
	/// <summary>
	/// Used as a range: x is the minimum reward and y the maximum.
	/// </summary>
	public Vector2 MoneyAmoung;
	public GameObject OosRoot;
	public int RandPrism;
	public ShopRootUI ShopRoot;
	public UILabel SoftCurrLabel;
	private bool m_rewardWon;

	private void AdFinished(string partner)
	{
		// Grants at most one reward per click even if the callback fires more than once;
		// ClickEvent clears the flag.
		if (!m_rewardWon)
		{
			m_rewardWon = true;
			// The float draw is truncated: with a range of 10 to 20, a draw of 14.7 grants 14.
			int reward = (int)UnityEngine.Random.Range(MoneyAmoung.x, MoneyAmoung.y);
			LevelCreation.Instance.ModifyPlayerMoney(reward, true, true);
			MenuDisableOtherTask.PieceDrop += reward;
			ModifyLabels();
		}
	}

	private void Awake()
	{
		EnableCategory(false);
		// Without an AdManager nothing is prepared and the button stays disabled.
		if (AdManager.Instance != null)
		{
			AdManager.Instance.PrepareAd(OnAdAvailable);
		}
    }

	private void EndAd()
	{
		EnableCategory(false);
		AdManager.Instance.SwitchCurrentAdProvider();
		AdManager.Instance.PrepareAd(OnAdAvailable);
	}

	public void EnableCategory(bool enable)
	{
		// OosRoot is shown exactly when the button is disabled, and the reverse.
		base.collider.enabled = enable;
		OosRoot.SetActive(!enable);
		UIButton button = base.GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = enable;
		}
	}

	private void onAdStartedEvent()
	{
	}

	private void OnAdAvailable()
	{
		// Unity's overloaded equality treats a destroyed object as null, so a button destroyed
		// while the ad was loading cancels the preparation instead of wiring callbacks.
		if (base.gameObject == null)
		{
			AdManager.Instance.CancelPrepareAd();
		}
		else
		{
			AdManager.Instance.InitEvents(new Action(onAdStartedEvent), new Action(EndAd), new Action<string>(AdFinished));
			EnableCategory(true);
		}
	}

	private IEnumerator PlayAd()
	{
		if (!AdManager.Instance.IsAdAvailable())
		{
			Logger.LogError("Ad not available");
			// EndAd disables the button and starts preparing again, so an unavailable ad is
			// retried.
			EndAd();
		}
		else
		{
			Analytics.Instance.WatchAdVIdeo();
			AdManager.Instance.ShowVideoAd();
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void ClickEvent()
	{
		m_rewardWon = false;
		base.StartCoroutine(PlayAd());
		// The coroutine's code before its first yield has already run inside StartCoroutine.
		// Disabling the collider afterwards blocks repeat clicks while the ad plays.
		base.collider.enabled = false;
	}

	public void ModifyLabels()
	{
		// Gain is the new total minus the number on screen, so the label text must parse as an
		// integer. For example, money 150 and label "120" give a gain of 30.
		int gain = (int)GameTools.Player.Money - int.Parse(SoftCurrLabel.text);
		// Runs on ShopRoot, so the animation depends on ShopRoot staying active rather than on
		// this button.
		ShopRoot.StartCoroutine(PlayFeedback(SoftCurrLabel, "Weak", gain, (int)GameTools.Player.Money));
		gain = GameTools.Player.HardCurrency - int.Parse(HardCurrencyLabel.text);
		ShopRoot.StartCoroutine(PlayFeedback(HardCurrencyLabel, "Strong", gain, GameTools.Player.HardCurrency));
	}

	private IEnumerator PlayFeedback(UILabel label, string moneyType, int gainCount, int finalCount)
	{
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame();
		if (gainCount > 0)
		{
			int times = 10;
			float delay = 1f / times;
			int additionnalCount = gainCount / times;
			// Expects siblings named moneyType + "Light" and moneyType + "Title" under the label's
			// parent.
			Transform light = label.transform.parent.Find(moneyType + "Light");
			light.gameObject.SetActive(true);
			TweenScale scale = light.GetComponent<TweenScale>();
			if (moneyType == "Weak")
			{
				AudioController.Play("Gui_Shop_Account_Increment_Lp");
			}
			else
			{
				AudioController.Play("Gui_Shop_Account_Prisms_Lp");
			}
			// Counts from the old value + 1 up to the final value, one step every 0.1 seconds. A
			// gain of 30 ending at 150 shows 121 to 150 over about 3 seconds.
			for (int i = finalCount - gainCount + 1; i < finalCount + 1; i++)
			{
				scale.enabled = true;
				scale.Reset();
				scale.Play(true);
				label.text = i.ToString();
				GenericTool.TweenBumpBounce(label.transform.parent.Find(moneyType + "Title").gameObject, delay, 1f, 0.9f, true);
				yield return new WaitForSeconds(delay);
				scale.enabled = false;
			}
			if (moneyType == "Weak")
			{
				AudioController.Stop("Gui_Shop_Account_Increment_Lp");
			}
			else
			{
				AudioController.Stop("Gui_Shop_Account_Prisms_Lp");
			}
			light.gameObject.SetActive(false);
			// Resets the title's scale after the counting finishes.
			label.transform.parent.Find(moneyType + "Title").localScale = Vector3.one;
		}
	}
}
