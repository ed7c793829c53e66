/*
 * Drives an enemy bot on the server that cycles through roaming, pursuit and attack states,
 * steering toward a target and firing bullets, and mirrors shots, score and skin to clients
 * through RPCs. Update does its work only on the server: it falls back to roaming when the target
 * is gone or scaled to zero, lets CheckState start a new step only while stateIsActive is false,
 * and rotates toward the target. Whenever canShoot is true it also pushes the bot and fires.
 * Knockback mode chooses between slower shots with a push and faster shots with none. Clients only
 * draw muzzle flashes, cosmetic bullets, score text and sprites.
 */
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using LiteDB;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BotController : NetworkBehaviour
{
    public GameObject bulletObject;
    public Transform[] bulletSpawnPositions;
    public GameObject orangeMuzzleObject;
    /// <summary>
    /// The SyncVar hook runs OnChangeScore on clients when the server changes score.
    /// </summary>
    [SyncVar(hook = "OnChangeScore")]
    public int score;
    public Text visibleScoreText;
    /// <summary>
    /// State selector read by CheckState: 0 is roaming, 1 is pursuit and 2 is attack; any other
    /// value starts nothing.
    /// </summary>
    public int activeState;
    /// <summary>
    /// Seeds Unity's shared Random generator on the server in Start.
    /// </summary>
    public int initState;
    public string skinColor;
    /// <summary>
    /// Synced index that picks the bullet spawn transform in Start and is also sent as the sprite
    /// index to Rpc_UpdateSkin.
    /// </summary>
    [SyncVar]
    public int bulletSpawnPosIndex;
    public int skinIndex;

    public Vector3 rotation;
    /// <summary>
    /// Gates the move-and-fire step in Update; MoveTowards and RapidFireActivated clear it while
    /// they run.
    /// </summary>
    bool canShoot;
    /// <summary>
    /// True means the bot thrusts forward and fires slower bullets; false means the bot does not
    /// thrust and fires faster bullets.
    /// </summary>
    bool knockback;
    bool rapidFireAvailable;
    bool flashing;

    // [Stats]
    [SyncVar]
    public Vector3 playerSize = new Vector3(1, 1, 1);
    float damage = 7f;
    float speed = 7f;
    Vector3 bulletSize = new Vector3(0.8f, 0.8f, 1);

    // Other
    Rigidbody2D rb;
    public GameObject target;
    /// <summary>
    /// True while a Roaming or Pursuit step is pending; CheckState starts nothing until it is
    /// cleared.
    /// </summary>
    bool stateIsActive;
    bool invertRot;
    BotHealth health;
    public Transform muzzleSpawnPos;
    public Transform bulletSpawnPos;
    BotHandler botHandler;
    /// <summary>
    /// Latest RaycastAll result from CheckForObstacles.
    /// </summary>
    RaycastHit2D[] hit;

    // Use this for initialization
    void Start()
    {
        // Runs on every instance before the server check, since the client RPCs read
        // muzzleSpawnPos, the synced index and botHandler's skins.
        muzzleSpawnPos = bulletSpawnPos = bulletSpawnPositions[bulletSpawnPosIndex];
        
        health = GetComponent<BotHealth>();
        botHandler = GameObject.Find("BotHandler").GetComponent<BotHandler>();

        if (!isServer)
        {
            return;
        }

        Random.InitState(initState);
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), GetComponent<Collider2D>(), true);

        health = GetComponent<BotHealth>();
        rb = GetComponent<Rigidbody2D>();
     
        canShoot = true;
        rapidFireAvailable = true;
        knockback = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isServer)
        {
            return;
        }

        // A target scaled to zero on X counts as gone, as does a destroyed one, which Unity
        // compares equal to null.
        if (target == null || target.transform.localScale.x == 0)
        {
            activeState = 0;
        }

        CheckState();

        if (target != null)
        {
            rotation = target.transform.position - transform.position;
            Rotate(rotation);
        } else
        {
            // With no target the bot spins 3 degrees per frame and clears stateIsActive so
            // CheckState can start a fresh step.
            transform.Rotate(new Vector3(0, 0, 3));
            knockback = true;
            stateIsActive = false;
        }

        if (canShoot)
        {
            // Movement and firing share the canShoot gate, and MoveTowards clears it at once, so
            // the bot fires roughly one bullet every 0.25 s with knockback or every 0.4 s without.
            StartCoroutine(MoveTowards(transform.up));
            SpawnBullets(false, damage);
        }
    }

    void CheckState()
    {
        if (stateIsActive)
        {
            return;
        }

        switch (activeState)
        {
            case 0:
                StartCoroutine(Roaming());
                break;
            case 1:
                StartCoroutine(Pursuit());
                break;
            case 2:
                Attack();
                break;
        }
    }

    void CheckHealth()
    {
        // Rapid fire needs health at or below maxHealth divided by a random 5 to 7 (the int Range
        // excludes 8), and a spawnChance of 81 to 99, about a 19% roll. For example, maxHealth 70
        // with divisor 7 requires health of 10 or less.
        int spawnChance = Random.Range(0, 100);

        if (health.currentHealth <= health.maxHealth / Random.Range(5, 8) && spawnChance > 80 && rapidFireAvailable)
        {
            // Stopping every routine can cut a red flash short, so the sprite is reset to white;
            // RapidFireActivated restores canShoot when it ends.
            StopAllCoroutines();
            GetComponent<SpriteRenderer>().color = Color.white;

            StartCoroutine(RapidFireActivated());
            StartCoroutine(RapidFireCooldown());
        }
    }

    IEnumerator Roaming()
    {
        stateIsActive = true;

        // Check if player or another bot is within 3f
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, 3f);
      
        foreach (Collider2D hitCollider in hitColliders)
        {
            // && binds tighter than ||, so Player colliders pass this test as they are, while Bot
            // colliders pass only when they are not this bot.
            if (hitCollider.gameObject.CompareTag("Player") || hitCollider.gameObject.CompareTag("Bot") && hitCollider.gameObject != this.gameObject)
            {
                // If there is wall in the way, ignore
                if (CheckForObstacles(hitCollider.gameObject, 2f))
                {
                    continue;
                }

                // Otherwise, start pursuit
                target = hitCollider.gameObject;           
                stateIsActive = false;
                activeState = 1;
                StopCoroutine(Roaming());
                yield break;
            }
        }

        // No reachable target was found, so the bot waits 2 s before CheckState may roam again.
        yield return new WaitForSeconds(2f);
        stateIsActive = false;
    }

    bool CheckForObstacles(GameObject targetObject, float distance)
    {
        // Cast towards the target and keep all hits
        hit = Physics2D.RaycastAll(transform.position, (targetObject.transform.position - transform.position) + -transform.up * 0.05f, distance); // Offset of transform.up is to avoid intersecting anything at player position 

        // Iterate over the hits
        foreach (var item in hit)
        {
            // If there is a wall in the way
            if (item.transform.gameObject.CompareTag("Wall"))
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator Pursuit()
    {
        stateIsActive = true;
        invertRot = false;
        knockback = true;

        // Check if there is an intervening wall
        if (CheckForObstacles(target, 1f))
        {
            activeState = 0;
        }

        // If close to player, attack
        if (Vector3.Distance(target.transform.position, transform.position) <= Random.Range(0.6f, 1f))
        {
            // About 40% chance to do knockback attack else fast attack
            if (Random.Range(0, 100) > 60)
            {
                knockback = true;
                
            } else
            {
                knockback = false;
                // The fast-attack mode lasts 1.5 to 2.5 s before ResetKnockback restores
                // knockback.
                StartCoroutine(ResetKnockback());

            }

            activeState = 2;
        }

        yield return new WaitForSeconds(0.1f);
        stateIsActive = false;
    }

    IEnumerator ResetKnockback()
    {
        yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
        knockback = true;
    }

    /// <summary>
    /// Runs synchronously on each frame in state 2, because it never sets stateIsActive.
    /// </summary>
    void Attack()
    {
        // Make sure bot doesn't go straight forwards towards player during attack
        invertRot = true;

        // Check for any walls in the way
        if (CheckForObstacles(target, 1f))
        {
            activeState = 0;
        }

        if (Vector3.Distance(target.transform.position, transform.position) > Random.Range(1.3f, 2f))
        {
            activeState = 1;
        }

        CheckHealth();
    }

    /// <summary>
    /// Atan2 gives the world angle of dir. Subtracting 90 makes transform.up face dir; for example,
    /// dir (0, 1) gives 90 − 90 = 0, so there is no rotation.
    /// </summary>
    void Rotate(Vector3 dir)
    {
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        
        // Adding 90 instead turns up 180 degrees away from the target, so bullets, which travel
        // along −up, head at the target while the thrust pushes the bot back.
        if (invertRot)
        {
            angle += 90;
        } else
        {
            angle -= 90;
        }
       
        // Smoothly rotate to meet target
        if (activeState == 2) {
            // Attack turns faster (lerp factor 8 × deltaTime instead of 5 ×), and both branches
            // add ±5 degrees of jitter on each frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(angle + Random.Range(-5f, 5f), Vector3.forward), Time.deltaTime * 8f);
        } else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(angle + Random.Range(-5f, 5f), Vector3.forward), Time.deltaTime * 5f);

        }

    }

    IEnumerator MoveTowards(Vector3 dir)
    {
        canShoot = false;
        
        // Force is added once per call; the wait that follows sets the firing interval.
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
        // Skips when a flash is already running or health.delayed is false.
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

    [ClientRpc]
    private void Rpc_DestroyPickup(GameObject obj)
    {
        Destroy(obj);
    }

    private void SpawnBullets(bool randomizeRotation, float dmg)
    {
        GameObject bullet = Instantiate(bulletObject, bulletSpawnPos.position, transform.rotation);

        if (randomizeRotation)
        {
            // Spreads the shot ±10 degrees around the bot's facing; rapid fire uses this.
            bullet.transform.eulerAngles = new Vector3(0, 0, Random.Range(bullet.transform.eulerAngles.z - 10, bullet.transform.eulerAngles.z + 10));
        }

        bullet.transform.localScale = bulletSize;
        Bullet bullet_ = bullet.GetComponent<Bullet>();

        // The server copy carries the real damage; the visual copies made in Rpc_ShootBullet get
        // false.
        bullet_.isServer = true;
        bullet_.damage = dmg;
        bullet_.spawnedBy = this.gameObject;

        if (knockback)
        {
            // Bullets move along −up; the client copies use slightly lower speeds of 1.6 and 2.1.
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 1.75f;
        } else
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -bullet.transform.up * 2.25f;
        }
        
        // Call RPC
        Rpc_ShootBullet(bullet.transform.position, bullet.transform.rotation, dmg, knockback);
        Destroy(bullet, 0.8f);
    }

    [ClientRpc]
    private void Rpc_ShootBullet(Vector3 pos, Quaternion rot, float dmg, bool knockback)
    {
        // A host is both server and client, so this early return keeps it from spawning a second
        // bullet beside the server one.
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
        // Shifts the visual bullet 1/15 of a unit further along −up.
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
        // Blocks normal fire while 25 bullets at a third of damage leave 0.02 s apart, for at
        // least about 0.5 s.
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
        // Once used, rapid fire stays unavailable for 60 s.
        rapidFireAvailable = false;
        yield return new WaitForSeconds(60f);
        rapidFireAvailable = true;
    }


    /// <summary>
    /// For example, a pickup worth 50 adds 50 to score and 0.02 × 50 = 1 to damage, so damage 7
    /// becomes 8.
    /// </summary>
    public void Pickup(int addedScore)
    {
        this.score = this.score + addedScore;
        this.damage = this.damage + (0.02f * addedScore);
    }

    [ClientRpc]
    private void Rpc_UpdatePlayerScale()
    {
        StartCoroutine(LerpScale());
    }

    IEnumerator LerpScale()
    {
        float elapsedTime = 0;
        float totalTime = 1;

        while (elapsedTime < totalTime)
        {
            elapsedTime += Time.deltaTime;
            // Lerps from the current scale with a growing factor, so the scale reaches playerSize
            // once elapsedTime passes 1 s.
            this.transform.localScale = Vector3.Lerp(this.transform.localScale, playerSize, elapsedTime / totalTime);
            yield return null;
        }
    }

    void DestroyPickup(GameObject pickup)
    {
        Destroy(pickup, 0.1f);
    }

    [Command]
    public void Cmd_VisibleScore()
    {
        Rpc_VisibleScore();
    }

    [ClientRpc]
    public void Rpc_VisibleScore()
    {
        visibleScoreText.text = score.ToString();
    }

    [Command]
    public void Cmd_UpdateSkin()
    {
        Rpc_UpdateSkin(bulletSpawnPosIndex, skinColor);
    }

    [ClientRpc]
    public void Rpc_UpdateSkin(int skinID, string skinColour)
    {
        // An unknown colour name leaves the sprite unchanged, and skinID must be a valid index
        // into the chosen array.
        switch (skinColour)
        {
            case "Blue":
                this.gameObject.GetComponent<SpriteRenderer>().sprite = botHandler.skinsBlue[skinID];
                break;
            case "Green":
                this.gameObject.GetComponent<SpriteRenderer>().sprite = botHandler.skinsGreen[skinID];
                break;
            case "Mix":
                this.gameObject.GetComponent<SpriteRenderer>().sprite = botHandler.skinsMix[skinID];
                break;
            case "Orange":
                this.gameObject.GetComponent<SpriteRenderer>().sprite = botHandler.skinsOrange[skinID];
                break;
            case "Red":
                this.gameObject.GetComponent<SpriteRenderer>().sprite = botHandler.skinsRed[skinID];
                break;

        }
    }

    /// <summary>
    /// The hook receives the new value, stores it, refreshes the local text, then asks the server
    /// to push the text to every client.
    /// </summary>
    void OnChangeScore(int _score)
    {
        score = _score;
        visibleScoreText.text = score.ToString();
        Cmd_VisibleScore();
    }

    Vector3 GetMouseDirection()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        return (Input.mousePosition - screenPos).normalized;
    }

    public int NetworkbulletSpawnPosIndex
    {
        get
        {
            return bulletSpawnPosIndex;
        }
        set
        {
            // SetSyncVar marks dirty bit 2 so the next network sync sends the new index.
            SetSyncVar(value, ref bulletSpawnPosIndex, 2uL);
        }
    }
}
