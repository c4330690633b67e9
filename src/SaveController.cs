/*
 * Backs up the local ES2 save files in two ways. It uploads raw bytes per account to a web
 * endpoint through ES2Web, and it writes Google Play Games saved games, which can also be read
 * back to restore local files or be deleted. Cloud writes run as a chain: the global file goes
 * first, and each successful commit opens the next existing slot. Cloud reads open four saved
 * games at once and count completions in a shared counter, which a timeout coroutine watches
 * before raising doneLoadingFromCloud.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class SaveController : MonoBehaviour
{
	public delegate void DoneLoadingFromCloud();
	public event DoneLoadingFromCloud doneLoadingFromCloud;
	/// <summary>
	/// Set in Awake to the latest instance; the property returns null before that.
	/// </summary>
	private static SaveController _instance;
	public static SaveController instance { get { return _instance; } }
	/// <summary>
	/// Cleared for 60 seconds after each SaveToCloud attempt, blocking further cloud writes during
	/// that time.
	/// </summary>
	private bool canSave = true;

	/// <summary>
	/// Outstanding cloud read requests; each of the four requests decrements it once, whether it
	/// fails or succeeds.
	/// </summary>
	private int loading = 4;

	void Awake ()
	{
		_instance = this;
	}

	void Start ()
	{
		// Each lobby connection uploads the raw slot files and the global file.
		GameController.instance.networkController.onConnectedToLobby += SaveAllDada;
	}

	void SaveAllDada ()
	{
		SaveSlot1 ();
		SaveSlot2 ();
		SaveSlot3 ();
		SaveData ();

	}

	/// <summary>
	/// A slot of -1, or any slot outside 0 to 2, uploads all three full slot files; the global file
	/// is always uploaded afterwards.
	/// </summary>
	public void SaveFullData (int slot = -1)
	{
		if (slot == -1) {
			SaveSlot1 (true);
			SaveSlot2 (true);
			SaveSlot3 (true);
		} else {
			switch (slot) {
			case 0:
				SaveSlot1 (true);
				break;

			case 1:
				SaveSlot2 (true);
				break;

			case 2:
				SaveSlot3 (true);
				break;

			default:
				SaveSlot1 (true);
				SaveSlot2 (true);
				SaveSlot3 (true);
				break;
			}
		}
		SaveData ();
	}

	#region Slot Save
	/// <summary>
	/// Full uploads read kSavePath under the "_S1F" suffix and regular ones read kSavePath_Raw
	/// under "_S1". A missing local file skips the upload, and the other slots follow the same
	/// pattern.
	/// </summary>
	void SaveSlot1 (bool full = false)
	{
		if (full) {
			if (ES2.Exists (Definitions.kSavePath)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S1F", Definitions.kSavePath));
			}
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S1", Definitions.kSavePath_Raw));
			}
		}
	}

	void SaveSlot2 (bool full = false)
	{
		if (full) {
			if (ES2.Exists (Definitions.kSavePath_2)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S2F", Definitions.kSavePath_2));
			}
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw2)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S2", Definitions.kSavePath_Raw2));
			}
		}
	}

	void SaveSlot3 (bool full = false)
	{
		if (full) {
			if (ES2.Exists (Definitions.kSavePath_3)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S3F", Definitions.kSavePath_3));
			}
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw3)) {
				StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S3", Definitions.kSavePath_Raw3));
			}
		}
	}

	void SaveData ()
	{
		if (ES2.Exists (Definitions.kSavePath_g)) {
			StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_SG", Definitions.kSavePath_g));
		}
	}
	#endregion

	/// <summary>
	/// Each call runs as its own coroutine, so several uploads may be in flight together. The
	/// remote file name combines the account id and the suffix, and an error is only logged.
	/// </summary>
	IEnumerator SaveData (string file, string path)
	{
		ES2Web web = new ES2Web ("https://game-saves.example/app/PSG3/PSG3V.php");
		web.settings.encrypt = true;
		web.settings.encryptionType = ES2Settings.EncryptionType.Obfuscate;
		web.settings.encryptionPassword = "YOUR_ENCRYPTION_PASSWORD";
		web.settings.webPassword = "YOUR_WEB_PASSWORD";
		web.settings.webUsername = "YOUR_WEB_USERNAME";
		web.settings.webFilename = file;
		web.settings.tag = GameController.instance.multiplayer.AccountID;
		yield return StartCoroutine (web.UploadRaw (ES2.LoadRaw (path)));
		if (web.isError)
			MyAnalytics.LogFail ("FULL SAVE", "Fail");
	}

	void LoadAndSaveToCloud (string file)
	{
		if (Social.localUser.authenticated) {
			ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
			gameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadAndSaveToCloudCallback);
		}
	}

	/// <summary>
	/// A failed open ends the write chain silently.
	/// </summary>
	void LoadAndSaveToCloudCallback (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success) {
			WriteSave (game);
		} else {
			return;
		}
	}

	/// <summary>
	/// Played time and description are set on every commit; a file name other than the four known
	/// ones commits nothing and ends the chain.
	/// </summary>
	void WriteSave (ISavedGameMetadata save)
	{
		ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();
		builder = builder.WithUpdatedPlayedTime (TimeSpan.FromSeconds (1)).WithUpdatedDescription ("Pixel Survival Game 3");
		SavedGameMetadataUpdate updatedMetadata = builder.Build ();	

		if (save.Filename == "slot1") {
			byte[] data = ES2.LoadRaw (Definitions.kSavePath);
			gameClient.CommitUpdate (save, updatedMetadata, data, OnSavedGameWritten);
		} else if (save.Filename == "slot2") {
			byte[] data = ES2.LoadRaw (Definitions.kSavePath_2);
			gameClient.CommitUpdate (save, updatedMetadata, data, OnSavedGameWritten);
		} else if (save.Filename == "slot3") {
			byte[] data = ES2.LoadRaw (Definitions.kSavePath_3);
			gameClient.CommitUpdate (save, updatedMetadata, data, OnSavedGameWritten);
		} else if (save.Filename == "psg3") {
			byte[] data = ES2.LoadRaw (Definitions.kSavePath_g);
			gameClient.CommitUpdate (save, updatedMetadata, data, OnSavedGameWritten);
		}
	}

	/// <summary>
	/// The cooldown starts before the Google id check, so a mismatch also blocks retries for 60
	/// seconds.
	/// </summary>
	public void SaveToCloud ()
	{
		if(FController.Instance.AnyHacker)
			return;

		if (Social.localUser.authenticated && canSave) {
			Timing.RunCoroutine (_SaveBreak ());
			if (SocialController.instance.ValidateGoogleId) {
				if (ES2.Exists (Definitions.kSavePath_g)) {
					LoadAndSaveToCloud ("psg3");
				}
			} else {
				FController.Instance.GoogleIdNotTheSame ();
			}
		}
	}

	IEnumerator<float> _SaveBreak ()
	{
		canSave = false;
		yield return Timing.WaitForSeconds (60);
		canSave = true;
	}

	/// <summary>
	/// After a failure the exception stops the chain. Otherwise the next write depends on the file
	/// just written: psg3 leads to the first existing slot, slot1 to slot2 or else slot3, slot2 to
	/// slot3, and slot3 ends it.
	/// </summary>
	void OnSavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success) {
			MyAnalytics.LogClick ("CloudSaved", "Cloud");
		} else {
			MyAnalytics.LogClick ("CloudSavedFail", "Cloud");
			throw new Exception ("Cloud Save Failed");
		}

		if (game.Filename == "slot1") {
			if (ES2.Exists (Definitions.kSavePath_2)) {
				LoadAndSaveToCloud ("slot2");
			} else if (ES2.Exists (Definitions.kSavePath_3)) {
				LoadAndSaveToCloud ("slot3");
			}
		} else if (game.Filename == "slot2") {
			if (ES2.Exists (Definitions.kSavePath_3)) {
				LoadAndSaveToCloud ("slot3");
			}
		} else if (game.Filename == "slot3") {
			// DO NOTHING 

		} else if (game.Filename == "psg3") {
			if (ES2.Exists (Definitions.kSavePath)) {
				LoadAndSaveToCloud ("slot1");
			} else if (ES2.Exists (Definitions.kSavePath_2)) {
				LoadAndSaveToCloud ("slot2");
			} else if (ES2.Exists (Definitions.kSavePath_3)) {
				LoadAndSaveToCloud ("slot3");
			}
		}
	}

	/// <summary>
	/// Every path raises doneLoadingFromCloud once: at once when flagged or not signed in,
	/// otherwise from the wait coroutine.
	/// </summary>
	public void LoadSaveMetaDataAndRestore ()
	{
		if(FController.Instance.AnyHacker)
		{
			if(doneLoadingFromCloud != null)
				doneLoadingFromCloud();
			return;
		}

		if (Social.localUser.authenticated) {
			Timing.RunCoroutine(_LoadingFromCloud());
			LoadSlotData ("slot1");
			LoadSlotData ("slot2");
			LoadSlotData ("slot3");
			LoadSlotData ("psg3");
		} else {
			if(doneLoadingFromCloud != null)
				doneLoadingFromCloud();
		}
	}

	/// <summary>
	/// Polls once a second for up to 10 seconds, then raises the event whether or not all four
	/// reads finished.
	/// </summary>
	IEnumerator<float> _LoadingFromCloud ()
	{
		loading = 4;
		int wait = 10;
		while(loading > 0 && wait > 0)
		{
			yield return Timing.WaitForSeconds(1);
			if(loading == 0)
			{
				break;
			}
			wait--;
		}

		if(doneLoadingFromCloud != null)
			doneLoadingFromCloud();
	}

	void LoadSlotData (string file)
	{
		ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
		gameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataAndRestoreCallback);
	}

	void LoadSaveMetaDataAndRestoreCallback (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success) {
			LoadGameData (game);
		} else {
			loading--;
			return;
		}
	}

	void LoadGameData (ISavedGameMetadata metaData)
	{
		ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
		gameClient.ReadBinaryData (metaData, OnSavedSlotDataRead);
	}

	/// <summary>
	/// The counter drops before the empty check, so empty data still counts as done.
	/// </summary>
	void OnSavedSlotDataRead (SavedGameRequestStatus status, byte[] data)
	{
		loading--;
		if (data == null || data.Length < 1)
			return;

		if (status == SavedGameRequestStatus.Success) {
			// The data is staged in kTmp so its tags can be inspected. A "snum" tag marks a slot
			// file, routed by its number 0, 1 or 2 (other numbers are dropped); otherwise a
			// "firstg" tag marks the global file.
			ES2.SaveRaw (data, Definitions.kTmp);
			if (ES2.Exists (Definitions.kTmp + "&tag=snum")) {
				int slot = ES2.Load<int> (Definitions.kTmp + "&tag=snum");
				switch (slot) {
				case 0:
					ES2.SaveRaw (data, Definitions.kSavePath);
					break;
				
				case 1:
					ES2.SaveRaw (data, Definitions.kSavePath_2);
					break;
				
				case 2:
					ES2.SaveRaw (data, Definitions.kSavePath_3);
					break;
				}
			} else {
				ES2.SaveRaw (data, Definitions.kTmp2);
				if (ES2.Exists (Definitions.kTmp2 + "&tag=firstg")) {
					ES2.SaveRaw (data, Definitions.kSavePath_g);
					if(ES2.Exists(Definitions.kSavePath_g + "&tag=uuui"))
						GameController.instance.SetUID(ES2.Load<string>(Definitions.kSavePath_g + "&tag=uuui"));
					// The global file has already been replaced, so reloading here applies the
					// restored multiplayer and diamond data.
					GameController.instance.multiplayer.Load();
					GameController.instance.diamond.Load();
					// Restore counter: stored as 1 on the first restore, otherwise incremented, so
					// 2 becomes 3.
					int rescue = 1;
					if(ES2.Exists(Definitions.kSavePath_g + "&tag=resc"))
					{
						rescue = ES2.Load<int>(Definitions.kSavePath_g + "&tag=resc");
						rescue++;
					}
					ES2.Save(rescue, Definitions.kSavePath_g + "&tag=resc");
					StartCoroutine(Restored());
				}
			}
			ES2.Delete (Definitions.kTmp);
		} else {
			MyAnalytics.LogClick ("CloudLoadFail", "Cloud");
		}
	}

	/// <summary>
	/// Posts the account id and UID to the restore endpoint; the response is not used.
	/// </summary>
	IEnumerator Restored ()
	{
		string myUrl = "https://game-saves.example/app/PSG3/PSG3Restored.php";
		WWWForm form = new WWWForm ();
		form.AddField ("aid", GameController.instance.multiplayer.AccountID);
		form.AddField ("uid", GameController.instance.UID);
		WWW hs_get = new WWW (myUrl, form);
		yield return hs_get;
		if (hs_get.error != null) {
			yield return null;
		} else {
			if (hs_get.text.Length > 0 && hs_get.text != string.Empty) {
				yield return null;
			} else {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Requires sign-in; each of the four saved games is opened and deleted on success, and
	/// failures are ignored.
	/// </summary>
	public void DeleteSaves ()
	{
		if (Social.localUser.authenticated) {
			DeleteSlotData ("slot1");
			DeleteSlotData ("slot2");
			DeleteSlotData ("slot3");
			DeleteSlotData ("psg3");
		}
	}

	void DeleteSlotData (string file)
	{
		ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
		gameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataAndDelete);
	}

	void LoadSaveMetaDataAndDelete (SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success) {
			PlayGamesPlatform.Instance.SavedGame.Delete (game);
		} else {
			return;
		}
	}
}
