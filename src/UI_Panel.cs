/*
 * Base for show/hide panels. Awake builds the closed and open anchored positions from the
 * container's current position, replacing only y. It then calls the virtual Setup for subclasses.
 * Show and Close act only on a state change, while TogglePanel flips it. ShowPanel and HidePanel
 * set shown, play a sound and, if enabled, switch the CanvasGroup and slide the container.
 * HidePanel also raises onClosed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Panel : MonoBehaviour {

	public delegate void OnClosed();
	public event OnClosed onClosed;

	[SerializeField] protected RectTransform containerRectTrans;
	[SerializeField] protected CanvasGroup canvasGroup;
	public bool useCanvas;

	/// <summary>
	/// With the defaults, a container at (20, 0) gives closed (20, 1) and open (20, 5).
	/// </summary>
	protected Vector2 panelOpenedPos;
	protected Vector2 panelClosedPos;

	[SerializeField] bool animateToggle; //usado com o painel que tem animacao de abrir e fechar
	[SerializeField] bool shown;
    public bool sound = true;


	[SerializeField] int PANEL_OPEN_Y = 5;
	[SerializeField] int PANEL_CLOSE_Y = 1;

	void Awake(){
		panelClosedPos = containerRectTrans.anchoredPosition;
		panelClosedPos.y = PANEL_CLOSE_Y;
		panelOpenedPos = panelClosedPos;
		panelOpenedPos.y = PANEL_OPEN_Y;
		Setup ();
	}

	protected virtual void Setup(){
		
	}
		
	public bool Active{
		get{ return shown; }
	}

	public void TogglePanel(){
		if (shown) {
			HidePanel ();
		} else {
			ShowPanel ();
		}
	}
	public void Show(){
		if(!shown)
			ShowPanel ();
	}
	public void Close(){
		if(shown)
			HidePanel ();
	}
	protected void CanvasOn(bool on = true){
		if (on) {
			canvasGroup.alpha = 1;
			canvasGroup.blocksRaycasts = true;
		} else {
			canvasGroup.alpha = 0;
			canvasGroup.blocksRaycasts = false;
		}
	}

	protected virtual void ShowPanel(){
		shown = true;
        if (sound) GameController.instance.sound.PlaySfx (Sfx.inventoryToggle);
        if (useCanvas) {
			CanvasOn ();
		}
		if (animateToggle) {
			containerRectTrans.DOAnchorPos (panelOpenedPos, .25f);
		}
	}

	protected virtual void HidePanel(){
		shown = false;
        if (sound) GameController.instance.sound.PlaySfx (Sfx.inventoryToggle);
        if (animateToggle) {
			containerRectTrans.DOAnchorPos (panelClosedPos, .25f);
		}
		if(useCanvas){
			CanvasOn (false);
		}
		// Fires on every hide, including direct HidePanel calls from subclasses, not just on
		// Close.
		if (onClosed != null)
			onClosed ();
	}
}
