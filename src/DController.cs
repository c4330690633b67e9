using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The gem wallet, kept in the global save (tags "dmnd" for the balance and "dprch" for the
/// real-money purchases made) and shown in hud.ui_Diamonds.
/// </summary>
public class DController : MonoBehaviour {

    private ObscuredInt count = 0;
    private List<int> purchases = new List<int>();

    const string kCountTag = "&tag=dmnd";
    const string kPurchaseTag = "&tag=dprch";

    void Awake() {
        Read();
    }

    /// <summary>
    /// Re-reads the wallet (after a cloud restore of the global save) and shows it.
    /// </summary>
    public void Load() {
        Read();
        UpdateDiamonds();
    }

    void Read() {
        string path = Definitions.kSavePath_g;
        count = ES2.Exists(path + kCountTag) ? ES2.Load<int>(path + kCountTag) : 0;
        purchases = ES2.Exists(path + kPurchaseTag) ? new List<int>(ES2.LoadArray<int>(path + kPurchaseTag)) : new List<int>();
    }

    void Save() {
        ES2.Save((int)count, Definitions.kSavePath_g + kCountTag);
        ES2.Save(purchases.ToArray(), Definitions.kSavePath_g + kPurchaseTag);
    }

    public int Count {
        get { return count; }
    }

    public bool Purchased {
        get { return purchases.Count > 0; }
    }

    public void AddDiamond(int amount) {
        count = (int)count + amount;
        Save();
        UpdateDiamonds();
    }

    public void RemoveDiamond(int amount) {
        count = (int)count - amount;
        Save();
        UpdateDiamonds();
    }

    public void AddPurchase(int id) {
        purchases.Add(id);
        Save();
    }

    public void UpdateDiamonds() {
        GameController gc = GameController.instance;
        if (gc != null && gc.hud != null && gc.hud.ui_Diamonds != null) {
            gc.hud.ui_Diamonds.text = ((int)count).ToString();
        }
    }
}
