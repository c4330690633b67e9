/*
 * A loot item on the ground is picked up by interaction, or when a player's collider enters its
 * trigger. When online, only a player controller reporting Mine triggers the pickup. Each instance
 * counts as a single item.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LootItem : Objects
{
    public override void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitLootable(pos, prop, delay, currentFloor);

        quantity = 1;
    }

    public override bool Interact()
    {
        Pickup();
        return true;
    }

    void Shake()
    {
        DG.Tweening.ShortcutExtensions.DOShakeRotation(spriteTransform, .25f, 9, 1, 90f);
    }

    #region Triggers
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.layer == Definitions.kPlayerLayer)
        {
            if (GameController.instance.multiplayer.online)
            {
                if (col.GetComponent<PlayerController>().Mine)
                {
                    Pickup();
                }
            }
            else
            {
                Pickup();
            }
        }
    }
    #endregion
}
