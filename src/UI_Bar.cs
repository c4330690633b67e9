/*
 * Slider with a text label that follows either player HP or hunger, as chosen by sliderType. It
 * subscribes to the matching player event only after the controller reports the player was
 * created. Each update sets the slider maximum before its value and redraws the label.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_Bar : MonoBehaviour
{
    public enum SliderType
    {
        HP,
        Hunger
    }

    public Slider slider;

    public TextMeshProUGUI valueText;

    public SliderType sliderType;

    private void Start()
    {
        // Subscription waits for onPlayerCreated, because the player whose events are observed
        // does not exist yet at Start.
        GameController.instance.onPlayerCreated += Init;
    }

    private void Init()
    {
        if (this.sliderType == SliderType.HP)
        {
            GameController.instance.player.onHpUpdate += GameController_instance_player_onHpUpdate;
        }
        else if (this.sliderType == SliderType.Hunger)
        {
            GameController.instance.player.onHungerUpdate += GameController_instance_player_onHungerUpdate;
        }
    }

    void GameController_instance_player_onHungerUpdate(int current, int max)
    {
        // The maximum is set first, so a value above the old maximum is not clamped to it.
        this.slider.maxValue = max;
        this.slider.value = current;
        this.valueText.text = Helpers.HungerString(current, max);
    }

    private void GameController_instance_player_onHpUpdate(int current, int max)
    {
        this.slider.maxValue = max;
        this.slider.value = current;
        this.valueText.text = Helpers.HPString(current, max);
    }
}
