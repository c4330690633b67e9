/*
 * Thin static wrappers around Unity Analytics custom events. Each method returns immediately when
 * logging is false; otherwise it builds an event name and a parameter dictionary from its
 * arguments and sends one event. Most methods add a HACK_ prefix to the event name when
 * FController.Instance.Hacker is true, so flagged and normal players end up in separate events.
 * The crafting, screen, death, achievement and post-id methods always use the plain name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;

public class MyAnalytics : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every method here, so setting it to false silences all logging at once.
    /// </summary>
    public static bool logging = true;
    /// <summary>
    /// type serves as both the event name and the parameter key. LogClick("Shop") sends event
    /// "Click" with {"Click": "Shop"}, or "HACK_Click" for a flagged player.
    /// </summary>
    public static void LogClick(string click, string type = "Click")    {
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_"+type, new Dictionary<string, object>{{type, click}});
        } else {
            Analytics.CustomEvent(type, new Dictionary<string, object>{{type, click}});
        }
    }

	public static void LogGemBuy(string item)	{
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_GemBuy", new Dictionary<string, object>{{ "Item",  item}});
        } else {
            Analytics.CustomEvent("GemBuy", new Dictionary<string, object>{{ "Item",  item}});
        }
	}

	public static void LogOthersBuy(string item)	{
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_OthersBuy", new Dictionary<string, object>{{ "Item", item}});
        } else {
            Analytics.CustomEvent("OthersBuy", new Dictionary<string, object>{{ "Item", item}});
        }
	}

	public static void LogCoinBuy(string item) {
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_CoinBuy", new Dictionary<string, object>{{ "Item", item}});
        } else {
            Analytics.CustomEvent("CoinBuy", new Dictionary<string, object>{{ "Item", item}});
        }
	}

	/// <summary>
	/// The only purchase event with two parameters: the remaining gem count and the item.
	/// </summary>
	public static void LogGemExchange(string item, int gemsLeft) {
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
		    Analytics.CustomEvent("HACK_GemUse", new Dictionary<string, object>{{ "GemsLeft", gemsLeft}, {"Item", item}});
        } else {
            Analytics.CustomEvent("GemUse", new Dictionary<string, object>{{ "GemsLeft", gemsLeft}, {"Item", item}});
        }
	}

	/// <summary>
	/// Always sent under the same name, whatever the Hacker flag.
	/// </summary>
	public static void LogWTF(string uid, string type) {
        if(!logging)
            return;

        Analytics.CustomEvent("WTF_New", new Dictionary<string, object>{{ "Type", type}, {"UID", uid}});
    }

	public static void LogMachineCraft(string id) {
        if(!logging)
            return;

        Analytics.CustomEvent("MachineCraft", new Dictionary<string, object>{{ "MachineCraft", id}});
    }

	public static void LogCraft(string id) {
        if(!logging)
            return;

        Analytics.CustomEvent ("Craft", new Dictionary<string, object> {{"Craft", id}});
    }

	public static void LogCombine(string id) {
        if(!logging)
            return;

        Analytics.CustomEvent ("Combine", new Dictionary<string, object> {{"Combine", id}});
    }

    public static void LogScreen(string screen) {
        if(!logging)
            return;

        Analytics.CustomEvent("Screen", new Dictionary<string, object> {{"Screen", screen}});
    }

    /// <summary>
    /// Same shape as LogClick without a default. HandleOnConnected's LogEvent("Arena", "GameType")
    /// sends event "GameType" with {"GameType": "Arena"}.
    /// </summary>
    public static void LogEvent(string eventName, string eventType) {
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_"+eventType, new Dictionary<string, object> {{eventType, eventName}});
        } else {
            Analytics.CustomEvent(eventType, new Dictionary<string, object> {{eventType, eventName}});
        }
    }

	/// <summary>
	/// Follows the LogClick pattern, with "Fail" as the default event name and key.
	/// </summary>
	public static void LogFail(string fail, string failType = "Fail")   {
        if(!logging)
            return;
                
            if (FController.Instance.Hacker) {
                Analytics.CustomEvent("HACK_"+failType, new Dictionary<string, object> {{failType, fail}});
            } else {
                Analytics.CustomEvent(failType, new Dictionary<string, object> {{failType, fail}});
            }

    }

    /// <summary>
    /// The level becomes a string value: 3 is sent as "floor_3" under the key "floor".
    /// </summary>
    public static void LogDead(int level)   {
        if(!logging)
            return;

        Analytics.CustomEvent("Dead", new Dictionary<string, object> {{"floor", "floor_"+level}});
    }

	public static void LogAchievementClaim(string value)	{
        if(!logging)
            return;

        Analytics.CustomEvent("AchievementClaim", new Dictionary<string, object> {{"AchievementClaim", value}});
    }

	public static void LogSuccess(string success) {
        if(!logging)
            return;
            
        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_Success", new Dictionary<string, object> {{"Success", success}});
        } else {
            Analytics.CustomEvent("Success", new Dictionary<string, object> {{"Success", success}});
        }
    }

    /// <summary>
    /// Sent without the HACK_ prefix, whatever the Hacker flag.
    /// </summary>
    public static void LogFBPID(string postId)	{
        if(!logging)
            return;

        Analytics.CustomEvent("FBPostID", new Dictionary<string, object> {{"PostID", postId}});
    }

	/// <summary>
	/// All four fields are passed as strings, so the price keeps whatever format the caller gives
	/// it.
	/// </summary>
	public static void LogTransaction(string currency, string price, string title, string platform)	{
        if(!logging)
            return;

        if (FController.Instance.Hacker) {
            Analytics.CustomEvent("HACK_Purchase", new Dictionary<string, object> {{"Currency", currency}, {"Price", price}, {"Title", title}, {"Platform", platform}});
        } else {
            Analytics.CustomEvent("Purchase", new Dictionary<string, object> {{"Currency", currency}, {"Price", price}, {"Title", title}, {"Platform", platform}});
        }
    }
}
