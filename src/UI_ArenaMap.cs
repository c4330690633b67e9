/*
 * One arena row showing title, level requirement and wave count. Select raises onClick with the
 * asset's ArenaMap value, which UI_Arena then uses as the index into its arena list.
 */
using TMPro;
using UnityEngine;

public class UI_ArenaMap : MonoBehaviour
{
    public delegate void OnClick(int index);

    public TextMeshProUGUI title;

    public TextMeshProUGUI levelReq;

    public TextMeshProUGUI waves;

    private ArenaAsset asset;

    public event UI_ArenaMap.OnClick onClick;

    public void Init(ArenaAsset asset)
    {
        this.asset = asset;
        this.title.text = asset.Title;
        this.levelReq.text = Helpers.LevelRequired(asset.LevelReq);
        this.waves.text = Helpers.NumberOfWaves(asset.waves.Length);
    }

    public void Select()
    {
        if (this.onClick != null)
        {
            // The event passes asset.ArenaMap, not the row's position in the list.
            this.onClick(this.asset.ArenaMap);
        }
    }
}
