/*
 * Schedules rewarded-ad offers (a free gem, a menu free gem and a dropped chest) and relays store
 * package events as upsell and bundle notifications. Each offer has its own cooldown, measured
 * from a UTC time kept through ES2. Awake builds the save keys and loads the three times. Unless
 * the game is in paid mode, Start arms the first check after 120 seconds and hooks the promotion
 * UI. Each check raises an event for the UI; a click plays an ad whose completion callback grants
 * the reward and stamps the time, while expiry stamps the time with no reward, so both restart the
 * cooldown.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class PromoController : MonoBehaviour
{
	public delegate void OnHaveAdChestAd();
	public event OnHaveAdChestAd onHaveAdChestAd;

	public delegate void OnHaveFreeGemAd();
	public event OnHaveFreeGemAd onHaveFreeGemAd;

	public delegate void OnHaveFreeMenuGemAd();
	public event OnHaveFreeMenuGemAd onHaveFreeMenuGemAd;

	public delegate void OnHaveUpsell(Product product, int gemValue, double timeLeft);
	public event OnHaveUpsell onHaveUpsell;

	public delegate void OnHaveBundle();
	public event OnHaveBundle onHaveBundle;
	/// <summary>
	/// Last use or expiry time of each offer, compared against that offer's delay in minutes to
	/// decide whether it is due.
	/// </summary>
	private DateTime lastAdChest;
	private DateTime lastFreeGem;
	private DateTime lastMenuGem;

	[SerializeField]
	private ObjectAsset adChest;

	private ObscuredString freeGemSave;
	private ObscuredString adChestSave;
	private ObscuredString menuFreeSave;

	/// <summary>
	/// Upsell deadline as a Unix timestamp, and the whole hours left until it.
	/// </summary>
	double endTime;
	double hourLeft;

	private ObscuredBool haveBundle;

	#region Unity Methods
	void Awake ()
	{
		freeGemSave = Definitions.kSavePath_g + "&tag=fgs";
		adChestSave = Definitions.kSavePath_g + "&tag=acs";
		menuFreeSave = Definitions.kSavePath_g + "&tag=mfgs";
		Load ();
	}

	/// <summary>
	/// A missing key is seeded with a back-dated time and written at once, which fixes first-run
	/// eligibility without the doubling. The chest (75 minutes back, delay 150) opens 75 minutes
	/// later, while the free gem (145 back, delay 90) and the menu gem (130 back, delay 120) are
	/// already due.
	/// </summary>
	private void Load ()
	{
		if (ES2.Exists(adChestSave))
		{
			lastAdChest = Helpers.ConvertFromUnixTimestamp (ES2.Load<double> (adChestSave));
		} else {
			lastAdChest = DateTime.UtcNow.AddMinutes(-75);
			ES2.Save(Helpers.ConvertToUnixTimestamp(lastAdChest), adChestSave);
		}
		
		if (ES2.Exists(freeGemSave))
		{
			lastFreeGem = Helpers.ConvertFromUnixTimestamp (ES2.Load<double> (freeGemSave));
		} else {
			lastFreeGem = DateTime.UtcNow.AddMinutes(-145);
			ES2.Save(Helpers.ConvertToUnixTimestamp(lastFreeGem), freeGemSave);
		}

		if (ES2.Exists(menuFreeSave))
		{
			lastMenuGem = Helpers.ConvertFromUnixTimestamp (ES2.Load<double> (menuFreeSave));
		} else {
			lastMenuGem = DateTime.UtcNow.AddMinutes(-130);
			ES2.Save(Helpers.ConvertToUnixTimestamp(lastMenuGem), menuFreeSave);
		}

	}

	void Start ()
	{
		// Paid mode returns before any subscription, so no ad offers, upsell or bundle events are
		// raised.
		if(GameController.instance.PaidMode)
			return;

		// With the AMAZON flag set, the ad timer and promotion UI hooks are skipped, but the store
		// package events below are still handled.
		if(!GameController.instance.AMAZON)
		{
			Invoke("Init", 120f);
			GameController.instance.hud.ui_Promotion.onAdChestClick += GameController_instance_hud_ui_Promotion_onAdChestClick;
			GameController.instance.hud.ui_Promotion.onFreeGemClick += GameController_instance_hud_ui_Promotion_onFreeGemClick;
			GameController.instance.hud.ui_Promotion.onAdChestExpired += GameController_instance_hud_ui_Promotion_onAdChestExpired;
			GameController.instance.hud.ui_Promotion.onFreeGemExpired += GameController_instance_hud_ui_Promotion_onFreeGemExpired;
		}

		PPPP.Instance.onPackageReady += Instance_onPackageReady;
		PPPP.Instance.onPurchase += Instance_onPurchase;
	}

	void Instance_onPurchase (string productId)
	{
		// Overwrites the upsell deadline key with the purchase time, so later Upsell calls find
		// the deadline in the past and stop offering.
		if(productId == "psg3_promo")
			PlayerPrefs.SetFloat(productId, (float)Helpers.GetTimeStamp());
	}

	void Instance_onPackageReady (Product product, string productId, int value)
	{
		if(productId == "psg3_promo")
			Upsell(product, productId, value);
		
		// The nested if raises the bundle event only for this product id and only when the AMAZON
		// flag is off.
		if(productId == "psg3_bundle" && !GameController.instance.AMAZON)
		if(onHaveBundle != null)
			onHaveBundle();
	}

	/// <summary>
	/// Letting an offer expire stamps its time, restarting the cooldown without granting anything.
	/// </summary>
	void GameController_instance_hud_ui_Promotion_onFreeGemExpired ()
	{
		MyAnalytics.LogEvent("FreeGemExpired", "Ads");
		SaveFreeGemTime();
	}

	void GameController_instance_hud_ui_Promotion_onAdChestExpired ()
	{
		MyAnalytics.LogEvent("AdChestExpired", "Ads");
		SaveAdChestTime();
	}

	/// <summary>
	/// GrantFreeGems, passed as ShowAd's callback, grants the gem and stamps the cooldown; nothing
	/// is granted here directly.
	/// </summary>
	void GameController_instance_hud_ui_Promotion_onFreeGemClick ()
	{
		AdMediation.Instance.ShowAd(GrantFreeGems);
	}

	void GameController_instance_hud_ui_Promotion_onAdChestClick ()
	{
		AdMediation.Instance.ShowAd(SpawnAdChest);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Called from outside; raises the menu gem event only when ads are available and the menu
	/// cooldown has passed.
	/// </summary>
	public void CheckMenuAdOffer ()
	{
		if(GameController.instance.PaidMode)
			return;

		if (AdMediation.Instance.HaveAds () && CheckForMenuFreeGem ())
		{
			if (onHaveFreeMenuGemAd != null)
			{
				onHaveFreeMenuGemAd ();
			}
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// The first call stores a deadline three days ahead. Later calls floor the remaining seconds
	/// to whole hours and raise the event only for 0 to 70 hours. Right after seeding, about 72
	/// hours remain, floored to 71, so nothing fires until over an hour has passed; with 48.5 hours
	/// left the event gets 48.
	/// </summary>
	void Upsell(Product product, string productId, int gemValue)
	{
		endTime = PlayerPrefs.GetFloat(productId, 0);
		if(endTime == 0)
		{
			endTime = Helpers.ConvertToUnixTimestamp(DateTime.UtcNow.AddDays(3));
			PlayerPrefs.SetFloat(productId, (float)endTime);
		}

		hourLeft = endTime - Helpers.GetTimeStamp();
		hourLeft = Mathf.Floor((float)(hourLeft/(60*60)));
		if(hourLeft < 0)
			return;

		if(hourLeft >= 71)
			return;

		if(onHaveUpsell != null)
			onHaveUpsell(product, gemValue, hourLeft);
	}

	/// <summary>
	/// Cooldowns in minutes; a purchased diamond flag doubles each one to 300, 180 and 240.
	/// </summary>
	int adChestDelay { get { return 150;}}
	int freeGemDelay { get { return 90;}}
	int freeMenuGemDelay { get { return 120;}}
	/// <summary>
	/// Each run starts a coroutine that calls Init again after 300 seconds, so checks repeat every
	/// five minutes for the object's lifetime. The checks are skipped while multiplayer is online
	/// or no ad is available.
	/// </summary>
	void Init ()
	{
		Timing.RunCoroutine (_PromoAgain ());
		if (GameController.instance.multiplayer.online == false) {
			if (AdMediation.Instance.HaveAds ()) {
				if (CheckForFreeGem ()) {
					if (onHaveFreeGemAd != null) {
						onHaveFreeGemAd ();
					}
				}
				if (CheckForAdChest ()) {
					if (onHaveAdChestAd != null) {
						onHaveAdChestAd ();
					}
				}
			}
		}
	}

	IEnumerator<float> _PromoAgain ()
	{
		yield return Timing.WaitForSeconds (300);
		Init ();
	}

	bool CheckForAdChest ()
	{
		// Only the chest check also consults TimeHacker; every check returns false until the
		// server data has updated.
		if (ServerController.IsUpdated == false || TimeHacker ())
			return false;

		int delay = adChestDelay;
		if (GameController.instance.diamond.Purchased)
			delay *= 2;

		// The comparison is strict, so the offer is due only once the full delay has passed: a
		// last chest at 10:00 UTC with delay 150 opens after 12:30 UTC.
		if (lastAdChest.AddMinutes(delay) < DateTime.UtcNow) {
			return true;
		}
		return false;
	}

	bool CheckForFreeGem ()
	{
		if (ServerController.IsUpdated == false)
			return false;

		int delay = freeGemDelay;
		if (GameController.instance.diamond.Purchased)
			delay *= 2;

		if (lastFreeGem.AddMinutes(delay) < DateTime.UtcNow) {
			return true;
		}
		return false;
	}

	bool CheckForMenuFreeGem ()
	{
		if (ServerController.IsUpdated == false)
			return false;

		int delay = freeMenuGemDelay;
		if (GameController.instance.diamond.Purchased)
			delay *= 2;

		if (lastMenuGem.AddMinutes(delay) < DateTime.UtcNow) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false only when the server timestamp is more than one and at most two days ahead of
	/// local UTC time; outside that window the chest offer is withheld.
	/// </summary>
	bool TimeHacker ()
	{
		if (DateTime.UtcNow.AddDays (1) > Helpers.ConvertFromUnixTimestamp (ServerController.Timestamp))
			return true;

		if (DateTime.UtcNow.AddDays (2) < Helpers.ConvertFromUnixTimestamp (ServerController.Timestamp))
			return true;

		return false;
	}

	/// <summary>
	/// Stamps the current time and persists it; other code can call these public methods to restart
	/// a cooldown.
	/// </summary>
	public void SaveFreeGemTime ()
	{
		lastFreeGem = DateTime.UtcNow;
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastFreeGem), freeGemSave);
	}

	public void SaveAdChestTime ()
	{
		lastAdChest = DateTime.UtcNow;
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastAdChest), adChestSave);
	}

	public void SaveFreeGemMenuTime ()
	{
		lastMenuGem = DateTime.UtcNow;
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastMenuGem), menuFreeSave);
	}

	public void ShowMenuFreeGem ()
	{
		AdMediation.Instance.ShowAd(GrantFreeMenuGems);
	}

	void GrantFreeGems ()
	{
		GameController.instance.diamond.AddDiamond(1);
		GameController.instance.sound.PlaySfx(Sfx.purchase);
		MyAnalytics.LogEvent("GrantFreeGems", "Ads");
		SaveFreeGemTime();
	}

	void GrantFreeMenuGems ()
	{
		GameController.instance.diamond.AddDiamond(1);
		GameController.instance.sound.PlaySfx(Sfx.purchase);
		MyAnalytics.LogEvent("GrantFreeMenuGems", "Ads");
		SaveFreeGemMenuTime();
	}

	/// <summary>
	/// Drops the chest's items at the player's position rather than adding them to the inventory.
	/// </summary>
	void SpawnAdChest ()
	{
		adChest.Asset<ResourceAsset>().DropItems(GameController.instance.player.MyPosition, 0, false);
		GameController.instance.sound.PlaySfx(Sfx.purchase);
		MyAnalytics.LogEvent("SpawnAdChest", "Ads");
		SaveAdChestTime();
	}

	#endregion
}
