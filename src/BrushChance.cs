/*
 * Serializable pairing of a BrushType with an anti-cheat obscured chance, exposed as a plain float
 * through Chance.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public struct BrushChance
{
    public BrushType type;
    public ObscuredFloat chance;

    public float Chance
    {
        get
        {
            return (float)chance;
        }
    }
}
