using TMPro;
using UnityEngine;

/// <summary>
/// The HUD clock: the hour (hour 0 of the game day is 7 AM) and the day number, which follows the
/// clock's next day.
/// </summary>
public class UI_Clock : MonoBehaviour {

    [SerializeField] TextMeshProUGUI timeText;
    [SerializeField] TextMeshProUGUI dayText;

    const int kFirstHour = 7;

    void Start() {
        Reset(0);
        GameController.instance.time.onNextDay += DayText;
    }

    public void Reset(int hour) {
        timeText.text = ((hour + kFirstHour) % TimeController.kOneDay).ToString("00") + ":00";
    }

    public void DayText(int day) {
        dayText.text = LanguageController.instance.Translate(Translations.kDayText).Replace("%d", day.ToString());
    }

    /// <summary>
    /// Arenas and dungeons hide the day count.
    /// </summary>
    public void ShowDay(bool show) {
        dayText.gameObject.SetActive(show);
    }
}
