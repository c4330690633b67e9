/*
 * Keeps the chosen hair index, face index and name for the current save slot. Start hooks the
 * creation UI's buttons to the step, random and create handlers. Each of these updates an index
 * and hands the matching PlayerAsset entry back through the UI's callback so the preview can
 * redraw. Create writes all four values under one slot path and raises onCharacterCreated. Init
 * later reads them back from the same path, and the read-only properties expose the result.
 */
using UnityEngine;

/// <summary>
/// Drives UI_CharacterCreate: steps through the PlayerAsset hair and faces, takes the name and
/// writes the new character into the chosen save slot (tags chHair, chFace, chName and snum, the
/// slot number the cloud restore sorts by). Init reads the same tags back for the loaders.
/// </summary>
public class CharacterCreator : MonoBehaviour {

    /// <summary>
    /// Raised once per successful Create, after the values are saved and the creation UI is closed.
    /// </summary>
    public delegate void OnCharacterCreated();
    public event OnCharacterCreated onCharacterCreated;

    public PlayerAsset playerAsset;

    private int currentHair;
    private int currentFace;
    private string charName = string.Empty;

    const string kHairTag = "&tag=chHair";
    const string kFaceTag = "&tag=chFace";
    const string kNameTag = "&tag=chName";
    const string kSlotTag = "&tag=snum";

    /// <summary>
    /// Assumes GameController and its HUD already exist when Start runs; the handlers stay
    /// subscribed for the object's lifetime.
    /// </summary>
    void Start() {
        UI_CharacterCreate ui = GameController.instance.hud.ui_CharacterCreate;
        ui.onNextHair += NextHair;
        ui.onPrevHair += PrevHair;
        ui.onNextFace += NextFace;
        ui.onPrevFace += PrevFace;
        ui.onRandom += RandomLook;
        ui.onCreate += Create;
    }

    void NextHair(UI_CharacterCreate.SetHairCallback callback) {
        currentHair = Step(currentHair, 1, playerAsset.hair.Length);
        callback(playerAsset.hair[currentHair]);
    }

    void PrevHair(UI_CharacterCreate.SetHairCallback callback) {
        currentHair = Step(currentHair, -1, playerAsset.hair.Length);
        callback(playerAsset.hair[currentHair]);
    }

    void NextFace(UI_CharacterCreate.SetFaceCallback callback) {
        currentFace = Step(currentFace, 1, playerAsset.face.Length);
        callback(playerAsset.face[currentFace]);
    }

    void PrevFace(UI_CharacterCreate.SetFaceCallback callback) {
        currentFace = Step(currentFace, -1, playerAsset.face.Length);
        callback(playerAsset.face[currentFace]);
    }

    void RandomLook(UI_CharacterCreate.SetFaceCallback faceCallback, UI_CharacterCreate.SetHairCallback hairCallback) {
        // Unity's integer Random.Range excludes its upper bound, so both indices are valid
        // whenever the arrays are non-empty.
        currentFace = Random.Range(0, playerAsset.face.Length);
        currentHair = Random.Range(0, playerAsset.hair.Length);
        faceCallback(playerAsset.face[currentFace]);
        hairCallback(playerAsset.hair[currentHair]);
    }

    /// <summary>
    /// Wraps an index around the array. With four entries, Prev from 0 gives (0 - 1 + 4) % 4 = 3
    /// and Next from 3 gives (3 + 1 + 4) % 4 = 0. Adding length keeps the sum non-negative for dir
    /// = -1. An empty array makes the modulo throw.
    /// </summary>
    int Step(int value, int dir, int length) {
        return (value + dir + length) % length;
    }

    void Create(string name) {
        // Whitespace-only names trim to empty and are rejected with a message, leaving the save
        // untouched.
        name = name == null ? string.Empty : name.Trim();
        if (name.Length == 0) {
            GameController.instance.hud.ui_Message.Show(Translations.kTooShort, true);
            return;
        }
        GameController.instance.sound.PlayClick();
        charName = name;
        string path = GameController.instance.SlotSavePath;
        ES2.Save(currentHair, path + kHairTag);
        ES2.Save(currentFace, path + kFaceTag);
        ES2.Save(charName, path + kNameTag);
        ES2.Save(GameController.instance.gameSlot, path + kSlotTag);
        GameController.instance.hud.ui_CharacterCreate.Close();
        if (onCharacterCreated != null) {
            onCharacterCreated();
        }
    }

    /// <summary>
    /// Loads the current slot's look and name; a slot without them gets the first hair and face.
    /// </summary>
    public void Init() {
        string path = GameController.instance.SlotSavePath;
        currentHair = ES2.Exists(path + kHairTag) ? ES2.Load<int>(path + kHairTag) : 0;
        currentFace = ES2.Exists(path + kFaceTag) ? ES2.Load<int>(path + kFaceTag) : 0;
        charName = ES2.Exists(path + kNameTag) ? ES2.Load<string>(path + kNameTag) : string.Empty;
        // Stored indices that no longer fit the asset arrays fall back to the first entry, so
        // FaceSprite and HairSprite index within the arrays.
        if (currentHair < 0 || currentHair >= playerAsset.hair.Length) currentHair = 0;
        if (currentFace < 0 || currentFace >= playerAsset.face.Length) currentFace = 0;
    }

    public int CurrentHair { get { return currentHair; } }
    public int CurrentFace { get { return currentFace; } }
    public string CharName { get { return charName; } }
    public Sprite FaceSprite { get { return playerAsset.face[currentFace]; } }
    public Sprite HairSprite { get { return playerAsset.hair[currentHair].sprite; } }
}
