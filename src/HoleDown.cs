/*
 * A stair hole sends the player to the floor below or above, depending on the down flag. This
 * happens on UseStairs, or on interaction with an empty hand or a non-tool item.
 */
using UnityEngine;

public class HoleDown : Objects
{
    public bool down;

    void Start()
    {
        if (!down)
        {
            RoundMyPosition();
            RegisterLight(1);
        }
    }

    protected override void Setup()
    {
        base.Setup();
        InitSaveData();
    }

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        return saveData;
    }

    public override bool UseStairs()
    {
        EnterStairs();
        return true;
    }

    public override bool Interact(ObjectAsset obj)
    {
        if (obj == null || !obj.Tool)
            EnterStairs();
        return true;
    }

    protected void EnterStairs()
    {
        Vector2 myPos = MyPosition;
        // Shifts the target by half a unit on each axis, so a position of (3,4) is passed as
        // (3.5,4.5).
        myPos.x += .5f;
        myPos.y += .5f;

        if (down)
        {
            GameController.instance.map.GoDown(myPos);
        }
        else
        {
            GameController.instance.map.GoUp(myPos);
        }
    }
}
