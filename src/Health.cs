/*
 * Tracks a networked player's health and runs its death sequence on the owning client. Health
 * values are SyncVars changed on the server through commands, and their hooks clamp current health
 * to the maximum and mirror both values into the slider. After the three-second spawn grace set by
 * Delay, the local player's Update watches for health at or below zero. It then plays an explosion
 * and runs DeathChromaticAbberation, which hides the player and starts WaitToDestroy to show the
 * death screen and roll a reward percentage. A rewarded ad's result then rewrites the stored
 * credits before ExitToLobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityStandardAssets.ImageEffects;

public class Health : NetworkBehaviour
{
	public Slider healthBar;
	[SyncVar(hook = "OnChangeMaxHealth")]
	public float maxHealth;
	[SyncVar(hook = "OnChangeCurrentHealth")]
	public float currentHealth;
	public bool delayed;
	public GameObject explosionSquare;
	public AudioSource explosion;
	private Color color;
	private bool dead;
	private GameObject pauseMenu;

    private float clientVersionCode = 1.17f;

    void Start() {
        // Compared by exact float equality with the scene's version object; any mismatch calls
        // ExitToLobby and sets the IncorrectVersion flag.
        if (clientVersionCode != GameObject.FindGameObjectWithTag("Version").GetComponent<GameVersion>().version) {
            ExitToLobby();
            PlayerPrefsX.SetBool("IncorrectVersion", true);
        }
        StartCoroutine("Delay");
        Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
        // Only the local player wires the menu button and keeps pauseMenu; on other instances it
        // stays null, and KillPlayerInstantly checks isLocalPlayer before touching it.
        if (isLocalPlayer){
			GameObject.FindGameObjectWithTag("MenuButton").GetComponent<Button> ().onClick.AddListener (KillPlayerInstantly);
			pauseMenu = GameObject.FindGameObjectWithTag ("PauseMenu");
			pauseMenu.SetActive (false);
		}
	} IEnumerator Delay () {
		// Spawn grace: for three seconds the sprite is drawn at 30% alpha and delayed stays false,
		// which blocks both damage in Cmd_TakeDamage and the death check in Update.
		delayed = false;
		SpriteRenderer rend = GetComponent<SpriteRenderer> ();
		Color color = rend.color;
		color.a = 0.3f;
		rend.color = color;
		yield return new WaitForSeconds (3);
		color.a = 1;
		rend.color = color;
		delayed = true;
	} void OnApplicationPause (bool pauseStatus){
		// Resuming the app while still alive kills the player.
		if (pauseStatus == false && !dead) {
			KillPlayerInstantly ();
		}  
	} void KillPlayerInstantly(){
		if (isLocalPlayer) {
			// Stopping Delay and forcing delayed true lets Update pass its death check on the next
			// frame even during the spawn grace.
			StopCoroutine ("Delay");
			delayed = true;
			dead = false;
			currentHealth = 0;
			pauseMenu.SetActive (false);
		}
	} void Update () {
		// Setting dead keeps this block from running again on later frames.
		if (isLocalPlayer && currentHealth <= 0 && delayed && !dead){
			GameObject square = Instantiate(explosionSquare, transform.position, Quaternion.Euler(0,0,Random.Range(0, 360)));
            square.transform.localScale = new Vector3(2, 2, 2);
			// Marks this as a normal death; OnApplicationQuit sets the same flag to true.
			PlayerPrefsX.SetBool ("TimeoutError", false);
			StartCoroutine (DeathChromaticAbberation ());
			explosion.Play ();
			delayed = false;
			dead = true;
		}
	} [Command] public void Cmd_TakeDamage(float amount, GameObject transferTo) {
		if (!isServer) return;
		// Damage applies only after the grace period and while alive. A killing blow from a Player
		// sends the killer half this player's score by integer division (score 7 gives 3) plus a
		// kill message, then every client spawns the explosion.
		if (delayed && currentHealth > 0) {
			currentHealth = currentHealth - amount;
			if (currentHealth <= 0) {
				if (transferTo != null && transferTo.tag == "Player") {
					transferTo.GetComponent<PlayerController> ().Cmd_Pickup (GetComponent<PlayerController> ().score / 2);
					transferTo.GetComponent<PlayerController> ().Cmd_ShowKillMessage (GetComponent<Name> ()._name);
				}
				Rpc_SpawnExplosion ();
			}
		}
	}	

	void OnApplicationQuit(){
		PlayerPrefsX.SetBool ("TimeoutError", true);
	} public IEnumerator DeathChromaticAbberation () {
		// Aberration rises by 4 per frame for 25 frames, 100 above its start. WaitToDestroy then
		// starts while the effect steps back down.
		Cmd_Hide ();
		Camera.main.gameObject.GetComponent<CameraMovement> ().followPlayer = false;
		VignetteAndChromaticAberration chromatic = Camera.main.gameObject.GetComponent<VignetteAndChromaticAberration> ();
		for (int i = 0; i < 25; i ++) {
			chromatic.chromaticAberration += 4;
			yield return new WaitForEndOfFrame ();
		} StartCoroutine (WaitToDestroy());
		// A fifth of the peak, so five steps bring it to zero; from a start of 0 the peak is 100
		// and each step removes 20.
		float value = chromatic.chromaticAberration / 5;
		for (int i = 0; i < 5; i ++) {
			chromatic.chromaticAberration -= value;
			yield return new WaitForEndOfFrame ();
		}
	} [ClientRpc] void Rpc_SpawnExplosion(){
		GameObject square = Instantiate(explosionSquare, transform.position, Quaternion.Euler(0,0,Random.Range(0, 360)));
		square.transform.localScale = new Vector3(2,2,2);
	} [Command] void Cmd_Hide() {
		// Hides the player and marks its controller hidden on the server, then repeats the visual
		// part on every client.
		gameObject.transform.localScale = new Vector3 (0, 0, 0);
		gameObject.GetComponent<SpriteRenderer> ().enabled = false;
		GetComponent<PlayerController>().isHidden = true;
		Rpc_Hide ();
	} [ClientRpc] void Rpc_Hide() {
		gameObject.transform.localScale = new Vector3 (0, 0, 0);
		gameObject.GetComponent<SpriteRenderer> ().enabled = false;
	} IEnumerator WaitToDestroy () {
		Cmd_Hide ();
		Cmd_Unload ();
		// Death screen children: 0 is the ad panel, 1 the credits text, 2 is hidden.
		CanvasGroup deathscreen = GameObject.Find ("DeathScreen").GetComponent<CanvasGroup> ();
		deathscreen.blocksRaycasts = true;
		deathscreen.gameObject.transform.GetChild (2).gameObject.SetActive (false);
		deathscreen.gameObject.transform.GetChild (0).gameObject.SetActive (true);
		GameObject watchAdCanvas = deathscreen.transform.GetChild (0).gameObject;
		watchAdCanvas.gameObject.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (WatchAd);
		watchAdCanvas.gameObject.transform.GetChild (1).GetComponent<Button> ().onClick.AddListener (ExitToLobby);
		PlayerPrefs.SetInt ("LastGameCredits", GetComponent<PlayerController> ().score);
		// The plain score is added to Credits before any ad is shown; HandleAdResult later swaps
		// it for the bonused amount.
		PlayerPrefs.SetInt ("Credits", PlayerPrefs.GetInt("Credits") + GetComponent<PlayerController> ().score);
		deathscreen.gameObject.transform.GetChild (1).GetComponent<Text> ().text = "Credits: " + GetComponent<PlayerController> ().score;
		//Generate a random percentage value
		GenerateRandomPercentageReward(deathscreen.gameObject);
		GameObject.Find ("Pause Canvas").gameObject.SetActive (false);
		// Over 25 frames the camera zooms out by 0.2 in total and the screen's alpha rises by 1.0.
		for (int i = 0; i < 25; i ++) {
			Camera.main.orthographicSize += 0.008f;
			deathscreen.alpha += 0.04f;
			yield return new WaitForEndOfFrame ();
		}
	} void GenerateRandomPercentageReward (GameObject deathscreen) {
		// Random.value below 0.10 gives 100% in green, 0.10 up to 0.30 gives 75% in yellow,
		// otherwise 50% with the text colour left as it was. The result is saved for
		// HandleAdResult.
		float value = Random.value;
		int percentage = 50;
		if (value < 0.10f) {
			percentage = 100;
			color = Color.green;
		} else if (value < 0.3f) {
			percentage = 75;
			color = Color.yellow;
		} deathscreen.transform.GetChild (0).GetChild (3).GetComponent<Text> ().text = percentage + "%";
		if (percentage != 50) {
			deathscreen.transform.GetChild (0).GetChild (3).GetComponent<Text> ().color = color;
		}
		PlayerPrefs.SetInt ("Percentage", percentage);
	} public void WatchAd (){
		// Nothing happens when no ad is ready.
		if (Advertisement.IsReady()) {
            ShowOptions options = new ShowOptions { resultCallback = HandleAdResult };
            Advertisement.Show("rewardedVideo", options);
        }
	} void HandleAdResult (ShowResult result){
		switch (result) {
			case ShowResult.Finished:
				// A finished ad scales the score by one plus the saved percentage: score 40 gives
				// 80, 70 or 60. Any other stored value, including a missing key, uses the 50%
				// case.
				switch (PlayerPrefs.GetInt ("Percentage")) {
					case 100:
					PlayerPrefs.SetInt ("LastGameCredits", GetComponent<PlayerController> ().score * 2);
					break;
					case 75:
					PlayerPrefs.SetInt ("LastGameCredits", (int)(GetComponent<PlayerController> ().score * 1.75f));
					break;
					default:
					PlayerPrefs.SetInt ("LastGameCredits", (int)(GetComponent<PlayerController> ().score * 1.5f));
					break;
				} PlayerPrefs.SetInt ("Credits", PlayerPrefs.GetInt("Credits") - GetComponent<PlayerController> ().score + PlayerPrefs.GetInt ("LastGameCredits"));
				PlayerPrefs.SetInt ("FinishedAd", 1);
				ExitToLobby ();
				break;
			case ShowResult.Skipped:
				// Skipped and failed ads keep the plain score, so Credits stays as WaitToDestroy
				// set it.
				PlayerPrefs.SetInt ("LastGameCredits", GetComponent<PlayerController> ().score);
				PlayerPrefs.SetInt ("FinishedAd", 0);
				ExitToLobby ();
				break;
			case ShowResult.Failed:
				PlayerPrefs.SetInt ("LastGameCredits", GetComponent<PlayerController> ().score);
				PlayerPrefs.SetInt ("FinishedAd", 0);
				ExitToLobby ();
				break;
            } 
	} public void ExitToLobby (){
		// Stops the client only when the network manager is in use; otherwise this does nothing.
		if (MasterServerKit.ClientAPI.useNetworkManager) {
			NetworkManager.singleton.StopClient ();
		}
	} [Command] public void Cmd_Unload() {
		// Releases unreferenced assets and forces a full garbage collection, blocking until
		// pending finalizers finish.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		System.GC.WaitForPendingFinalizers ();
	}
	[Command] public void Cmd_ChangeCurrentHealth(float addedHealth){
		// Added on the server and capped at maxHealth; a negative amount lowers health with no
		// lower bound here.
		currentHealth = currentHealth + addedHealth;
		if (currentHealth > maxHealth) {
			currentHealth = maxHealth;
		}
		healthBar.value = currentHealth;
	}
	[Command] public void Cmd_ChangeMaxHealth(float addedHealth){
		// Raises the maximum without touching current health; clients receive it through
		// OnChangeMaxHealth.
		maxHealth = maxHealth + addedHealth;
		healthBar.value = currentHealth;
	}
	void OnChangeCurrentHealth(float health){
		// With a hook set, UNet does not assign the field itself, so the hook stores it, clamps it
		// to maxHealth and updates the slider.
		currentHealth = health;
		if (currentHealth > maxHealth) {
			currentHealth = maxHealth;
		}
		healthBar.value = currentHealth;
	}
	void OnChangeMaxHealth(float health){
		maxHealth = health;
		healthBar.maxValue = maxHealth;
	}
	[Command] public void Cmd_UpdateHealth(){
		// Pushes the server's values to every client, which set the slider directly without the
		// clamp used in the hook.
		Rpc_UpdateHealth (currentHealth, maxHealth);
	} [ClientRpc] public void Rpc_UpdateHealth(float currentHP, float maxHP){
		maxHealth = maxHP;
		healthBar.maxValue = maxHealth;
		currentHealth = currentHP;
		healthBar.value = currentHealth;
	}

	/// <summary>
	/// Ids under which the two commands are registered; CallCmd methods write them into outgoing
	/// messages.
	/// </summary>
	private static int kCmdCmd_TakeDamage;
	private static int kCmdCmd_UpdateHealth;

	protected static void InvokeCmdCmd_TakeDamage (NetworkBehaviour obj, NetworkReader reader) {
		// Arguments are read in the same order CallCmd_TakeDamage writes them.
		if (!NetworkServer.active) {
			Debug.LogError ("Command Cmd_TakeDamage called on client.");
		} else {
			((Health)obj).Cmd_TakeDamage (reader.ReadSingle (), reader.ReadGameObject ());
		}
	}

	protected static void InvokeCmdCmd_UpdateHealth (NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkServer.active) {
			Debug.LogError ("Command Cmd_UpdateHealth called on client.");
		} else {
			((Health)obj).Cmd_UpdateHealth ();
		}
	}

	public void CallCmd_TakeDamage (float amount, GameObject transferTo) {
		// A host invokes the command directly; a remote client builds a message with two short
		// header values, the command id, its netId and the arguments, sent on channel 0.
		if (!NetworkClient.active) {
			Debug.LogError ("Command function Cmd_TakeDamage called on server.");
		} else if (isServer) {
			Cmd_TakeDamage (amount, transferTo);
		} else {
			NetworkWriter networkWriter = new NetworkWriter ();
			networkWriter.Write ((short)0);
			networkWriter.Write ((short)5);
			networkWriter.WritePackedUInt32 ((uint)kCmdCmd_TakeDamage);
			networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
			networkWriter.Write (amount);
			networkWriter.Write (transferTo);
			SendCommandInternal (networkWriter, 0, "Cmd_TakeDamage");
		}
	}

	public void CallCmd_UpdateHealth () {
		if (!NetworkClient.active) {
			Debug.LogError ("Command function Cmd_UpdateHealth called on server.");
		} else if (isServer) {
			Cmd_UpdateHealth ();
		} else {
			NetworkWriter networkWriter = new NetworkWriter ();
			networkWriter.Write ((short)0);
			networkWriter.Write ((short)5);
			networkWriter.WritePackedUInt32 ((uint)kCmdCmd_UpdateHealth);
			networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
			SendCommandInternal (networkWriter, 0, "Cmd_UpdateHealth");
		}
	}

	static Health () {
		// Registers each command id with its invoke method for this type.
		kCmdCmd_TakeDamage = 1204513770;
		NetworkBehaviour.RegisterCommandDelegate (typeof(Health), kCmdCmd_TakeDamage, new NetworkBehaviour.CmdDelegate (InvokeCmdCmd_TakeDamage));
		kCmdCmd_UpdateHealth = -1786362093;
		NetworkBehaviour.RegisterCommandDelegate (typeof(Health), kCmdCmd_UpdateHealth, new NetworkBehaviour.CmdDelegate (InvokeCmdCmd_UpdateHealth));
		NetworkCRC.RegisterBehaviour ("Health", 0);
	}
}
