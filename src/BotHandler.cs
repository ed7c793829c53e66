/*
 * Keeps a server-side set of AI bots topped up and gives each one a random skin and name. On the
 * server, Start finds the spawn points, fills the word pool, starts one spawn coroutine per target
 * bot and starts a loop that polls every three seconds and resets the target from the player
 * count. Each spawn creates the bot, stores a random colour in the synced skinColor field, sets up
 * its BotController, builds a name, spawns it on the network and sends its skin to clients through
 * Cmd_UpdateSkin and then Rpc_UpdateSkin. The Call and Invoke methods turn those calls into
 * network messages and back, keyed by the ids registered in the static constructor. OnSerialize
 * and OnDeserialize carry skinColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class BotHandler : NetworkBehaviour
{
    /// <summary>
    /// Bots this handler created, on the server. Cmd_UpdateSkin rejects any non-null bot missing
    /// from this list, and Cmd_RemoveBot takes a random entry out of it.
    /// </summary>
    public List<GameObject> spawnedBots = new List<GameObject>();
    public GameObject botObject;

    /// <summary>
    /// Filled in Start from objects tagged SpawnPos. spawnPosIndex steps through them in order.
    /// </summary>
    private GameObject[] spawnPositions;
    private int spawnPosIndex = 0;

    public Sprite[] skinsBlue;
    public Sprite[] skinsGreen;
    public Sprite[] skinsMix;
    public Sprite[] skinsOrange;
    public Sprite[] skinsRed;
    /// <summary>
    /// Colour group, 0 to 4, of the most recently spawned bot. It is one value for the whole
    /// handler, not one per bot. Writes go through NetworkskinColor so the change is marked dirty
    /// and sent to clients.
    /// </summary>
    [SyncVar]
    private int skinColor = 0;
    private string skinColorString;

    private static int kCmdCmd_RemoveBot;
    private static int kCmdCmd_UpdateSkin;
    private static int kRpcRpc_UpdateSkin;

    /// <summary>
    /// Target for bots plus players combined. Start uses it as the number of initial spawns, and
    /// CheckPlayers overwrites it on every poll.
    /// </summary>
    public int botsCount = 10;
    /// <summary>
    /// At or above this many players, CheckPlayers sets the target to zero, so every later spawn
    /// fails its capacity check.
    /// </summary>
    public int maxPlayerCountBeforeRemovingBots = 20;
    List<string> randomWords = new List<string>();
    /// <summary>
    /// Recently used name words, lower-cased. GenerateName rejects words found here and clears the
    /// list once it holds 30.
    /// </summary>
    List<string> last30WordsUsed = new List<string>();

    void Start()
    {
        // Everything after this touches server-only state and NetworkServer.Spawn, so clients stop
        // here.
        if (!isServer)
            return;

        Application.targetFrameRate = 30;
        Resources.UnloadUnusedAssets();

        spawnPositions = GameObject.FindGameObjectsWithTag("SpawnPos");

        ListNameStrings();

        for (int i = 0; i < botsCount; i++)
        {
            // withoutDelay is true, so the coroutine has no yield to reach. It runs straight
            // through inside StartCoroutine, one spawn attempt after another.
            StartCoroutine(SpawnBotNumerator(true));
        }

        StartCoroutine(CheckPlayers());
    }

    /// <summary>
    /// Requests a spawn after a three-second wait. The capacity check runs after the wait, against
    /// the scene as it is then.
    /// </summary>
    public void SpawnBot()
    {
        if (!isServer)
            return;
        StartCoroutine(SpawnBotNumerator(false));
    }

    /// <summary>
    /// Polls forever. For example, with 4 players and the default limit of 20, the target becomes
    /// 10 - 4 = 6. Spawns requested here still face the capacity check in SpawnBotNumerator after
    /// their delay, so extra requests do not push the total past the target.
    /// </summary>
    IEnumerator CheckPlayers()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);

            int players = GameObject.FindGameObjectsWithTag("Player").Length;

            if (players >= maxPlayerCountBeforeRemovingBots)
            {
                // Existing bots are not removed here; only new spawns stop.
                botsCount = 0;
            }
            else if (players < maxPlayerCountBeforeRemovingBots)
            {
                botsCount = 10 - players;

                if (players + spawnedBots.Count < botsCount)
                {
                    int count = botsCount - players + spawnedBots.Count;

                    for (int i = 0; i < count; i++)
                    {
                        SpawnBot();
                    }
                }
            }
        }
    }

    IEnumerator SpawnBotNumerator(bool withoutDelay)
    {
        if (!withoutDelay)
        {
            yield return new WaitForSeconds(3);
        }

        GameObject[] botsSpawned = GameObject.FindGameObjectsWithTag("Bot");
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        // Bots and players both count toward the target. With a target of 6, 2 players and 3 bots
        // give 5, so one more bot is made.
        if ((botsSpawned.Length + players.Length) >= botsCount)
        {
            // no bots
        }
        else
        {
            // Spawn points are used in turn, indices 0 to 9, then back to 0.
            if (spawnPosIndex >= 10)
                spawnPosIndex = 0;

            GameObject bot = Instantiate(botObject, spawnPositions[spawnPosIndex].transform.position, transform.rotation);
            spawnPosIndex++;

            // Integer Random.Range excludes its upper bound, so skinIndex is 0 to 14 and the
            // colour is 0 to 4. Each of the five skin arrays is indexed directly below, so each
            // needs at least 15 sprites.
            int skinIndex = Random.Range(0, 15);

            // Set through the property so the SyncVar dirty bit is raised. The switch then reads
            // the field that was just written.
            NetworkskinColor = Random.Range(0, 5);

            switch (skinColor) {
                case 0:
                    bot.GetComponent<SpriteRenderer>().sprite = skinsBlue[skinIndex];
                    skinColorString = "Blue";
                    break;
                case 1:
                    bot.GetComponent<SpriteRenderer>().sprite = skinsGreen[skinIndex];
                    skinColorString = "Green";
                    break;
                case 2:
                    bot.GetComponent<SpriteRenderer>().sprite = skinsMix[skinIndex];
                    skinColorString = "Mix";
                    break;
                case 3:
                    bot.GetComponent<SpriteRenderer>().sprite = skinsOrange[skinIndex];
                    skinColorString = "Orange";
                    break;
                case 4:
                    bot.GetComponent<SpriteRenderer>().sprite = skinsRed[skinIndex];
                    skinColorString = "Red";
                    break;
            }

            BotController botController = bot.GetComponent<BotController>();

            // The same random skinIndex is used as the object-name suffix, the controller's
            // skinIndex and its bullet spawn index.
            bot.gameObject.name = "Bot" + skinIndex;

            botController.skinIndex = skinIndex;
            botController.NetworkbulletSpawnPosIndex = skinIndex;
            botController.skinColor = skinColorString;
            // The int overload excludes int.MaxValue, so any other int value can come out.
            botController.initState = Random.Range(int.MinValue, int.MaxValue);

            botController.Pickup(Random.Range(0, 80));

            GenerateName(bot);

            // The bot is added to spawnedBots before the skin call below, so the membership check
            // in Cmd_UpdateSkin passes for it.
            spawnedBots.Add(bot);
            NetworkServer.Spawn(bot);

            // Runs the command directly on the server, host or dedicated, which validates the
            // index and then broadcasts the skin to all clients.
            Cmd_UpdateSkin(bot, skinIndex);
        }
    }

    /// <summary>
    /// Picks a random tracked bot, drops it from the list and lowers the target by one. The lower
    /// target lasts only until CheckPlayers next overwrites botsCount.
    /// </summary>
    [Command]
    public void Cmd_RemoveBot()
    {
        GameObject spawnedBot = spawnedBots[Random.Range(0, spawnedBots.Count)];

        spawnedBots.Remove(spawnedBot);

        botsCount--;
    }

    /// <summary>
    /// A null bot passes the membership check and is forwarded, so clients take the null branch of
    /// Rpc_UpdateSkin.
    /// </summary>
    [Command]
    public void Cmd_UpdateSkin(GameObject bot, int skinIndex)
    {
        if (bot != null && !spawnedBots.Contains(bot))
            return;

        // Uses the current shared skinColor, not a per-bot colour, and sends it with the call. The
        // check must match the one in Rpc_UpdateSkin so both sides accept the same indices.
        Sprite[] skins = SkinsForColor(skinColor);
        if (skins == null || skinIndex < 0 || skinIndex >= skins.Length)
            return;

        CallRpc_UpdateSkin(bot, skinIndex, skinColor);
    }

    /// <summary>
    /// Maps a colour code to its sprite array. Any value outside 0 to 4 returns null, which both
    /// skin methods treat as a reason to do nothing.
    /// </summary>
    private Sprite[] SkinsForColor(int color)
    {
        switch (color)
        {
            case 0: return skinsBlue;
            case 1: return skinsGreen;
            case 2: return skinsMix;
            case 3: return skinsOrange;
            case 4: return skinsRed;
            default: return null;
        }
    }

    [ClientRpc]
    public void Rpc_UpdateSkin(GameObject bot, int skinIndex, int color)
    {
        if (bot == null)
        {
            foreach (GameObject spawnedBot in spawnedBots)
            {
                spawnedBot.GetComponent<SpriteRenderer>().sprite = spawnedBot.GetComponent<SpriteRenderer>().sprite;
            }
        }
        else
        {
            // The colour comes with the call, as it stood on the server for this bot.
            Sprite[] skins = SkinsForColor(color);
            // A bot without a SpriteRenderer, or with an index outside its colour's array, is left
            // unchanged instead of throwing.
            SpriteRenderer spriteRenderer = bot.GetComponent<SpriteRenderer>();
            if (skins != null && spriteRenderer != null && skinIndex >= 0 && skinIndex < skins.Length)
            {
                spriteRenderer.sprite = skins[skinIndex];
            }
        }
    }

    /// <summary>
    /// Fills the name pool. It is called once from Start; each further call would append the same
    /// words again.
    /// </summary>
    void ListNameStrings()
    {
        randomWords.Add("Waffle");
        randomWords.Add("High");
        randomWords.Add("Tow4er");
        randomWords.Add("Papa");
        randomWords.Add("Hog");
        randomWords.Add("Pix3els");
        randomWords.Add("420");
        randomWords.Add("Blaze");
        randomWords.Add("It");
        randomWords.Add("Hyper");
        randomWords.Add("Pluto");
        randomWords.Add("Wizard");
        randomWords.Add("King");
        randomWords.Add("Beetle");
        randomWords.Add("Alpha");
        randomWords.Add("Beta");
        randomWords.Add("Jester");
        randomWords.Add("Houston");
        randomWords.Add("Pepp1er");
        randomWords.Add("Rooster");
        randomWords.Add("Shadow");
        randomWords.Add("Chaser");
        randomWords.Add("Knight");
        randomWords.Add("War5rior");
        randomWords.Add("Bread");
        randomWords.Add("Angle");
        randomWords.Add("Skfull");
        randomWords.Add("Sky");
        randomWords.Add("Hound");
        randomWords.Add("Mad");
        randomWords.Add("Speed");
        randomWords.Add("Weell");
        randomWords.Add("Whip");
        randomWords.Add("Cool");
        randomWords.Add("Fidget");
        randomWords.Add("Spinner");
        randomWords.Add("Spider");
        randomWords.Add("Bam");
        randomWords.Add("Squat");
        randomWords.Add("Face");
        randomWords.Add("Cosmo");
        randomWords.Add("Sheall");
        randomWords.Add("Drake");
        randomWords.Add("Disco");
        randomWords.Add("Thunder");
        randomWords.Add("Chocoalate");
        randomWords.Add("Nacho");
        randomWords.Add("Dafnqqqq");
        randomWords.Add("HOV");
        randomWords.Add("Legacy");
        randomWords.Add("Buff");
        randomWords.Add("Freak");
        randomWords.Add("Shaey");
        randomWords.Add("Toxic");
        randomWords.Add("lalala");
        randomWords.Add("aawd");
        randomWords.Add("Tin");
        randomWords.Add("Unifacorn");
        randomWords.Add("Guaardian");
        randomWords.Add("Samabaama");
    }

    /// <summary>
    /// Random.Range(1, 3) returns 1 or 2. A 1 is redrawn with Random.Range(2, 3), which is always
    /// 2, so every name gets two words. spacedWord is 0, 1 or 2: 0 puts a space before the first
    /// word, 1 puts it between the words, and 2 adds no space because t never reaches 2. For
    /// example, spacedWord 1 with hog and pluto appends "hog pluto" to whatever _name already
    /// holds.
    /// </summary>
    void GenerateName(GameObject bot)
    {
        int wordCount = Random.Range(1, 3);

        if (wordCount == 1) {
            wordCount = Random.Range(2, 3);
        }

        int spacedWord = Random.Range(0, 3);

        for (int t = 0; t < wordCount; t++) {
            if (t == spacedWord) {
                bot.GetComponent<Name> ().Network_name = bot.GetComponent<Name> ()._name + " ";
            }
            string word = randomWords [Random.Range (0, randomWords.Count)].ToLower ();
            // Keeps redrawing until a word not in the recent list comes up.
            if (last30WordsUsed.Contains (word)) {
                while (true) {
                    word = randomWords [Random.Range (0, randomWords.Count)].ToLower ();

                    if (!last30WordsUsed.Contains (word)) {
                        break;
                    }
                }
            }
            last30WordsUsed.Add (word);
            bot.GetComponent<Name> ().Network_name = bot.GetComponent<Name> ()._name + word;
            // Between clears the list holds at most 29 words, fewer than the 60 in the pool, so
            // the redraw loop always has words left to find.
            if (last30WordsUsed.Count >= 30) {
                last30WordsUsed.Clear ();
            }
        }
        // Caps the name at 15 characters, counting any leading space.
        if (bot.GetComponent<Name> ()._name.Length > 15) {
            bot.GetComponent<Name> ().Network_name = bot.GetComponent<Name> ()._name.Substring (0, 15);
        }
    }

    void UNetVersion()
    {
    }

    /// <summary>
    /// SetSyncVar stores the value and raises dirty bit 1uL, which OnSerialize checks.
    /// </summary>
    public int NetworkskinColor
    {
        get
        {
            return skinColor;
        }
        set
        {
            SetSyncVar (value, ref skinColor, 1uL);
        }
    }
    protected static void InvokeCmdCmd_RemoveBot (NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active) {
            Debug.LogError ("Command Cmd_RemoveBot called on client.");
        } else {
            ((BotHandler)obj).Cmd_RemoveBot ();
        }
    }

    /// <summary>
    /// Reads the arguments in the order CallCmd_UpdateSkin writes them: bot first, then skinIndex.
    /// </summary>
    protected static void InvokeCmdCmd_UpdateSkin (NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active) {
            Debug.LogError ("Command Cmd_UpdateSkin called on client.");
        } else {
            ((BotHandler)obj).Cmd_UpdateSkin (reader.ReadGameObject (), (int)reader.ReadPackedUInt32 ());
        }
    }

    public void CallCmd_RemoveBot ()
    {
        if (!NetworkClient.active) {
            Debug.LogError ("Command function Cmd_RemoveBot called on server.");
        } else if (isServer) {
            Cmd_RemoveBot ();
        } else {
            NetworkWriter networkWriter = new NetworkWriter ();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmd_RemoveBot);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            SendCommandInternal (networkWriter, 0, "Cmd_RemoveBot");
        }
    }

    /// <summary>
    /// On a host the command runs in place. On a client it is packed with the command id and this
    /// object's netId and sent to the server.
    /// </summary>
    public void CallCmd_UpdateSkin (GameObject bot, int skinIndex)
    {
        if (!NetworkClient.active) {
            Debug.LogError ("Command function Cmd_UpdateSkin called on server.");
        } else if (isServer) {
            Cmd_UpdateSkin (bot, skinIndex);
        } else {
            NetworkWriter networkWriter = new NetworkWriter ();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)5);
            networkWriter.WritePackedUInt32 ((uint)kCmdCmd_UpdateSkin);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write (bot);
            // Sent as a packed unsigned value and cast back to int on receipt. A negative index
            // therefore arrives as the same negative int and is then rejected by the range check.
            networkWriter.WritePackedUInt32 ((uint)skinIndex);
            SendCommandInternal (networkWriter, 0, "Cmd_UpdateSkin");
        }
    }

    protected static void InvokeRpcRpc_UpdateSkin (NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active) {
            Debug.LogError ("RPC Rpc_UpdateSkin called on server.");
        } else {
            ((BotHandler)obj).Rpc_UpdateSkin (reader.ReadGameObject (), (int)reader.ReadPackedUInt32 (), (int)reader.ReadPackedUInt32 ());
        }
    }

    /// <summary>
    /// Called only from Cmd_UpdateSkin, after its checks. It writes bot, skinIndex and colour in
    /// the order InvokeRpcRpc_UpdateSkin reads them.
    /// </summary>
    public void CallRpc_UpdateSkin (GameObject bot, int skinIndex, int color)
    {
        if (!NetworkServer.active) {
            Debug.LogError ("RPC Function Rpc_UpdateSkin called on client.");
        } else {
            NetworkWriter networkWriter = new NetworkWriter ();
            networkWriter.Write ((short)0);
            networkWriter.Write ((short)2);
            networkWriter.WritePackedUInt32 ((uint)kRpcRpc_UpdateSkin);
            networkWriter.Write (GetComponent<NetworkIdentity> ().netId);
            networkWriter.Write (bot);
            networkWriter.WritePackedUInt32 ((uint)skinIndex);
            networkWriter.WritePackedUInt32 ((uint)color);
            SendRPCInternal (networkWriter, 0, "Rpc_UpdateSkin");
        }
    }

    /// <summary>
    /// Registers each id with its Invoke method, so an incoming message carrying that id reaches
    /// the right handler. These ids must match the ones the Call methods write.
    /// </summary>
    static BotHandler ()
    {
        kCmdCmd_RemoveBot = 1702306599;
        NetworkBehaviour.RegisterCommandDelegate (typeof(BotHandler), kCmdCmd_RemoveBot, new NetworkBehaviour.CmdDelegate (InvokeCmdCmd_RemoveBot));
        kCmdCmd_UpdateSkin = -162102814;
        NetworkBehaviour.RegisterCommandDelegate (typeof(BotHandler), kCmdCmd_UpdateSkin, new NetworkBehaviour.CmdDelegate (InvokeCmdCmd_UpdateSkin));
        kRpcRpc_UpdateSkin = -1960526772;
        NetworkBehaviour.RegisterRpcDelegate (typeof(BotHandler), kRpcRpc_UpdateSkin, new NetworkBehaviour.CmdDelegate (InvokeRpcRpc_UpdateSkin));
        NetworkCRC.RegisterBehaviour ("BotHandler", 0);
    }

    /// <summary>
    /// A full write sends only skinColor, with no mask. A delta write always starts with the dirty
    /// mask, adds the colour only when bit 1uL is set, and returns whether anything changed.
    /// </summary>
    public override bool OnSerialize (NetworkWriter writer, bool forceAll)
    {
        if (forceAll) {
            writer.WritePackedUInt32 ((uint)skinColor);
            return true;
        }
        bool changed = false;
        if ((syncVarDirtyBits & 1uL) != 0uL) {
            if (!changed) {
                writer.WritePackedUInt64 (syncVarDirtyBits);
                changed = true;
            }
            writer.WritePackedUInt32 ((uint)skinColor);
        }
        if (!changed) {
            writer.WritePackedUInt64 (syncVarDirtyBits);
        }
        return changed;
    }

    /// <summary>
    /// Mirrors OnSerialize. Initial state reads the bare colour; a delta reads the mask first and
    /// then the colour only when its low bit is set.
    /// </summary>
    public override void OnDeserialize (NetworkReader reader, bool initialState)
    {
        if (initialState) {
            skinColor = (int)reader.ReadPackedUInt32 ();
            return;
        }
        long dirtyBits = (long)reader.ReadPackedUInt64 ();
        if ((dirtyBits & 1L) != 0L) {
            skinColor = (int)reader.ReadPackedUInt32 ();
        }
    }
}
