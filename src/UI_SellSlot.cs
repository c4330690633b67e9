/*
 * Pointer hooks for a slot. Enter, Exit, Down and Up each raise the matching event when it has
 * listeners and otherwise do nothing. They are virtual, so subclasses can add behaviour around the
 * raise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_SellSlot :MonoBehaviour
{
    public delegate void OnDownSlot();
    public delegate void OnUpSlot();
    public delegate void OnEnterSlot();
    public delegate void OnExitSlot();

    public event OnDownSlot onDownSlot;
    public event OnUpSlot onUpSlot;
    public event OnEnterSlot onEnterSlot;
    public event OnExitSlot onExitSlot;

    public virtual void Enter()
    {
        if (onEnterSlot != null)
            onEnterSlot();
    }

    public virtual void Exit()
    {
        if (onExitSlot != null)
            onExitSlot();
    }

    public virtual void Down()
    {
        if (onDownSlot != null)
            onDownSlot();
    }

    public virtual void Up()
    {
        if (onUpSlot != null)
            onUpSlot();
    }
}
