/*
 * Runs the PVP arena: it hides the arena at start, shows it and plays its music when turned on,
 * and on entering battle moves the player to a random spawn point and locks the camera to the
 * arena's tilemap area. TurnOn must run before EnterBattle, because it collects the spawn points
 * that EnterBattle needs. The battle flag is cleared by player death, Reset and EndBattle, and
 * BattleMode reads it.
 */
using UnityEngine;
using CreativeSpore.SmartColliders;
using CreativeSpore.SuperTilemapEditor;
using CodeStage.AntiCheat.ObscuredTypes;

public class PVPArenaController : MonoBehaviour 
{
    [SerializeField]
    private GameObject spawnPointHolder;
    [SerializeField]
    private Transform waitAreaPosition;
    [SerializeField]
    private GameObject arenaContent;
    [SerializeField]
    private GameObject lightSource;
    [SerializeField]
    private StaticFogController fogController;
    [SerializeField]
    private Music music;
    [SerializeField]
    private Tilemap map;
    private Transform[] spawnpoints;
    private Transform myTransform;
    private bool foginited;
    /// <summary>
    /// Stored as an obscured bool.
    /// </summary>
    private ObscuredBool inPVPBattle;

    void Awake ()
    {
        myTransform = transform;
    }

	// Use this for initialization
	void Start () 
    {
        // Death can only be watched once the player exists, so the subscription waits for
        // onPlayerCreated.
        GameController.instance.onPlayerCreated += Init;
        arenaContent.SetActive(false);
	}

    void Init()
    {
        GameController.instance.player.onPlayerDead += GameController_instance_player_onPlayerDead;
    }

    void GameController_instance_player_onPlayerDead()
    {
        inPVPBattle = false;
    }

    public void Reset(bool turnOff = false)
    {
        inPVPBattle = false;

        // Only a full turn-off unsubscribes from player death and hides the arena; without it just
        // the battle flag is cleared.
        if (turnOff)
        {
            if (GameController.instance.player != null)
            {
                GameController.instance.player.onPlayerDead -= GameController_instance_player_onPlayerDead;
            }
            arenaContent.SetActive(false);
        }
    }

    public void TurnOn()
    {
        arenaContent.SetActive(true);
        GameController.instance.sound.PlayMusic(music);
        if (spawnpoints == null)
        {
            // Collected once and reused on later calls; the array includes the holder itself.
            spawnpoints = spawnPointHolder.GetComponentsInChildren<Transform>();
        }
    }

    public void EnterBattle()
    {
        // Does nothing until TurnOn has collected spawn points.
        if (spawnpoints != null)
        {
            // The fog is initialized once, on the first battle.
            if (!foginited)
            {
                foginited = true;
                fogController.Init(lightSource.transform);
            }

            GameController.instance.sound.PlaySfx(Sfx.summon);
            // The first entry is the holder itself, not a spawn point.
            Vector3 spawn = spawnpoints[Random.Range(1, spawnpoints.Length)].position;

            inPVPBattle = true;
            GameController.instance.player.MyTransform.position = spawn;
            SetCamera();
            GameController.instance.camera.CenterOnMe(spawn);
        }
    }

    public void EndBattle()
    {
        inPVPBattle = false;
    }

    public bool BattleMode
    {
        get
        {
            return inPVPBattle;
        }
    }
    protected void SetCamera()
    {
        // Passes bounds derived from the arena's position and map size: with the arena at (10, 5)
        // and a 20 by 12 map, x runs from 10 to 29.85 and y from 3.5 to 17.
        GameController.instance.camera.SetBounds(myTransform.position.x, myTransform.position.x + map.GridWidth - 0.15f, myTransform.position.y - 1.5f, myTransform.position.y + map.GridHeight);
    }
}
