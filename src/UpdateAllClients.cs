/*
 * Refreshes the visible state of every player and bot once, when the local player's object starts:
 * health bars, name labels and scores are copied from their components into the UI. Visible
 * players also call CallCmd_UpdateSkin, hidden players are deactivated, and each bot gets a random
 * skin and color through UpdateBotSkin. Both skin methods read their sprites from the
 * PlayerController on this same object and set both spawn points from the chosen skin's entry.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UpdateAllClients : NetworkBehaviour {
	/// <summary>
	/// Per-instance guard, so UpdateAll runs at most once for this object.
	/// </summary>
	bool updateAlreadyRun;

	public void Start() {
		if (!isLocalPlayer) {
			return;
		}
		UpdateAll ();
	}


	void UpdateAll () {
		if (updateAlreadyRun) {
			return;
		}
		updateAlreadyRun = true;
		GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
		foreach (GameObject player in players) {
			PlayerController pController = player.GetComponent<PlayerController>();
			if (!pController.isHidden) {
				Health pHealth = player.GetComponent<Health>();
				pHealth.healthBar.maxValue = pHealth.maxHealth;
				pHealth.healthBar.value = pHealth.currentHealth;

				Name pName = player.GetComponent<Name>();
				pName.nameText.text = pName._name;

				pController.visibleScoreText.text = pController.score.ToString();
				pController.CallCmd_UpdateSkin();
			} else {
				// Deactivated players are no longer returned by later FindGameObjectsWithTag
				// searches.
				player.SetActive(false);
			}
		}

		GameObject[] bots = GameObject.FindGameObjectsWithTag ("Bot");
		foreach (GameObject bot in bots) {
			BotHealth botHealth = bot.GetComponent<BotHealth>();
			botHealth.healthBar.maxValue = botHealth.maxHealth;
			botHealth.healthBar.value = botHealth.currentHealth;

			Name pName = bot.GetComponent<Name>();
			pName.nameText.text = pName._name;

			BotController botController = bot.GetComponent<BotController>();
			botController.visibleScoreText.text = botController.score.ToString();

            // The integer Random.Range excludes its max, giving skin 0–14 and color 0–4, so the
            // skin arrays and bulletSpawnPositions need at least 15 entries. The pick is made on
            // this client only, and nothing here shares it.
            UpdateBotSkin(bot, Random.Range(0, 15), Random.Range(0, 5));
		}
    }

    public void UpdateBotSkin(GameObject bot, int skinID, int skinColor)
    {
        // A color outside 0–4 leaves the sprite unchanged, but the spawn points are still set.
        switch (skinColor)
        {
            case 0:
                bot.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsBlue[skinID];
                break;
            case 1:
                bot.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsGreen[skinID];
                break;
            case 2:
                bot.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsMix[skinID];
                break;
            case 3:
                bot.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsOrange[skinID];
                break;
            case 4:
                bot.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsRed[skinID];
                break;
        }
        // The chained assignment gives the muzzle and the bullet spawn the same position for that
        // skin.
        bot.GetComponent<BotController>().muzzleSpawnPos = bot.GetComponent<BotController>().bulletSpawnPos = bot.GetComponent<BotController>().bulletSpawnPositions[skinID];
    }

    /// <summary>
    /// Uses the same mapping as UpdateBotSkin but writes the player's PlayerController spawn
    /// points.
    /// </summary>
    public void UpdatePlayerColor(GameObject player, int skinID, int skinColor)
    {
        switch (skinColor)
        {
            case 0:
                player.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsBlue[skinID];
                break;
            case 1:
                player.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsGreen[skinID];
                break;
            case 2:
                player.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsMix[skinID];
                break;
            case 3:
                player.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsOrange[skinID];
                break;
            case 4:
                player.GetComponent<SpriteRenderer>().sprite = GetComponent<PlayerController>().skinsRed[skinID];
                break;
        }
        player.GetComponent<PlayerController>().muzzleSpawnPos = player.GetComponent<PlayerController>().bulletSpawnPos = player.GetComponent<PlayerController>().bulletSpawnPositions[skinID];
    }
}
