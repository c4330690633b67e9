/*
 * Keeps the player's live HP, max HP, hunger and hair style in anti-cheat obscured ints, and
 * mirrors them into plain int save fields. PreSave or PartialSave copies live values into the save
 * fields, and Load copies them back and returns the saved position. Separate online HP and hunger
 * fields let Load pick another source when clientOrArena is true. UpdateHP and UpdateHunger
 * subtract a delta and clamp the result, so a negative delta heals or feeds.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PlayerProperties
{
	public ObscuredInt currentHP;

    public ObscuredInt maxHP;
    public ObscuredInt currentHunger;
    public ObscuredInt currentHairStyle;

    public int saveCurrentHP;
    public int saveMaxHP;
    public int saveCurrentHunger;
    public int saveCurrentHairStyle;
    public Vector3 saveCurrentPosition;

    public int saveOnlineCurrentHP;
    public int saveOnlineCurrentHunger;

    public void PreSave(Vector3 pos)
    {
        saveCurrentHP = (int)currentHP;
        saveMaxHP = (int)maxHP;
        saveCurrentHunger = (int)currentHunger;
        saveCurrentHairStyle = (int)currentHairStyle;
        saveCurrentPosition = pos;

        // The online HP copy is never stored as 0: a dead player's 0 HP is saved as 1.
        saveOnlineCurrentHP = (int)currentHP == 0?1:(int)currentHP;
        saveOnlineCurrentHunger = (int)currentHunger;
    }

    public void PartialSave()
    { 
        // A save field that is still 0 is filled from the live value, while a non-zero save value
        // is kept unchanged.
        saveCurrentHP = saveCurrentHP == 0 ? CurrentHP : saveCurrentHP;
        saveCurrentHunger = saveCurrentHunger == 0 ? CurrentHunger : saveCurrentHunger;
        saveOnlineCurrentHP = (int)currentHP == 0 ? 1 : (int)currentHP;
        saveMaxHP = (int)maxHP;
        saveOnlineCurrentHunger = (int)currentHunger;
        saveCurrentHairStyle = (int)currentHairStyle;
    }

    public Vector3 Load(bool clientOrArena = false)
    {
        // With clientOrArena true, HP and hunger come from the online copies, so HP loads as at
        // least 1 after a PreSave or PartialSave.
        currentHP = clientOrArena ? saveOnlineCurrentHP : saveCurrentHP;
        maxHP = saveMaxHP;
        currentHunger = clientOrArena ? saveOnlineCurrentHunger : saveCurrentHunger;
        currentHairStyle = saveCurrentHairStyle;
        return saveCurrentPosition;
    }

    public int CurrentHP
    {
        get
        {
            return (int)this.currentHP;
        }
    }

    public int MaxHP
    {
        get
        {
            return (int)this.maxHP;
        }
    }

    public int CurrentHunger
    {
        get
        {
            return (int)this.currentHunger;
        }
    }

    public int MaxHunger
    {
        get
        {
            return 100;
        }
    }

    public bool Dead
    {
        get
        {
            return (int)this.currentHP <= 0;
        }
    }

    public bool Hungry
    {
        get
        {
            return (int)this.currentHunger <= 0;
        }
    }

    public int CurrentHairStyle
    {
        get
        {
            return (int)currentHairStyle;
        }
    }



    public void FullHeal()
    {
        currentHP = maxHP;
        currentHunger = MaxHunger;
    }

    /// <summary>
    /// Returns false only when clamping leaves HP where it already was; for example, with current
    /// 10, max 10 and v = -3, HP reaches 13, is clamped to 10, and the call returns false.
    /// </summary>
    public bool UpdateHP(int v = 1)
    {
        int hp = (int)currentHP;
        currentHP = (int)currentHP - v;
        if ((int)currentHP < 0)
        {
            currentHP = 0;
            // Example: with current 5 and v = 7, HP goes to -2 and is clamped to 0; the old HP was
            // 5, so the call returns true.
            if (hp == 0)
            {
                return false;
            }
        }
        else if ((int)currentHP > (int)maxHP)
        {
            currentHP = maxHP;
            if (hp == MaxHP)
            {
                return false;
            }
        }
        return true;
    }

    public void UpdateHunger(int v = 1)
    {
        // Hunger is clamped to the range 0 to MaxHunger, which is fixed at 100.
        currentHunger = (int)currentHunger - v;
        if ((int)currentHunger < 0)
        {
            currentHunger = 0;
        }
        else if ((int)currentHunger > MaxHunger)
        {
            currentHunger = MaxHunger;
        }
    }

    public void IncreaseMaxHP(int v)
    {
        maxHP = (int)maxHP + v;
    }
}
