using System.Collections.Generic;
using UnityEngine;
using System;
using MovementEffects;

/**
 * This script let you manage a fog of war
 * registering visibility to objects in the scene.
**/
public class StaticFogController : MonoBehaviour {
	/// <summary>
	/// Texture is square, _textureSize pixels per side; the sprite is created with this as
	/// pixels-per-unit, so the fog quad spans one world unit at the transform's scale.
	/// </summary>
	[SerializeField] private int _textureSize = 256; 	// Spatial resolution.
	/// <summary>
	/// Multiplier from a revealer's local position to pixel coordinates; a local position of (10,
	/// 4) with 2 lands at pixel (20, 8).
	/// </summary>
	[SerializeField] private int _fovSize = 2;        	//  grid size in world units

	[SerializeField] private Color _fogOfWarColor;

	private Texture2D _texture;     					// Final coloring is applied to the texture.
	private Color[] _pixels;        					// This array represent a 2D table and it is
                                					// used to manipulate pixels coloring
                                					
	private List<Transform> _revealers;   				// List of Player registration 

	private SpriteRenderer sprite;						// Sprite component
	
	private Transform myTransform;

	private static StaticFogController _instance;
	public static StaticFogController Instance {
		get { return _instance; }
	}
	
	private Vector2 pixelPosition;
		
	private GameController gc;

	private bool fovOn;

	private Vector2 lastPlayerPosition = Vector2.zero;

	private void Awake(){
		// Last instance to wake becomes the shared one; a second fog layer would replace it.
		_instance = this;
		
		myTransform = transform;
		
		var myRenderer = GetComponent<Renderer>();
		Material mymaterial = null;

		if (myRenderer != null)
			mymaterial = myRenderer.material;

		// Point filtering and clamp keep each fog cell a hard square and stop the edges from
		// sampling the opposite side.
		_texture = new Texture2D(_textureSize, _textureSize, TextureFormat.RGBA32, false);
		_texture.wrapMode=TextureWrapMode.Clamp;
		_texture.filterMode = FilterMode.Point;
		
		//Cache pixels
		_pixels = _texture.GetPixels();
		ClearPixels();

		// Throws if no Renderer is found, since mymaterial stays null in that case.
		mymaterial.mainTexture = _texture;

		var fullSprite = new Rect(0f, 0f, _texture.width, _texture.height);
		sprite = GetComponent<SpriteRenderer>();
		// Pivot at the centre, and pixels per unit equal to the texture size, so the sprite is one
		// unit across before scaling.
		sprite.sprite = Sprite.Create(_texture, fullSprite, new Vector2(0.5f, 0.5f), _textureSize);
		
		ClearPixels();
		_texture.SetPixels(_pixels);
		_texture.Apply(false);
		
	}
	
	void Start(){
		gc = GameController.instance;
		_revealers = new List<Transform>();
	}

	void RegisterRevealer(Transform obj) {
		if (!_revealers.Contains(obj)) {
			_revealers.Add(obj);
			
			// Revealing on registration lets a new revealer show without waiting for the next
			// UpdateFov.
			pixelPosition = obj.localPosition * _fovSize;
			
			CreateCircle((int)pixelPosition.x,(int)pixelPosition.y, LightRadius);
		}
	}
	
	/// <summary>
	/// Radius in pixels of the revealed diamond around each revealer.
	/// </summary>
	int LightRadius {
		get { return 9; }
	}

	void RemoveRevealer(Transform obj) {
		if (_revealers.Contains(obj)) {
			_revealers.Remove(obj);
			
			pixelPosition = obj.localPosition * _fovSize;
			
			ClearLastPosition(pixelPosition, LightRadius);
		}
	}

	public void Reset() {
		for (int i = 0; i < _revealers.Count; i++) {
			_revealers.Clear();
		}
	}

	public void Init(Transform objs) {
		Reset();
		for (int i = 0; i < objs.childCount; i++) {
			RegisterRevealer(objs.GetChild(i));
		}
		UpdateFov();
	}
	
	// Sets every pixel to a FogColor
	void ClearPixels() {
		for (int i = 0; i < _pixels.Length; i++) {
			_pixels[i] = _fogOfWarColor;
		}
	}
	
	void ClearLastPosition (Vector2 lastPosition, int radius) {
		// A revealer at the exact origin is treated as having no previous position and its fog is
		// not restored.
		if (lastPosition == Vector2.zero) {
			return;
		}
		
		int origX = (int)lastPosition.x;
		int origY = (int)lastPosition.y;

		int minX = origX - radius;
		int maxX = origX + radius;

		int minY = origY - radius;
		int maxY = origY + radius;

		for (int y = minY; y <= maxY; y ++) {
			for (int x = minX; x <= maxX; x ++) {
				// Row-major index; x past the row edge wraps into the neighbouring row rather than
				// being skipped, and indexes past the end are dropped by the catch below.
				int cur = _textureSize * y + x;
				if (cur < 0) {
					continue;
				}
	
				try {
					_pixels[cur] = _fogOfWarColor;
				}catch (System.IndexOutOfRangeException) {
					continue;
				}
			}
		}
	}

	void UpdateFov() {
		// A destroyed revealer Transform is skipped, so the others still update the texture.
		try {
			// The whole texture is re-fogged first, so the areas that moved revealers left are
			// restored and overlapping revealers are not erased by a later clear.
			ClearPixels();

			for (int i = 0; i < _revealers.Count; i++) {
				if (_revealers[i] == null)
					continue;
				// Calculates units position relative to our visual world
				pixelPosition = _revealers[i].localPosition * _fovSize;

				// Sets alphas according to circle grade from
				// current position
				CreateCircle((int)pixelPosition.x, (int)pixelPosition.y, LightRadius);
			}

			// Set and apply the modified Pixels
			_texture.SetPixels(_pixels);
			_texture.Apply(false);
		}catch(NullReferenceException) {
		}
	}
	
	/// <summary>
	/// Alpha removed per ring step; with radius 9 the centre loses 0.075 * 10 = 0.75 of alpha.
	/// </summary>
	float FovStep {
		get { return 0.075f; }
	}

	/// <summary>
	/// Carves a diamond of lowered alpha centred on the origin, strongest at the centre and fading
	/// towards the radius; alpha is subtracted from the current pixel, so overlapping revealers
	/// darken the hole further.
	/// </summary>
	void CreateCircle (int originX, int originY, int radius) {
		Color newC = _fogOfWarColor;
		
		//Calculate limit coordinates of create the circle
		int minX = originX - radius;
		int maxX = originX + radius;
		int minY = originY - radius;
		int maxY = originY + radius;

		var newMinX = originX;
		var newMaxX = originX;
		// Running ring counter for the off-axis pixels of one row; it climbs while moving right
		// towards the centre and falls after it.
		int subtractCounter = -1;

		for (int y = minY; y <= maxY; y++) {
			for (int x = minX; x <= maxX; x++) {
				
				int cur = _textureSize * y + x;
				if (cur >= _pixels.Length || cur < 0) 
					continue;

				newC = _pixels [cur];
				if (x == originX || y == originY) {
					if (y == originY){ // starting point
						
						var v = x-originX;
						
						if (v > 0)
							v *= -1;
						
						// Distance from the row's far end: vv is radius + 1 at the centre and 1 at
						// the tips, e.g. 10 and 1 for radius 9.
						var vv = v + radius +1;
						newC.a -= FovStep*vv;
					}else {
						newC.a = newC.a - FovStep * (subtractCounter+1) - FovStep;
					}

					_pixels [cur] = newC;
				}else{
					float additionalStep = 0;

					if (x < originX) {
						if (x < newMinX) continue;
						subtractCounter++;
					} else if (x > originX) {
						if (x > newMaxX) continue;
						subtractCounter--;
						additionalStep = FovStep;
					}
					newC.a = newC.a - FovStep * subtractCounter - FovStep - additionalStep;
					_pixels [cur] = newC;
				}
			}

			// Rows above the centre widen the diamond by one pixel each side and rows from the
			// centre on narrow it, giving the diamond shape.
			if (y < originY) {
				newMinX--;
				newMaxX++;
			}else if (y >= originY) {
				newMinX++;
				newMaxX--;
			}
		}
	}

	IEnumerator<float> _ColorLerp(Color color, bool enable) {
		var times = 0;
		while (times < 50) {
			yield return Timing.WaitForSeconds(0.025f);
			if (gc.IsPlaying()) {
				times++;
				// Each step covers an equal share of what is left, so the 50th lands on the colour
				// whatever the frame rate.
				_fogOfWarColor = Color.Lerp (_fogOfWarColor, color, 1f / (51 - times));
				UpdateFov ();
			}
		}
		// Visibility changes only after the fade, so hiding happens once the colour is done.
		sprite.enabled = enable;
	}
	
	IEnumerator<float> _ColorLerpQuick(Color color, bool enable) {
		var times = 0;

		// Showing happens before the fade so the colour change is visible; hiding waits until
		// after it.
		if (enable) {
			sprite.enabled = enable;
		}

		while (times < 15) {
			yield return Timing.WaitForSeconds(0.025f);
			if (gc.IsPlaying()) {
				times++;
				_fogOfWarColor = Color.Lerp (_fogOfWarColor, color, Time.deltaTime * 15);
				UpdateFov ();
			}
		}
		sprite.enabled = enable;
	}

	void FovChange(bool instant, Color color, bool enable) {
		if (!gc.IsPlaying())
			return;
		
		if (instant) {
			// Both fades share the "Color" tag so only one runs at a time and a new request
			// cancels the old one.
			Timing.KillCoroutines ("Color");
			Timing.RunCoroutine (_ColorLerpQuick (color, enable), "Color");
		} else {
			// Slow fades are applied only on floor 0; other floors keep their current fog.
			if (gc.map.CurrentFloor != 0)
				return;

			Timing.KillCoroutines ("Color");
			Timing.RunCoroutine (_ColorLerp (color, enable), "Color");
		}
	}
}
