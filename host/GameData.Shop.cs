using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Host
{
    // The shop's data: the rewarded-ad networks behind AdMediation, in the order of the AdNetworks enum, which AdMediation
    // uses as an index.
    public static partial class GameData
    {
        static void FillShop(Scene scene)
        {
            AdMediation ads = scene.Get<AdMediation>();
            AdNetwork unityAds = Network<UnityAdsNetwork>(ads, AdNetworks.UnityAds, "unity-ads-game-id");
            AdNetwork admob = Network<AdmobNetwork>(ads, AdNetworks.Admob, "admob-rewarded-unit-id");
            Scene.Set(ads, "networks", new[] { unityAds, admob });
        }

        static T Network<T>(AdMediation ads, AdNetworks kind, string id) where T : AdNetwork
        {
            T network = Child(ads.gameObject, typeof(T).Name).AddComponent<T>();
            Set(network, "myNetwork", kind);
            Set(network, "andNetwork", (ObscuredString)id);
            Set(network, "iosNetwork", (ObscuredString)id);
            return network;
        }
    }
}
