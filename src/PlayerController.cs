using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The player's ship, twin of BotController: the local player's copy is steered by the joystick
/// and the ability button, every copy shows the owner's skin, score and hits.
/// </summary>
public class PlayerController : NetworkBehaviour
{
    public GameObject bulletObject;
    public Transform[] bulletSpawnPositions;
    public GameObject orangeMuzzleObject;
    [SyncVar(hook = "OnChangeScore")]
    public int score;
    public Text visibleScoreText;
    public string skinColor;
    [SyncVar]
    public int bulletSpawnPosIndex;

    // Skin sprites per colour, indexed by skin id. UpdateAllClients reads them for players and
    // bots alike.
    public Sprite[] skinsBlue;
    public Sprite[] skinsGreen;
    public Sprite[] skinsMix;
    public Sprite[] skinsOrange;
    public Sprite[] skinsRed;
    public bool isHidden;

    public Vector3 rotation;
    bool canShoot;
    bool knockback;
    bool rapidFireAvailable;
    bool flashing;

    // [Stats]
    float damage = 7f;
    float speed = 7f;
    Vector3 bulletSize = new Vector3(0.8f, 0.8f, 1);

    // Other
    Rigidbody2D rb;
    Health health;
    public Transform muzzleSpawnPos;
    public Transform bulletSpawnPos;
    VirtualJoystick joystick;
    AbilityButtonTriggers ability;
    Text killMessageText;

    private static int kCmdCmd_Pickup;
    private static int kCmdCmd_ShowKillMessage;
    private static int kCmdCmd_UpdateSkin;

    // Use this for initialization
    void Start()
    {
        // Runs on every copy, since the RPCs read muzzleSpawnPos and FlashRed reads health.
        muzzleSpawnPos = bulletSpawnPos = bulletSpawnPositions[bulletSpawnPosIndex];

        health = GetComponent<Health>();
        rb = GetComponent<Rigidbody2D>();

        canShoot = true;
        rapidFireAvailable = true;
        // The player always moves forward when it fires.
        knockback = true;

        // Camera, controls and skin choice belong to the local player's copy only.
        if (!isLocalPlayer)
        {
            return;
        }

        Camera.main.GetComponent<CameraMovement>().CameraStart(gameObject);

        joystick = GameObject.Find("Joystick").GetComponent<VirtualJoystick>();
        ability = GameObject.Find("AbilityButton").GetComponent<AbilityButtonTriggers>();

        // Settings' "FlipControls" swaps the joystick and the ability button on screen.
        if (PlayerPrefsX.GetBool("FlipControls"))
        {
            Vector3 joystickPosition = joystick.transform.position;
            joystick.transform.position = ability.transform.position;
            ability.transform.position = joystickPosition;
        }

        // The skin chosen in the lobby (SkinSelector): the skin id doubles as the bullet spawn
        // index, as on the bot.
        NetworkbulletSpawnPosIndex = PlayerPrefs.GetInt("SelectedSkinID");
        skinColor = PlayerPrefs.GetString("SelectedColor");
        CallCmd_UpdateSkin();
    }

    // Update is called once per frame
    void Update()
    {
        // Once Health has hidden the dead ship, it takes no more input.
        if (!isLocalPlayer || isHidden)
        {
            return;
        }

        // While the joystick is held the ship turns towards it, and fires and moves at the bot's
        // cadence: MoveTowards clears canShoot and sets it again after 0.25 s.
        if (joystick.isBeingUsed)
        {
            // The joystick keeps the screen's y in z.
            rotation = new Vector3(joystick.inputVector.x, joystick.inputVector.z, 0);
            Rotate(rotation);

            if (canShoot)
            {
                StartCoroutine(MoveTowards(transform.up));
                SpawnBullets(false, damage);
            }
        }

        if (ability.activated && rapidFireAvailable)
        {
            StartCoroutine(RapidFireActivated());
            StartCoroutine(RapidFireCooldown());
        }
    }

    void Rotate(Vector3 dir)
    {
        // The sprite faces up, so 90 degrees is taken from the atan2 angle.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        angle -= 90;

        // Smoothly rotate to meet the joystick's direction
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * 5f);
    }

    IEnumerator MoveTowards(Vector3 dir)
    {
        canShoot = false;

        if (knockback)
        {
            rb.AddForce(dir.normalized * speed);
            yield return new WaitForSeconds(0.25f);
        } else
        {
            yield return new WaitForSeconds(0.4f);
        }

        canShoot = true;
    }

    public IEnumerator FlashRed()
    {
        // Only flashes when Health reports delayed, and only one flash at a time.
        if (flashing || !health.delayed)
        {
            yield break;
        }

        flashing = true;
        SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();

        renderer.color = Color.red;
        yield return new WaitForSeconds(0.035f);

        renderer.color = Color.white;
        flashing = false;
    }

    private void SpawnBullets(bool randomizeRotation, float dmg)
    {
        GameObject bullet = Instantiate(bulletObject, bulletSpawnPos.position, transform.rotation);

        if (randomizeRotation)
        {
            bullet.transform.eulerAngles = new Vector3(0, 0, Random.Range(bullet.transform.eulerAngles.z - 10, bullet.transform.eulerAngles.z + 10));
        }

        bullet.transform.localScale = bulletSize;
        Bullet bullet_ = bullet.GetComponent<Bullet>();

        bullet_.isServer = true;
        bullet_.damage = dmg;
        bullet_.spawnedBy = this.gameObject;

        if (knockback)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 1.75f;
        } else
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 2.25f;
        }

        // Call RPC
        Rpc_ShootBullet(bullet.transform.position, bullet.transform.rotation, dmg);
        Destroy(bullet, 0.8f);
    }

    [ClientRpc]
    private void Rpc_ShootBullet(Vector3 pos, Quaternion rot, float dmg)
    {
        // The host already made the server bullet, so it skips the visual copy.
        if (isServer || orangeMuzzleObject == null || muzzleSpawnPos == null)
        {
            return;
        }

        // Spawn muzzle flash
        GameObject muzzle = Instantiate(orangeMuzzleObject, muzzleSpawnPos.position, rot);
        muzzle.transform.parent = transform;
        Destroy(muzzle, 0.1f);

        // Spawn bullet
        GameObject bullet = Instantiate(bulletObject, pos, rot);
        bullet.transform.position = bullet.transform.position + -transform.up / 15f;

        // Set bullets size
        bullet.transform.localScale = bulletSize;

        Bullet bullet_ = bullet.GetComponent<Bullet>();

        bullet_.isServer = false;
        bullet_.damage = dmg;
        bullet_.spawnedBy = this.gameObject;

        if (knockback)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 1.6f;
        }
        else
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 2.1f;
        }

        Destroy(bullet, 1f);
    }

    IEnumerator RapidFireActivated()
    {
        canShoot = false;

        // Spawn 25 bullets in quick succession
        for (int i = 0; i < 25; i++)
        {
            SpawnBullets(true, damage / 3);
            yield return new WaitForSeconds(0.02f);
        }

        canShoot = true;
    }

    IEnumerator RapidFireCooldown()
    {
        rapidFireAvailable = false;
        yield return new WaitForSeconds(60f);
        rapidFireAvailable = true;
    }

    [Command]
    public void Cmd_Pickup(int addedScore)
    {
        this.score = this.score + addedScore;
        // Each score point adds 0.02 damage, as on the bot.
        this.damage = this.damage + (0.02f * addedScore);
    }

    [Command]
    public void Cmd_ShowKillMessage(string killedName)
    {
        Rpc_ShowKillMessage(killedName);
    }

    [ClientRpc]
    void Rpc_ShowKillMessage(string killedName)
    {
        // Only the killer's own screen shows it.
        if (!isLocalPlayer)
        {
            return;
        }

        killMessageText = GameObject.Find("KillMessage").GetComponent<Text>();
        killMessageText.text = "You killed " + killedName;

        // A new kill restarts the 2 s, so an older timer doesn't clear the newer message.
        StopCoroutine("ClearKillMessage");
        StartCoroutine("ClearKillMessage");
    }

    IEnumerator ClearKillMessage()
    {
        yield return new WaitForSeconds(2f);
        killMessageText.text = string.Empty;
    }

    [Command]
    public void Cmd_UpdateSkin()
    {
        // bulletSpawnPosIndex serves as the skin index in the chosen colour array.
        Rpc_UpdateSkin(bulletSpawnPosIndex, skinColor);
    }

    [ClientRpc]
    public void Rpc_UpdateSkin(int skinID, string skinColour)
    {
        int colourIndex;

        // Same 0 to 4 order as UpdateAllClients; an unmatched colour name leaves the skin as it is.
        switch (skinColour)
        {
            case "Blue":
                colourIndex = 0;
                break;
            case "Green":
                colourIndex = 1;
                break;
            case "Mix":
                colourIndex = 2;
                break;
            case "Orange":
                colourIndex = 3;
                break;
            case "Red":
                colourIndex = 4;
                break;
            default:
                return;
        }

        GetComponent<UpdateAllClients>().UpdatePlayerColor(gameObject, skinID, colourIndex);
    }

    /// <summary>
    /// With a SyncVar hook the field is not set on its own, so it is set here before the text is
    /// shown.
    /// </summary>
    void OnChangeScore(int _score)
    {
        score = _score;
        visibleScoreText.text = score.ToString();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Pickups live in the local player's own pool, so only its copy collects them, while it is
        // not hidden.
        if (!isLocalPlayer || isHidden)
        {
            return;
        }

        if (other.gameObject.CompareTag("Pickup") && other.gameObject.activeSelf)
        {
            // Only leaves the field: ClientPickupSpawner still lists it and pools it once on its
            // next refresh, so it is not pooled here.
            other.gameObject.SetActive(false);
            CallCmd_Pickup(1);
        }
    }

    public int NetworkbulletSpawnPosIndex
    {
        get
        {
            return bulletSpawnPosIndex;
        }
        set
        {
            // Dirty bit 2: score is 1, bulletSpawnPosIndex 2.
            SetSyncVar(value, ref bulletSpawnPosIndex, 2uL);
        }
    }

    protected static void InvokeCmdCmd_Pickup(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_Pickup called on client.");
        }
        else
        {
            ((PlayerController)obj).Cmd_Pickup((int)reader.ReadPackedUInt32());
        }
    }

    protected static void InvokeCmdCmd_ShowKillMessage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_ShowKillMessage called on client.");
        }
        else
        {
            ((PlayerController)obj).Cmd_ShowKillMessage(reader.ReadString());
        }
    }

    protected static void InvokeCmdCmd_UpdateSkin(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_UpdateSkin called on client.");
        }
        else
        {
            ((PlayerController)obj).Cmd_UpdateSkin();
        }
    }

    public void CallCmd_Pickup(int addedScore)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_Pickup called on server.");
        }
        else if (isServer)
        {
            Cmd_Pickup(addedScore);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_Pickup);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // Written as packed unsigned, so the score must not be negative.
            networkWriter.WritePackedUInt32((uint)addedScore);
            SendCommandInternal(networkWriter, 0, "Cmd_Pickup");
        }
    }

    public void CallCmd_ShowKillMessage(string killedName)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_ShowKillMessage called on server.");
        }
        else if (isServer)
        {
            Cmd_ShowKillMessage(killedName);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_ShowKillMessage);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(killedName);
            SendCommandInternal(networkWriter, 0, "Cmd_ShowKillMessage");
        }
    }

    public void CallCmd_UpdateSkin()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_UpdateSkin called on server.");
        }
        else if (isServer)
        {
            Cmd_UpdateSkin();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_UpdateSkin);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "Cmd_UpdateSkin");
        }
    }

    static PlayerController()
    {
        kCmdCmd_Pickup = 354788261;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController), kCmdCmd_Pickup, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_Pickup));
        kCmdCmd_ShowKillMessage = -704961138;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController), kCmdCmd_ShowKillMessage, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_ShowKillMessage));
        kCmdCmd_UpdateSkin = -1451629417;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController), kCmdCmd_UpdateSkin, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_UpdateSkin));
        NetworkCRC.RegisterBehaviour("PlayerController", 0);
    }
}
