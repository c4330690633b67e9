/*
 * Holds one status-effect widget per StatusEffect value. UpdateStatus indexes the array by the
 * enum value, so the statuses array must follow the enum's order.
 */
using UnityEngine;

public class UI_Status : MonoBehaviour
{
    public GameObject mainContainer;

    public UI_StatusEffect[] statuses;

    private void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        for (int i = 0; i < statuses.Length; i++)
        {
            statuses[i].Reset();
        }
    }

    public void UpdateStatus(StatusEffect status, int timeLeft)
    {
        statuses[(int)status].UpdateValue(timeLeft);
    }
}
