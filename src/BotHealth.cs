/*
 * Tracks a networked bot's health, keeps its slider in step, and handles its death. The server
 * changes the synced health values, and the hooks and Rpc_UpdateHealth copy them into each
 * client's slider. Damage comes in through Cmd_TakeDamage (reached through CallCmd_TakeDamage) or
 * through Server_TakeDamage. Both ignore hits until the Delay coroutine started in Start has
 * finished. At zero health the bot asks BotHandler for a new bot, passes part of its score to the
 * killer, and is destroyed on the server and, through RPCs, on clients.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BotHealth : NetworkBehaviour {
    public Slider healthBar;

    /// <summary>
    /// The hook runs on clients when the server changes this value, and the hook itself must store
    /// it, since a hooked SyncVar is not assigned for it.
    /// </summary>
    [SyncVar(hook = "OnChangeMaxHealth")]
    public float maxHealth;
    [SyncVar(hook = "OnChangeCurrentHealth")]
    public float currentHealth;

    /// <summary>
    /// Stays false until Delay finishes, and both damage methods return early while it is false.
    /// </summary>
    public bool delayed = false;

    public GameObject explosionSquare;

    void Start () {
        StartCoroutine("Delay");
    }

    /// <summary>
    /// Shows the bot at 30% opacity for three seconds, then restores full opacity and lets damage
    /// through.
    /// </summary>
    IEnumerator Delay()
    {
        delayed = false;
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        Color color = rend.color;
        color.a = 0.3f;
        rend.color = color;
        yield return new WaitForSeconds(3f);
        color.a = 1f;
        rend.color = color;
        delayed = true;
    }

    [Command]
    public void Cmd_TakeDamage(float amount, GameObject transferTo)
    {
        if (!isServer)
            return;

        // The health check stops a second hit that arrives before destruction from spawning
        // another bot or paying out the score twice.
        if (!delayed || currentHealth <= 0)
            return;

        // Example: 10 health and 15 damage leaves -5, so the kill branch runs.
        currentHealth -= amount;
        if (currentHealth <= 0)
        {
            GameObject.Find("BotHandler").GetComponent<BotHandler>().SpawnBot();
            GameObject.Find("BotHandler").GetComponent<BotHandler>().spawnedBots.Remove(gameObject);

            if(transferTo != null && transferTo.CompareTag("Player"))
            {
                // A killing player gets half this bot's score, while Server_TakeDamage gives a
                // player a quarter.
                transferTo.GetComponent<PlayerController>().CallCmd_Pickup(GetComponent<BotController>().score / 2);
                transferTo.GetComponent<PlayerController>().CallCmd_ShowKillMessage(GetComponent<Name>()._name);
            }
            else if (transferTo != null && transferTo.CompareTag("Bot"))
            {
                transferTo.GetComponent<BotController>().Pickup(GetComponent<BotController>().score / 2);
            }

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            Rpc_SpawnExplosion();
            Rpc_DestroyBot(gameObject);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Does the same work as Cmd_TakeDamage but is called directly on the server, for hits from bot
    /// bullets.
    /// </summary>
    public void Server_TakeDamage(float amount, GameObject transferTo)
    {
        if (!isServer)
            return;

        if (!delayed || currentHealth <= 0)
            return;

        currentHealth -= amount;
        if (currentHealth <= 0)
        {
            GameObject.Find("BotHandler").GetComponent<BotHandler>().SpawnBot();
            GameObject.Find("BotHandler").GetComponent<BotHandler>().spawnedBots.Remove(gameObject);

            if (transferTo != null && transferTo.CompareTag("Player"))
            {
                transferTo.GetComponent<PlayerController>().CallCmd_Pickup(GetComponent<BotController>().score / 4);
            }
            else if (transferTo != null && transferTo.CompareTag("Bot"))
            {
                transferTo.GetComponent<BotController>().Pickup(GetComponent<BotController>().score / 2);
            }

            Rpc_SpawnExplosion();
            Rpc_DestroyBot(gameObject);
            Destroy(gameObject);
        }
    }

    [ClientRpc]
    void Rpc_DestroyBot(GameObject bot)
    {
        Destroy(bot);
    }

    [ClientRpc]
    void Rpc_SpawnExplosion()
    {
        GameObject square = Instantiate(explosionSquare, transform.position, Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)));
        square.transform.localScale = new Vector3(2f, 2f, 2f);
    }

    [Command]
    void Cmd_Hide()
    {
        gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
        Rpc_Hide();
    }

    [ClientRpc]
    void Rpc_Hide()
    {
        gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
    }

    [Command]
    public void Cmd_ChangeCurrentHealth(float addedHealth)
    {
        currentHealth += addedHealth;
        // Example: 90 health plus 20 with a maximum of 100 is clamped to 100.
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
        healthBar.value = currentHealth;

    }

    [Command]
    public void Cmd_ChangeMaxHealth(float addedHealth)
    {
        maxHealth += addedHealth;
        healthBar.value = currentHealth;

    }

    /// <summary>
    /// Clamps to the maximum here as well, so a client's slider never shows more than maxHealth.
    /// </summary>
    void OnChangeCurrentHealth(float health)
    {
        currentHealth = health;
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
        healthBar.value = currentHealth;
    }
    void OnChangeMaxHealth(float health)
    {
        maxHealth = health;
        healthBar.maxValue = maxHealth;
    }

    [ClientRpc]
    public void Rpc_UpdateHealth(float currentHP, float maxHP)
    {
        // The maximum is set before the current value because the slider clamps its value to
        // maxValue.
        maxHealth = maxHP;
        healthBar.maxValue = maxHealth;
        currentHealth = currentHP;
        healthBar.value = currentHealth;
    }

    private static int kCmdCmd_TakeDamage;

    /// <summary>
    /// Reads the arguments in the same order CallCmd_TakeDamage writes them: the amount, then the
    /// damage source.
    /// </summary>
    protected static void InvokeCmdCmd_TakeDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_TakeDamage called on client.");
        }
        else
        {
            ((BotHealth)obj).Cmd_TakeDamage(reader.ReadSingle(), reader.ReadGameObject());
        }
    }

    public void CallCmd_TakeDamage(float amount, GameObject transferTo)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_TakeDamage called on server.");
        }
        else if (isServer)
        {
            // A host already runs the server, so the command executes directly without sending a
            // message.
            Cmd_TakeDamage(amount, transferTo);
        }
        else
        {
            // Otherwise the amount and source are written after the command id and this object's
            // netId, then sent to the server.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_TakeDamage);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(amount);
            networkWriter.Write(transferTo);
            SendCommandInternal(networkWriter, 0, "Cmd_TakeDamage");
        }
    }

    static BotHealth()
    {
        kCmdCmd_TakeDamage = 583219117;
        // Registration routes incoming messages that carry this command id to
        // InvokeCmdCmd_TakeDamage.
        NetworkBehaviour.RegisterCommandDelegate(typeof(BotHealth), kCmdCmd_TakeDamage, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_TakeDamage));
        NetworkCRC.RegisterBehaviour("BotHealth", 0);
    }
}
