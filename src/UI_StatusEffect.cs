/*
 * Status icon with a countdown. A value of zero or less hides it again: 3 shows "3", and 0 hides
 * the icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_StatusEffect : MonoBehaviour
{
    public TextMeshProUGUI counter;

    public Image image;

    public void Reset()
    {
        gameObject.SetActive(false);
    }

    public void UpdateValue(int value)
    {
        gameObject.SetActive(true);

        counter.text = value.ToString();

        if (value <= 0)
        {
            Reset();
        }
    }
}
