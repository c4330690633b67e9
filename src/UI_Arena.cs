/*
 * Arena selection panel. InitArenaList builds one UI_ArenaMap row per entry in the arena asset
 * list, once only, and subscribes to each row's click. A click starts the chosen arena and closes
 * the panel if the player's level meets the requirement; otherwise it shows a too-low-level
 * message.
 */
using System;
using UnityEngine;

public class UI_Arena : UI_Panel
{
    [SerializeField]
    private Transform list;

    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private ArenaAssetList arenas;
    

    private bool loaded = false;


    private void Start()
    {
        this.CanvasOn(false);
    }

    public void InitArenaList()
    {
        // The loaded flag stops repeated calls from creating duplicate rows and duplicate
        // handlers.
        if (this.loaded)
        {
            return;
        }
        this.loaded = true;
        for (int i = 0; i < this.arenas.items.Length; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
            go.transform.SetParent(this.list, false);
            UI_ArenaMap uiMap = go.GetComponent<UI_ArenaMap>();
            uiMap.Init(this.arenas.items[i]);
            uiMap.onClick += new UI_ArenaMap.OnClick(this.UiMap_onClick);
        }
    }

    private void UiMap_onClick(int index)
    {
        GameController.instance.sound.PlayClick();
        // The level check is inclusive, so a player whose level equals LevelReq can enter.
        if (GameController.instance.level.Level >= this.arenas.items[index].LevelReq)
        {
            // The index received from the row goes straight to both arenas.items and InitArena.
            GameController.instance.arenaController.InitArena(index);
            this.Close();
        }
        else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kTooLowLevel, true);
        }
    }
}
