/*
 * Edge-of-screen marker pointing from the local player toward a target transform. Every half
 * second, Update compares the target's world offset with margins xM and yM. On an axis outside its
 * margin, the marker snaps to that edge. On an axis within its margin, it slides along the edge
 * following the normalised direction. When both axes are within, the frame and letter fade out. In
 * bed mode, the frame hides while the target object is not Alive.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerIndicator : MonoBehaviour {
	
	public Transform target;
	public Image frame;
	public Text letter;
    public PhotonPlayer photonPlayer;
    public Objects targetObject;
    public bool bed;
	private RectTransform myTransform;
	float x, y;
	Vector2 pos, posNormalize;
	bool hidden;
	float interval;

	[SerializeField] float xM = 10;
	[SerializeField] float yM = 5;

	void Start(){
		myTransform = GetComponent<RectTransform> ();
		// Half the canvas size minus 17, so a position of ±1 lands 17 units inside the canvas
		// edge.
		x = GameController.instance.hud.canvasRect.sizeDelta.x / 2 - 17;
		y = GameController.instance.hud.canvasRect.sizeDelta.y / 2 - 17;
		frame.enabled = true;
		letter.enabled = true;
	}

	void Update(){
        // The bed check runs before the target check, so a dead bed returns early with only the
        // frame hidden.
        if (bed) {
            if (!targetObject.Alive) {
                frame.enabled = false;
                return;
            } else {
                if (!frame.enabled){
                    frame.enabled = true;
                }
            }
        }

        // Deactivating stops Update until MakeActive(true) is called.
        if (target == null){
			MakeActive(false);
			return;
		}
        if (!GameController.instance.player){
            return;
        }
        interval += Time.deltaTime;
        if (interval < .5f)
        {
            return;
        }
        interval = 0f;
		Vector2 posClose;
       	// The Vector2 conversion keeps only x and y of the world difference.
       	posClose = target.position - GameController.instance.player.myTransform.position;
        bool withinX = false, withinY = false;
		if (posClose.x < -xM) {
			pos.x = -1;
		}else if(posClose.x > xM){
			pos.x = 1;
		}else{
			withinX = true;
		}

		if (posClose.y < -yM) {
			pos.y = -1;
		}else if(posClose.y > yM){
			pos.y = 1;
		}else{
			if (withinX) {
				frame.DOFade (0, .15f);
				letter.DOFade (0, .15f);
				hidden = true;
				return;
			}
			withinY = true;
		}
			
		// Example: offset (4, 20) with xM 10 and yM 5. y is past its margin, so pos.y = 1. x is
		// within, and normalised x ≈ 0.196 times 2.5 gives about 0.49, later scaled by this.x.
		if (withinX || withinY) {
			posNormalize = posClose.normalized;
			if (withinX) {
				pos.x = posNormalize.x * 2.5f;
				if (pos.x < -1) {
					pos.x = -1;
				} else if (pos.x > 1) {
					pos.x = 1;
				}
			} 
			if (withinY) {
				pos.y = posNormalize.y * 2.5f;
				if (pos.y < -1) {
					pos.y = -1;
				} else if (pos.y > 1) {
					pos.y = 1;
				}
			}
		}

		// hidden is set only by the fade-out branch, so the fade-in runs once when the target
		// leaves the margins.
		if (hidden) {
			hidden = false;
			frame.DOFade (1, .15f);
			letter.DOFade (1, .15f);
		}
		pos.x *= this.x;
		pos.y *= this.y;
    	myTransform.DOAnchorPos (pos, .25f);
	}

	public void MakeActive(bool active){
		gameObject.SetActive (active);
	}

	public bool IsActive{
		get{ return gameObject.activeInHierarchy; }
	}
}
