/*
 * Offers a daily gift spin. Two minutes after Start it checks the server timestamp and the last
 * saved spin day, and if a full day has passed it marks the spin as earned and raises onShowSpin
 * with the current gift set. The UI's spin event saves today as the last spin. The spin-end event
 * grants the chosen gift only when the spin was earned or an ad was watched, then clears that
 * flag. In paid mode Start subscribes to nothing and schedules no check.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpinController : MonoBehaviour
{
    public delegate void OnShowSpin(GiftsSpinnerAsset.GiftSlot[] assets);
    public event OnShowSpin onShowSpin;

    public GiftsSpinnerAsset gifts;
    private ObscuredString spinSave;
    private DateTime lastSpin;
    private ObscuredBool legit;
    private ObscuredInt currentSet;

    GiftsSpinnerAsset.GiftSlot[] Gifts
    {
        get
        {
            // Gift list of the set drawn in Awake or loaded from the save.
            return gifts.days[currentSet].gifts;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // A random set is drawn first and replaced in Load when a saved set exists.
        currentSet = UnityEngine.Random.Range(0, gifts.days.Length);
        spinSave = Definitions.kSavePath_g + "&tag=sps";
        Load();
    }

    void MySave()
    {
        // Stores today's local midnight rather than the spin moment, and draws a new random set
        // for the next load; the set used in this session does not change.
        lastSpin = DateTime.Today;
        double unixTimestamp = Helpers.ConvertToUnixTimestamp(lastSpin);
        ES2.Save(unixTimestamp, spinSave);
        ES2.Save(UnityEngine.Random.Range(0, gifts.days.Length), Definitions.kSavePath_g + "&tag=spsav");
    }

    void Load()
    {
        // The macOS editor deletes the save, so each editor run starts like a first launch.
        if (Application.platform == RuntimePlatform.OSXEditor)
            ES2.Delete(spinSave);

        if (ES2.Exists(spinSave))
        {
            lastSpin = Helpers.ConvertFromUnixTimestamp( ES2.Load<double>(spinSave));
        }
        else
        {
            // First launch stores yesterday, so CheckForFreeSpin finds more than a day since the
            // last spin and offers one.
            lastSpin = DateTime.Today.AddDays(-1);
            ES2.Save(Helpers.ConvertToUnixTimestamp(lastSpin), spinSave);
        }

        if (ES2.Exists(Definitions.kSavePath_g + "&tag=spsav"))
        {
            currentSet = ES2.Load<int>(Definitions.kSavePath_g + "&tag=spsav");
        }
    }

    void Start()
    {
        if (GameController.instance.PaidMode)
            return;
        GameController.instance.hud.ui_GiftSpin.onSpin += new UI_GiftSpin.OnSpin(GameController_instance_hud_ui_GiftSpin_onSpin);
        GameController.instance.hud.ui_GiftSpin.onSpinEnd += new UI_GiftSpin.OnSpinEnd(GameController_instance_hud_ui_GiftSpin_onSpinEnd);
        GameController.instance.hud.ui_GiftSpin.onAdWatch += new UI_GiftSpin.OnAdWatch(GameController_instance_hud_ui_GiftSpin_onAdWatch);

        // The check runs once per session, 120 seconds after Start (1 second in the editor).
        if (Application.platform == RuntimePlatform.OSXEditor)
            Invoke("CheckForFreeSpin", 1);
        else
            Invoke("CheckForFreeSpin", 120);
    }

    void GameController_instance_hud_ui_GiftSpin_onAdWatch()
    {
        legit = true;
    }

    void GameController_instance_hud_ui_GiftSpin_onSpin()
    {
        MySave();
    }

    void GameController_instance_hud_ui_GiftSpin_onSpinEnd(int slot)
    {
        // If AddToInventory returns -1, the gift is dropped as loot at the player's position with
        // the same quantity; clearing legit means a second spin-end grants nothing until another
        // ad watch or free spin.
        if (legit)
        {
            if (GameController.instance.inventory.AddToInventory(Gifts[slot].gift, Gifts[slot].Qty) == -1)
                GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, Gifts[slot].gift, true, -1, Gifts[slot].Qty);
            
            legit = false;
        }
    }

    private bool TimeHacker()
    {
        // True when the server time is not more than a day ahead of the local UTC clock; for
        // example, two days ahead gives false and one hour ahead gives true.
        if (DateTime.UtcNow.AddDays(1f) > Helpers.ConvertFromUnixTimestamp(ServerController.Timestamp))
            return true;
        return false;
    }

    void CheckForFreeSpin()
    {
        if (!ServerController.IsUpdated || TimeHacker() || FController.Instance.AnyHacker )
            return;

        DateTime serverTime = Helpers.ConvertFromUnixTimestamp(ServerController.Timestamp);

        // Also requires the server time to be at most four days ahead: three days ahead passes,
        // five days ahead returns.
        if (DateTime.UtcNow.AddDays(1f) > serverTime || serverTime.AddDays(-4f) > DateTime.UtcNow)
            return;

        // Example: a spin saved today stores local midnight, so the next free spin comes once a
        // full day has passed since that midnight. With no onShowSpin subscriber, nothing is
        // marked as earned.
        if (lastSpin.ToUniversalTime().AddDays(1f) < DateTime.UtcNow && onShowSpin != null)
        {
            legit = true;
            onShowSpin(Gifts);
        }
    }

    /// <summary>
    /// Shows the spin without setting legit, so a spin opened this way grants its gift only after
    /// the ad-watch event.
    /// </summary>
    public void ShowSpin()
    {
        if (onShowSpin != null)
            onShowSpin(Gifts);
    }
}
