/*
 * Shop entry: an object asset with a quantity and a cost, paid either in coins or in costCurrency.
 * PaidModeOnly is the flag IAPAssetList reads to hide an entry outside paid mode.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "IAPAsset.", menuName = "Assets/IAPAsset")]
public class IAPAsset : ScriptableObject
{
    public ObjectAsset item;
    public ObscuredInt qty;
    public ObscuredBool coins = true;
    public ObscuredInt cost;
    [Header("If not coins, then this must be set")]
    public ObjectAsset costCurrency;
    [SerializeField]
    private ObscuredBool paidModeItem;

    public bool PaidModeOnly
    {
        get
        {
            return paidModeItem;
        }
    }

    public bool Coins
    {
        get
        {
            return coins;
        }
    }

    public int Qty
    {
        get
        {
            return qty;
        }
    }

    public int Cost
    {
        get
        {
            return cost;
        }
    }

}
