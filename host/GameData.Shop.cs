using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Host
{
    // The shop's data: the rewarded-ad networks behind AdMediation, in the order of the AdNetworks enum, which AdMediation
    // uses as an index; a cheap tool for coins and one paid in iron bars in the shop's default list.
    public static partial class GameData
    {
        static void FillShop(Scene scene)
        {
            AdMediation ads = scene.Get<AdMediation>();
            AdNetwork unityAds = Network<UnityAdsNetwork>(ads, AdNetworks.UnityAds, "unity-ads-game-id");
            AdNetwork admob = Network<AdmobNetwork>(ads, AdNetworks.Admob, "admob-rewarded-unit-id");
            Scene.Set(ads, "networks", new[] { unityAds, admob });
            IAPAssetList equip = (IAPAssetList)Scene.Get(scene.Get<IAPController>(), "equipItems");
            equip.iapList = equip.iapList.Concat(new[] { Offer(Named("Wooden Axe"), 1, 8), Offer(Named("Iron Pickaxe"), 1, 3, Named("Iron Bar")) }).ToArray();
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
