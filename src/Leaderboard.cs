/*
 * On the server only, rebuilds the shared leaderboard every half second. Each pass gathers visible
 * players and all bots, ranks them by score and sends the names of the top five to
 * GlobalLeaderboard with their row index. A reset call on GlobalLeaderboard comes before the rows
 * are written, and the pass then restarts itself.
 */
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Leaderboard : NetworkBehaviour
{
    GlobalLeaderboard globalLeaderboard;

    /// <summary>
    /// This field is reused across passes, so it must be emptied after each one; otherwise the next
    /// Add for the same object would throw on the duplicate key.
    /// </summary>
    Dictionary<GameObject, int> dict = new Dictionary<GameObject, int>();

    void Start()
    {
        // Clients return here, so only the server's copy runs the loop and issues leaderboard
        // updates.
        if (!isServer)
            return;

        globalLeaderboard = GameObject.Find("LeaderboardCanvas").GetComponent<GlobalLeaderboard>();
        StartCoroutine("GetScore");
    }

    IEnumerator GetScore()
    {
        yield return new WaitForSeconds(0.5f);

        globalLeaderboard.CallCmd_ResetAll();

        var players = new List<GameObject>();
        foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
        {
            // Hidden players are left out of the ranking, while bots are always included.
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
            // The tag decides which controller the score is read from.
            if(player.CompareTag("Player"))
            {
                dict.Add(player, player.GetComponent<PlayerController>().score);
            }
            else
            {
                dict.Add(player, player.GetComponent<BotController>().score);
            }
        }

        int row = 0;
        // row is 0-based, and the highest score goes to row 0. Tied scores have no
        // guaranteed order.
        foreach (var item in dict.OrderByDescending(r => r.Value).Take(5))
        {
            // With scores 12, 7 and 3, the names go to rows 0, 1 and 2. A sixth or later entry is
            // dropped by Take(5).
            UpdateLeaderboard(item.Key, row);
            row++;
        }

        dict.Clear();

        yield return new WaitForSeconds(0.5f);

        // Restarting by name after the wait makes this an endless half-second loop for the
        // server's lifetime.
        StartCoroutine("GetScore");
    }

    void UpdateLeaderboard(GameObject key, int row)
    {
        globalLeaderboard.CallCmd_UpdateLeaderboard(row, key.GetComponent<Name>()._name);
    }
}
