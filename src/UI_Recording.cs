/*
 * Recording control panel: each button press plays a click and raises one of its events (record,
 * stop, pause, show or share). The canvas starts hidden in Start and follows ShowPanel and
 * HidePanel. The two recording-state handlers show or hide the panel and swap the menu label
 * between the record and stop texts.
 */
using TMPro;
using UnityEngine;

public class UI_Recording : UI_Panel
{
    public delegate void OnRecord();
    public delegate void OnStop();
    public delegate void OnPause();
    public delegate void OnShow();

    public delegate void OnShare();

    public event OnRecord onRecord;
    public event OnStop onStop;
    public event OnPause onPause;
    public event OnShow onShow;
    public event OnShare onShare;

    [SerializeField] private TextMeshProUGUI menuRecordText;

    private void Start()
    {
        CanvasOn(false);
    }
    /// <summary>
    /// Hides the panel and relabels the menu entry so the next press offers recording again.
    /// </summary>
    private void Everyplay_RecordingStopped()
    {
        CanvasOn(false);
        menuRecordText.text = LanguageController.instance.Translate(Translations.kRecord);
    }

    /// <summary>
    /// Shows the panel and relabels the menu entry so it offers stopping.
    /// </summary>
    private void Everyplay_RecordingStarted()
    {
        CanvasOn(true);
        menuRecordText.text = LanguageController.instance.Translate(Translations.kStopRecord);
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
    }

    /// <summary>
    /// Each button handler plays the click first, then raises its event if it has listeners. With
    /// no listeners, only the sound plays.
    /// </summary>
    public void Record()
    {
        GameController.instance.sound.PlayClick();

        if (onRecord != null)
            onRecord();
    }

    public void Stop()
    {
        GameController.instance.sound.PlayClick();

        if (onStop != null)
            onStop();
    }

    public void Share()
    {
        GameController.instance.sound.PlayClick();

        if (onShare != null)
            onShare();
    }

    public void Pause()
    {
        GameController.instance.sound.PlayClick();

        if (onPause != null)
            onPause();
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();

        if (onShow != null)
            onShow();
    }

}
