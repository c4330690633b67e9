/*
 * Body layer between Objects and Unit. It keeps previous integer grid coordinates, a default
 * "Player" title, the object's layer, and spawns pooled damage numbers at the sprite's position.
 */
using UnityEngine;

public class UnitBody : Objects {
    protected int prevX;
    protected int prevY;

    public int PrevX {
        get {
            return prevX;
        }
        set {
            prevX = value;
        }
    }
    public int PrevY {
        get {
            return prevY;
        }
        set {
            prevY = value;
        }
    }

    public virtual string Title {
        get {
            return "Player";
        }
    }

    public int Layer { get { return gameObject.layer; } }

    protected void ShowDamageText(int damage, bool crit, bool player = false)
    {
        // Takes a text object from the damage-text pool. The player flag picks the player-styled
        // text instead of the normal one.
        var go = FastPoolManager.GetPool(Definitions.kDmgTextPoolId).FastInstantiate();

        if (player)
        {
            go.GetComponent<DamageText>().SetPlayerDamage(damage, null, crit, spriteTransform.position);
        }
        else
        {
            go.GetComponent<DamageText>().SetDamage(damage, null, crit, spriteTransform.position);
        }
    }
}
