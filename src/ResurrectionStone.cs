/*
 * Placeable object that goes through Dead when Resurrection is called.
 */
using UnityEngine;

public class ResurrectionStone : PlacableObject
{
    public void Resurrection()
    {
        Dead(false);
    }
}
