/*
 * Settings panel for language, sound and music, Google sign-in, cloud save deletion, support and
 * closing. Sound and music state is shown only by icon opacity: 1 for on, 0.4 for off. In Start it
 * is read from PlayerPrefs "sound" and "music" (default 1). Afterwards it comes from the results
 * of the sound controller's toggles. Once Google authentication succeeds, the sign-in button is
 * swapped for the clear button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Options : UI_Panel {
	
	[SerializeField] TextMeshProUGUI languageText;
	[SerializeField] Image soundImage, musicImage;
	[SerializeField] Button returnToMenu;
	[SerializeField] Button googleSignin;
	[SerializeField] Button googleClear;

	void Start(){
		CanvasOn (false);
		ShowReturnToMenuButton (false);
		bool sound = PlayerPrefs.GetInt ("sound", 1) == 1 ? true : false;
		bool music = PlayerPrefs.GetInt ("music", 1) == 1 ? true : false;

		// Both icons take their colour from soundImage, so musicImage gets soundImage's RGB, with
		// only alpha set by the music flag.
		Color c = soundImage.color;
		c.a = sound ? 1 : .4f;
		soundImage.color = c;
		c.a = music ? 1 : .4f;
		musicImage.color = c;
		googleClear.gameObject.SetActive (false);
		SocialController.instance.googleAuthenticated += googleAuthenticated;
	}

	void googleAuthenticated ()
	{
		googleSignin.gameObject.SetActive (false);
		googleClear.gameObject.SetActive (true);
	}

	public void Language(){
		LanguageController.instance.SwitchLanguage ();
	}

	public void GoogleSignin(){
		SocialController.instance.SigninGoogle ();
	}

	public void ClearCloud(){
		SaveController.instance.DeleteSaves ();
	}

	public void Sound(){
		bool soundOn = GameController.instance.sound.ToggleSound ();
		Color c = soundImage.color;
		c.a = soundOn ? 1f : .4f;
		soundImage.color = c;
	}

	public void Music(){
		bool musicOn = GameController.instance.sound.ToggleMusic ();
		Color c = musicImage.color;
		c.a = musicOn ? 1f : .4f;
		musicImage.color = c;
	}

	/// <summary>
	/// Only interactability changes; the button stays visible. Start begins with it disabled.
	/// </summary>
	public void ShowReturnToMenuButton(bool show){
		returnToMenu.interactable = show;
	}
	public void Support(){
		OptionsController.instance.SupportEmail ();
	}

	public void Cancel(){
		Close ();
	}
}
