/*
 * Sets the static PlayerWeapon.ATTACKING flag on key down and clears it on key up.
 */
using UnityEngine;

public class UI_Button : MonoBehaviour
{
    public string Name;

    public void KeyDown()
    {
        PlayerWeapon.ATTACKING = true;
    }

    public void KeyUp()
    {
        PlayerWeapon.ATTACKING = false;
    }
}
