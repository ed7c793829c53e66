/*
 * For the local player only, works out every half second where this player ranks among visible
 * players and all bots by score. If it is in the top ten, it writes that 1-based rank into the
 * "#LocalPlayer" text. Outside the top ten, the text keeps its last value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using System.Linq;

public class LocalLeaderboard : NetworkBehaviour
{        
    Text localPlayerText;
    /// <summary>
    /// This field is refilled and cleared on each pass, since a leftover entry would make the next
    /// Add throw.
    /// </summary>
    Dictionary<GameObject, int> dict = new Dictionary<GameObject, int>();

    void Start ()
    {
        // Only the local player's instance drives the on-screen rank; copies of other players
        // return here.
        if(!isLocalPlayer)
            return;

        localPlayerText = GameObject.Find("#LocalPlayer").GetComponent<Text>();
        StartCoroutine("GetScore");
    }

    IEnumerator GetScore()
    {
        yield return new WaitForSeconds(0.5f);

        var players = new List<GameObject>();
        foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
        {
            if(!player.GetComponent<PlayerController>().isHidden)
            {
                players.Add(player);
            }
        }

        foreach (var bot in GameObject.FindGameObjectsWithTag("Bot"))
        {
            players.Add(bot);
        } 

        foreach (var player in players)
        {
            if(player.CompareTag("Player"))
            {
                dict.Add(player, player.GetComponent<PlayerController>().score);
            }
            else
            {
                dict.Add(player, player.GetComponent<BotController>().score);
            }            
        }

        for (int i = 0; i < players.Count; i++)
        {
            int row = 0;
            // Take(10) limits the search to the ten highest scores, so a lower-ranked player never
            // matches below.
            foreach (var item in dict.OrderByDescending(r => r.Value).Take(10))
            {
                if(item.Key.gameObject == this.gameObject)
                {
                    // Integer addition runs first, so a player at 0-based row 1 shows "2 - You".
                    localPlayerText.text = row + 1 + " - You";
                }
                row++;                
            }
        }

        dict.Clear();

        yield return new WaitForSeconds(0.5f);

        StartCoroutine("GetScore");
    }
}
