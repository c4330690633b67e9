/*
 * Captures a screenshot when the player dies and shows it on the game-over screen. Start allocates
 * screen-size textures and, once a player exists, subscribes ScreenIt to its death event. ScreenIt
 * plays a camera sound and a DOTween flash. After the flash fades, SaveScreenShot renders the main
 * camera with branding shown, scales the image to 400 pixels wide, writes a PNG to persistent data
 * and sets it as the game-over thumbnail. ImagePath and ImageData expose the last saved file and
 * its bytes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using MovementEffects;

public class TakeScreenShot : MonoBehaviour {
	private byte[]  imageData;
	private RenderTexture texture;
	private string savedPath;
	private Texture2D screenTexture;
	private Sprite thumbnail;
	private Rect myRect;
	private int width;
	private int height;
	
	private static TakeScreenShot _instance;
	public static TakeScreenShot instance {
		get{ 
			return _instance;
		}
	}

	void Awake () {
		_instance = this;
	}

	void Start () {
		texture = new RenderTexture(Screen.width,Screen.height,24);
		screenTexture = new Texture2D(Screen.width,Screen.height, TextureFormat.RGB24, true);
		myRect = new Rect(0, 0, Screen.width, Screen.height);

		width = 400;
		// Height keeps the screen's aspect ratio; for example, a 1080x1920 screen gives
		// 400*1920/1080 = 711.1, rounded to 711.
		height = Mathf.RoundToInt(width * ( (float) Screen.height / Screen.width) );
		GameController.instance.onPlayerCreated += Init;
	}

	void Init () {
		GameController.instance.player.onPlayerDead += ScreenIt;
	}

	public void ScreenIt() {
		Flash ();
		GameController.instance.sound.PlaySfx(Sfx.camera);
	}
	
	void Flash() {
		GameController.instance.hud.ui_Flash.DOFade(0,0);
		GameController.instance.hud.ui_Flash.alpha = 1;
		GameController.instance.hud.ui_Flash.DOFade(1,0.25f).OnComplete(FadeFlash);
	}

	void FadeFlash() {
		GameController.instance.hud.ui_Flash.DOFade(0,0.35f).OnComplete(FinishFlash);
	}

	void FinishFlash() {
		GameController.instance.hud.ui_Flash.alpha = 0;
		// Without render texture support no capture is made, so ImagePath and ImageData keep their
		// earlier values.
		if(SystemInfo.supportsRenderTextures){
			StartCoroutine(SaveScreenShot());
		}
	}

	public string ImagePath {
		get {
			return savedPath;
		}
	}

	public byte[] ImageData {
		get {
			return imageData;
		}
	}

	IEnumerator SaveScreenShot(){
		Camera.main.targetTexture = texture;
		GameController.instance.player.ShowBranding();
		// Waiting for the end of the frame lets the camera render into the texture, branding
		// included, before its target is reset.
		yield return new WaitForEndOfFrame();
		Camera.main.targetTexture = null;
		
		GameController.instance.player.HideBranding();
		RenderTexture.active = texture;

		// ReadPixels copies from RenderTexture.active, which is why texture is made active just
		// before.
		screenTexture.ReadPixels(myRect, 0, 0);
		screenTexture.Apply();    
		Texture2D resized = ScaleTexture(screenTexture,width,height);   
		
		imageData = resized.EncodeToPNG();
		
		RenderTexture.active = null;
		texture.DiscardContents();
		savedPath = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
		System.IO.File.WriteAllBytes(savedPath, imageData);
		// The previous death's snapshot and its texture are released before the new one replaces it.
		if(thumbnail != null){
			Destroy(thumbnail.texture);
			Destroy(thumbnail);
		}
		thumbnail = Sprite.Create(resized,new Rect(0,0,resized.width,resized.height), new Vector2(0.5f,0.5f), 100);
		GameController.instance.hud.ui_Gameover.thumbnail.sprite = thumbnail;

	}
	
	Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) {
		Texture2D result=new Texture2D(targetWidth,targetHeight,source.format,true);
		Color[] rpixels=result.GetPixels(0);
		// The step per target pixel in normalized coordinates reduces to 1/targetWidth; at 400
		// wide it is 0.0025.
		float incX=(1.0f / source.width)*((float)source.width / targetWidth);
		float incY=(1.0f / source.height)*((float)source.height / targetHeight);
		for(int px=0; px<rpixels.Length; px++) {
			// Pixel px maps to column px%targetWidth and row px/targetWidth and is sampled
			// bilinearly; for example, px 401 at width 400 reads (0.0025, 1/targetHeight).
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth), incY*(Mathf.Floor(px/targetWidth)));
		}
		result.SetPixels(rpixels,0);
		result.Apply();
		return result;
	}
}
