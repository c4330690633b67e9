/*
 * Manages screen markers: up to three player indicators in a fixed array, plus one home indicator
 * for a bed. Indicators are instantiated from indicatorPrefab on first need and later reused by
 * reactivating an inactive one. Reset deactivates them rather than destroying them. A bed
 * indicator is added when the map places an object with asset id 838 while MyWorld is true.
 */
using UnityEngine;
using System.Collections;

public class UI_PlayerIndicatorContainer : UI_Panel {
	public Transform myTransform;
    public GameObject mainContainer;
    UI_PlayerIndicator home;
    /// <summary>
    /// With three slots, a fourth player who arrives while all three are active gets no indicator.
    /// </summary>
    UI_PlayerIndicator[] indicators = new UI_PlayerIndicator[3];
	public GameObject indicatorPrefab;
	/// <summary>
	/// One WaitForSeconds instance is reused by _Remove.
	/// </summary>
	WaitForSeconds wait = new WaitForSeconds(2.5f);

	void Start(){
        GameController.instance.map.onObjectPlaced += GameController_instance_map_onObjectPlaced;
    }

    private void GameController_instance_map_onObjectPlaced(Vector2 pos, Objects item, bool load){
        if (item.asset.id == 838 && GameController.instance.multiplayer.MyWorld)
        {
            AddBed(item);
        }
    }

    public void Reset(){
		for (int a = 0; a < indicators.Length; a++) {
            if(indicators[a] != null)indicators[a].MakeActive(false);
        }

        RemoveBed();
    }

    public void AddBed(Objects bed)
    {
        // The home indicator is created once and then retargeted, so only one bed is tracked, and
        // a later bed replaces the earlier target.
        if (home == null)
        {
            GameObject ind = Instantiate(indicatorPrefab);
            ind.transform.SetParent(myTransform, false);
            home = ind.GetComponent<UI_PlayerIndicator>();
        }
        home.MakeActive(true);
        home.target = bed.MyTransform;
        home.bed = true;
        home.targetObject = bed;
        // The frame shows the bed asset's own sprite.
        home.frame.sprite = bed.asset.sprite;
    }

    void RemoveBed()
    {
        if (home != null)
        {
            home.MakeActive(false);
        }
    }

    public void Add(PlayerController player, PhotonPlayer photonPlayer){
		_Add (player, photonPlayer);
	}

	/// <summary>
	/// Slots are scanned in order: the first empty slot gets a new instance, otherwise the first
	/// inactive one is reused. The letter is the first character of the "nickname" property. An
	/// empty or missing nickname makes that line throw, and the catch rethrows with the message
	/// prefixed.
	/// </summary>
	void _Add(PlayerController player, PhotonPlayer photonPlayer){
		if (player == null) {
            return;
        }
		try{
			bool newIndicator = false;
		 	int a = 0;
			for (a = 0; a < indicators.Length; a++) {
				if(indicators[a] == null){
					GameObject ind = Instantiate(indicatorPrefab);
					ind.transform.SetParent(myTransform, false);
					indicators[a] = ind.GetComponent<UI_PlayerIndicator>();
                    indicators[a].photonPlayer = photonPlayer;
					indicators[a].target = player.MyTransform;
                    indicators[a].letter.text = ((string)photonPlayer.customProperties["nickname"]).Substring(0, 1);
                    break;
				}else{
					if(indicators[a] != null && !indicators[a].IsActive){
						indicators[a].MakeActive(true);
                        indicators[a].photonPlayer = photonPlayer;
                        indicators[a].target = player.MyTransform;
                        indicators[a].letter.text = ((string)photonPlayer.customProperties["nickname"]).Substring(0, 1);
                        newIndicator = true;
                        break;
					}
				}
			}		
		}catch(System.Exception e){
			throw new System.Exception("fail to add player indicator " + e.Message);
		}
	}

	public void Remove(PhotonPlayer player){
	}

	/// <summary>
	/// After the 2.5 s wait, it deactivates every indicator whose photonPlayer matches.
	/// </summary>
	IEnumerator _Remove(PhotonPlayer player){
		yield return wait;
		int a = 0;
		while (a < indicators.Length) {
			if(indicators[a].photonPlayer == player){
				indicators[a].MakeActive(false);
			}
			a++;
		}
	}
}
