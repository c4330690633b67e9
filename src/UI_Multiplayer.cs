/*
 * Drives the online lobby screen: picking a server region, connecting, switching between four
 * game-mode tabs and asking the network controller to find or create rooms. A full-screen connect
 * mask (a CanvasGroup) is raised whenever a network request is pending. The lobby-connected,
 * join-failed and disconnected callbacks lower it again. Start subscribes to network controller
 * and GameController events. The panel hides itself when a game starts, and a disconnect sends the
 * player back to the main menu. The PvP choice is saved in PlayerPrefs and broadcast through
 * onPVPToggle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Multiplayer : UI_Panel {

	/// <summary>
	/// Raised while a connect, find or create request is pending. ShowConnectMask and
	/// RemoveConnectMask always switch its alpha and raycast blocking together.
	/// </summary>
	[SerializeField] CanvasGroup connectMask;
	[SerializeField] Toggle pvpToggle;
    [SerializeField] GameObject serverPick;
    [SerializeField] CanvasGroup adventurePanel;
    [SerializeField] CanvasGroup arenaPanel;
    [SerializeField] CanvasGroup dungeonPanel;
    [SerializeField] CanvasGroup pvpArenaPanel;
    /// <summary>
    /// Indexed by position, as filled by the rooms-updated handler: 0 survival and PvP, 1 arena, 2
    /// dungeon, 3 PvP arena. The inspector array needs at least four entries.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] openedGames;
	[SerializeField] TextMeshProUGUI uid;
	/// <summary>
	/// Becomes true only at the end of Start. Until then TogglePVP skips the click sound, so a
	/// toggle change before Start is silent.
	/// </summary>
	bool started;

    /// <summary>
    /// Raised from ShowPanel and TogglePVP with the toggle's current state, true meaning PvP on.
    /// </summary>
    public delegate void OnPVPToggle(bool pvp);
    public event OnPVPToggle onPVPToggle;

	/// <summary>
	/// Called from UI_Panel.Awake, before Start. It hides the container and lowers the mask. It
	/// restores the saved PvP choice (key "pvp", 1 on, default 0) and leaves adventure as the only
	/// visible, clickable tab.
	/// </summary>
	protected override void Setup(){
		base.Setup();
        containerRectTrans.gameObject.SetActive(false);
        RemoveConnectMask ();
        serverPick.SetActive(false);
        pvpToggle.isOn = PlayerPrefs.GetInt("pvp", 0) == 1;
        adventurePanel.alpha = 1;
        adventurePanel.blocksRaycasts = true;
        arenaPanel.alpha = 0;
        arenaPanel.blocksRaycasts = false;
        dungeonPanel.alpha = 0;
        dungeonPanel.blocksRaycasts = false;
        pvpArenaPanel.alpha = 0;
        pvpArenaPanel.blocksRaycasts = false; 
	}
    /// <summary>
    /// Needs GameController.instance and its networkController to exist by Start. The uid label is
    /// filled here and refreshed on each lobby connection.
    /// </summary>
    void Start(){
        GameController.instance.networkController.onDisconnected += GameController_instance_networkController_onDisconnected;
        GameController.instance.networkController.onFailToConnect += GameController_instance_networkController_onFailToConnect;
        GameController.instance.networkController.onConnectedToLobby += GameController_instance_networkController_onConnectedToLobby;
        GameController.instance.networkController.onFailToJoinRoom += GameController_instance_networkController_onFailToJoinRoom;
        GameController.instance.networkController.onRoomsUpdated += GameController_instance_networkController_onRoomsUpdated;
        GameController.instance.onGameStarted += GameController_instance_onGameStarted;
		uid.text = Helpers.UserAidText(GameController.instance.UID, GameController.instance.multiplayer.AccountID);
        started = true;
    }

    private void GameController_instance_onGameStarted(bool host)
    {
        HidePanel();
    }

    /// <summary>
    /// Survival and PvP counts share the first label.
    /// </summary>
    private void GameController_instance_networkController_onRoomsUpdated(int survival, int pvp, int arena, int dungeon, int pvpArena)
    {
        openedGames[0].text = Helpers.SurvivalGames(survival, pvp);
        openedGames[1].text = Helpers.ArenaGames(arena);
        openedGames[2].text = Helpers.DungeonGames(dungeon);
        openedGames[3].text = Helpers.PVPArenaGames(pvpArena);
    }

    /// <summary>
    /// Lowering the mask lets the player choose another room action after a failed join.
    /// </summary>
    void GameController_instance_networkController_onFailToJoinRoom ()
	{
		RemoveConnectMask ();
		GameController.instance.hud.ui_Message.Show (Translations.kUnableToJoinRoom, true);
	}

	void RemoveConnectMask(){
		connectMask.alpha = 0;
		connectMask.blocksRaycasts = false;
	}
	void ShowConnectMask(){
		connectMask.alpha = 1;
		connectMask.blocksRaycasts = true;
	}

	/// <summary>
	/// Ends the connecting state begun in ShowPanel. Character select opens, the panel becomes
	/// interactable again and the mask is lowered.
	/// </summary>
	void GameController_instance_networkController_onConnectedToLobby ()
	{	
		uid.text = Helpers.UserAidText(GameController.instance.UID, GameController.instance.multiplayer.AccountID);
		GameController.instance.hud.ui_CharacterSelect.Show ();
		Interactable (true);
		RemoveConnectMask ();
	}

	void GameController_instance_networkController_onFailToConnect (DisconnectCause error)
	{
		GameController.instance.hud.ui_Message.Show (Translations.kServerNotAvailable, true);
	}

	/// <summary>
	/// Online is set to false before ReturnToMenu runs, so any code it reaches already sees the
	/// offline state.
	/// </summary>
	void GameController_instance_networkController_onDisconnected ()
	{
		GameController.instance.multiplayer.online = false;
		RemoveConnectMask ();
		ReturnToMenu ();
	}
		
	/// <summary>
	/// Only the interactable flag changes; the panel's alpha and raycast blocking stay as they are.
	/// </summary>
	void Interactable(bool enable){
		canvasGroup.interactable = enable;
	}
	/// <summary>
	/// Opening starts in the connecting state: the mask is up and the controls stay disabled until
	/// onConnectedToLobby re-enables them. Listeners receive the current PvP choice each time the
	/// panel opens.
	/// </summary>
	protected override void ShowPanel(){		
		base.ShowPanel ();
        ShowConnectMask ();
        Interactable(false);
        containerRectTrans.gameObject.SetActive(true);
        if (onPVPToggle != null)onPVPToggle(pvpToggle.isOn);
    }

	protected override void HidePanel(){
		base.HidePanel ();
		containerRectTrans.gameObject.SetActive(false);
	}

    /// <summary>
    /// Each of the four tab methods gives one CanvasGroup alpha 1 with raycasts on and hides the
    /// other three, the same pattern Setup uses. Adding a tab means updating every one of them.
    /// </summary>
    public void ShowArena()
    {
        GameController.instance.sound.PlayClick();
        arenaPanel.alpha = 1;
        arenaPanel.blocksRaycasts = true;
        adventurePanel.alpha = 0;
        adventurePanel.blocksRaycasts = false;
        dungeonPanel.alpha = 0;
        dungeonPanel.blocksRaycasts = false;
        pvpArenaPanel.alpha = 0;
        pvpArenaPanel.blocksRaycasts = false;
    }

    public void ShowAdventure()
    {
        GameController.instance.sound.PlayClick();
        adventurePanel.alpha = 1;
        adventurePanel.blocksRaycasts = true;
        arenaPanel.alpha = 0;
        arenaPanel.blocksRaycasts = false;
        dungeonPanel.alpha = 0;
        dungeonPanel.blocksRaycasts = false;
        pvpArenaPanel.alpha = 0;
        pvpArenaPanel.blocksRaycasts = false;
    }

    public void ShowDungeon()
    {
        GameController.instance.sound.PlayClick();
        dungeonPanel.alpha = 1;
        dungeonPanel.blocksRaycasts = true;
        arenaPanel.alpha = 0;
        arenaPanel.blocksRaycasts = false;
        adventurePanel.alpha = 0;
        adventurePanel.blocksRaycasts = false;
        pvpArenaPanel.alpha = 0;
        pvpArenaPanel.blocksRaycasts = false;
    }

    public void ShowPVPArena()
    {
        GameController.instance.sound.PlayClick();
        pvpArenaPanel.alpha = 1;
        pvpArenaPanel.blocksRaycasts = true;
        dungeonPanel.alpha = 0;
        dungeonPanel.blocksRaycasts = false;
        arenaPanel.alpha = 0;
        arenaPanel.blocksRaycasts = false;
        adventurePanel.alpha = 0;
        adventurePanel.blocksRaycasts = false;
    }

    public void Help(){
	}
	public void FriendsList(){
		GameController.instance.hud.ui_Friends.Show();
	}
	/// <summary>
	/// Reads pvpToggle.isOn at call time. It saves the value as 1 or 0 under "pvp", the key Setup
	/// reads back.
	/// </summary>
	public void TogglePVP(){
        if (started)GameController.instance.sound.PlayClick ();
        if (onPVPToggle != null) {
            onPVPToggle(pvpToggle.isOn);
        }
        PlayerPrefs.SetInt("pvp", pvpToggle.isOn ? 1 : 0);
	}
	/// <summary>
	/// Opens the server picker. CustomMultiplayer closes it, and ShowMultiplayer reopens it when
	/// going online is not possible.
	/// </summary>
	public void Multiplayer(){
        serverPick.SetActive(true);
    }

    /// <summary>
    /// The chosen server string is stored under "PUNCloudBestRegion" before ShowMultiplayer, so it
    /// is already saved when networkController.Multiplayer runs.
    /// </summary>
    public void CustomMultiplayer(string server)
    {
        serverPick.SetActive(false);
        GameController.instance.sound.PlayClick();
        PlayerPrefs.SetString("PUNCloudBestRegion", server);
        ShowMultiplayer();
    }

    /// <summary>
    /// When CanOnline is false, the picker reopens instead of connecting, so the player can pick
    /// again.
    /// </summary>
    private void ShowMultiplayer()
    {
        if (GameController.instance.multiplayer.CanOnline)
        {
            ShowPanel();
            GameController.instance.networkController.Multiplayer();
        }
        else
        {
            Multiplayer();
        }
    }

    /// <summary>
    /// The boolean arguments select the mode by position: first survival, second arena, third
    /// dungeon, fourth PvP arena, as the methods below pass them. Each request raises the mask,
    /// which stays up until a join failure, lobby connection or disconnect lowers it.
    /// </summary>
    public void FindGame(){
		GameController.instance.sound.PlayClick ();
        GameController.instance.networkController.FindGame(true);
		ShowConnectMask ();
	}
	public void CreatePrivateGame(){		
		GameController.instance.sound.PlayClick ();
        GameController.instance.networkController.CreatePrivateRoom(true);
		ShowConnectMask ();
	}
	public void CreatePublicGame(){
		GameController.instance.sound.PlayClick ();
        GameController.instance.networkController.CreatePublicRoom(true);
		ShowConnectMask ();
	}

    public void FindArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.FindGame(false, true);
        ShowConnectMask();
    }
    public void CreatePrivateArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePrivateRoom(false, true);
        ShowConnectMask();
    }
    public void CreatePublicArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePublicRoom(false, true);
        ShowConnectMask();
    }

    public void FindDungeonGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.FindGame(false, false, true);
        ShowConnectMask();
    }
    public void CreatePrivateDungeonGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePrivateRoom(false, false, true);
        ShowConnectMask();
    }
    public void CreatePublicDungeonGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePublicRoom(false, false, true);
        ShowConnectMask();
    }

    public void FindPVPArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.FindGame(false, false, false, true);
        ShowConnectMask();
    }
    public void CreatePrivatePVPArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePrivateRoom(false, false, false, true);
        ShowConnectMask();
    }
    public void CreatePublicPVPArenaGame()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.networkController.CreatePublicRoom(false, false, false, true);
        ShowConnectMask();
    }

    /// <summary>
    /// Only Disconnect is called here. The return to the menu happens in the onDisconnected
    /// handler.
    /// </summary>
    public void Menu(){
		GameController.instance.sound.PlayClick ();
        GameController.instance.networkController.Disconnect();
    }
	void ReturnToMenu(){
		HidePanel ();
		GameController.instance.ReturnToMenu ();
	}
}
