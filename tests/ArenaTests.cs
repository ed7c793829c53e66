/*
 * Plays the arena end to end through GameTest. Each test starts a fresh, seeded world and types
 * player lines such as tap, drag, release, wait and show. It then asserts on objects found by tag
 * or name, their components, PlayerPrefs and the captured console text. Most tests enter through
 * EnterArena, whose wait decides whether the ship is still inside its 3 s of spawn protection:
 * 0.1, 0.5 or 1 keep it protected, and the default 3.2 goes past it. Player and Bots search the
 * scene on every access, so a destroyed bot drops out of Bots at once.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class ArenaTests : GameTest
{
    /// <summary>
    /// Counts only bullets still tagged in the scene. It falls back to zero once the ship stops
    /// firing and its bullets are gone, which the joystick and ability tests rely on.
    /// </summary>
    static int BulletsOf(GameObject ship) => GameObject.FindGameObjectsWithTag("Bullet").Count(b => b.GetComponent<Bullet>().spawnedBy == ship);

    [Fact]
    public void PlayNowBringsTheNamedPlayerBotsBoardsAndPing()
    {
        Start();
        // The first second lets the start scene log in and open the lobby before the name is typed
        // and Play is tapped.
        Type("wait 1", "type UsernameInputField Ace", "tap PlayButton", "wait 1.5");
        Assert.Equal("Ace", Player.GetComponent<Name>().nameText.text);
        Assert.Equal("Blue 0", Player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(9, Bots.Length);
        Assert.All(Bots, b => Assert.NotEmpty(b.GetComponent<Name>()._name));
        Assert.All(Bots, b => Assert.NotNull(b.GetComponent<SpriteRenderer>().sprite));
        // The expected board is the nine bots plus Ace at 0. OrderByDescending is stable, so Ace,
        // appended last, loses any tie with a bot, and its local line is expected to read rank 10.
        var top = Bots.Select(b => (b.GetComponent<Name>()._name, b.GetComponent<BotController>().score)).Append(("Ace", 0))
            .OrderByDescending(p => p.Item2).Take(5).Select(p => p.Item1).ToArray();
        for (int i = 0; i < 5; i++) Assert.Equal((i + 1) + " - " + top[i], Get<Text>("Leaderboard" + (i + 1)).text);
        Assert.Equal("10 - You", Get<Text>("#LocalPlayer").text);
        Assert.Equal("Ping:  0 ms", Get<Text>("PingText").text);
    }

    [Fact]
    public void AnEmptyNameReadsUnnamedOnTheBoard()
    {
        EnterArena(1);
        // No name was typed, so the board shows Unnamed. The 1000 picked up puts the player first
        // and shows on its own score text.
        Player.GetComponent<PlayerController>().CallCmd_Pickup(1000);
        Type("wait 1.1");
        Assert.Equal("1 - Unnamed", Get<Text>("Leaderboard1").text);
        Assert.Equal("1 - You", Get<Text>("#LocalPlayer").text);
        Assert.Equal("1000", Player.GetComponent<PlayerController>().visibleScoreText.text);
    }

    [Fact]
    public void DamageAfterSpawnProtectionMovesTheBarAndExitReturnsWithCredits()
    {
        EnterArena(1);
        Health health = Player.GetComponent<Health>();
        // One second after play the ship is still protected, so this hit leaves the bar at 100
        // when it is read 2.2 s later.
        health.CallCmd_TakeDamage(30, Bots[0]);
        Type("wait 2.2");
        Assert.Equal(100, health.healthBar.value);
        // At 3.2 s protection is over, so the same 30 gives 100 - 30 = 70 on both health and bar,
        // compared to one decimal place.
        health.CallCmd_TakeDamage(30, Bots[0]);
        Type("wait 0.02");
        Assert.Equal(70, health.currentHealth, 1);
        Assert.Equal(70, health.healthBar.value, 1);
        // The prefs file is new for each test, so the 12 picked up become exactly the stored
        // Credits once Exit leads back to the lobby.
        Player.GetComponent<PlayerController>().CallCmd_Pickup(12);
        Assert.Contains("== scene Client_Lobby", Type("tap ExitButton", "wait 1", "show"));
        Assert.Equal(12, PlayerPrefs.GetInt("Credits"));
    }

    [Fact]
    public void TheJoystickMovesItsKnobWithinReachAndSteersAFiringShip()
    {
        EnterArena(0.5f);
        // A drag of 60 moves the knob only 48. A drag of 500 stops it at a reach of 80.
        Type("drag Joystick 60 0");
        Assert.Equal(new Vector2(48, 0), Get<RectTransform>("Knob").anchoredPosition);
        Type("drag Joystick 500 0");
        Assert.Equal(new Vector2(80, 0), Get<RectTransform>("Knob").anchoredPosition);
        Type("wait 1");
        // With the stick held to the right, the ship turns to about 270 degrees around z and moves
        // along +x. Its name stays 0.3 above it and its health bar 0.3 below.
        Assert.InRange(Player.transform.eulerAngles.z, 260, 280);
        Assert.Equal(Player.transform.position + new Vector3(0, 0.3f), Player.GetComponent<Name>().nameText.transform.position);
        Assert.Equal(Player.transform.position + new Vector3(0, -0.3f), Player.GetComponent<Health>().healthBar.transform.position);
        Assert.True(Player.transform.position.x > 0.1f);
        Assert.True(BulletsOf(Player) > 0);
        // Releasing centres the knob and stops the firing, so after a second no bullet of the ship
        // is left.
        Type("release Joystick", "wait 1");
        Assert.Equal(Vector2.zero, Get<RectTransform>("Knob").anchoredPosition);
        Assert.Equal(0, BulletsOf(Player));
    }

    [Fact]
    public void TheAbilityButtonFiresABurstThenCoolsDown()
    {
        EnterArena(0.5f);
        // Holding the ability button for 0.4 s fires a burst of 15 to 25 bullets.
        Type("drag AbilityButton 0 0", "wait 0.4", "release AbilityButton");
        Assert.InRange(BulletsOf(Player), 15, 25);
        // A second later the burst's bullets are gone and the ability is still cooling down, so a
        // second hold fires nothing.
        Type("wait 1", "drag AbilityButton 0 0", "wait 0.4", "release AbilityButton");
        Assert.Equal(0, BulletsOf(Player));
    }

    [Fact]
    public void PickupsAroundThePlayerAreCollectedAndReplacedWithoutReachingThePoolTwice()
    {
        EnterArena(0.5f);
        GameObject[] pickups = GameObject.FindGameObjectsWithTag("Pickup");
        Assert.Equal(200, pickups.Length);
        // All 200 pickups start within 3 units of the ship.
        Assert.All(pickups, p => Assert.InRange(Vector3.Distance(p.transform.position, Player.transform.position), 0, 3.01f));
        // Placing a pickup on the ship collects it within 0.1 s: it is deactivated and the score
        // becomes 1.
        pickups[0].transform.position = Player.transform.position;
        Type("wait 0.1");
        Assert.False(pickups[0].activeSelf);
        Assert.Equal(1, Player.GetComponent<PlayerController>().score);
        // After the ship moves, pickups are replaced. The checks below require the first pool list
        // to hold no object twice and the total to stay at 200.
        Player.transform.position += new Vector3(2, 0, 0);
        Type("wait 2.5");
        Assert.Same(Player.GetComponent<ObjectPoolClient>(), ObjectPoolClient.instance);
        var pool = Player.GetComponent<ObjectPoolClient>().pooledObjects[0];
        Assert.Equal(pool.Count, pool.Distinct().Count());
        Assert.Equal(200, GameObject.FindGameObjectsWithTag("Pickup").Length);
    }

    [Fact]
    public void KillingABotGivesHalfItsScoreAndTheKillMessage()
    {
        EnterArena();
        GameObject bot = Bots[0];
        int score = bot.GetComponent<BotController>().score;
        string name = bot.GetComponent<Name>()._name;
        // A second hit in the same frame, after the health reached zero, counts for nothing.
        bot.GetComponent<BotHealth>().CallCmd_TakeDamage(1000, Player);
        bot.GetComponent<BotHealth>().CallCmd_TakeDamage(1000, Player);
        // The explosion exists at once, while the bot is destroyed only by the next frame.
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Type("wait 0.02");
        Assert.True(bot == null);
        // Integer division halves the bot's score: a bot at 45 would give 22.
        Assert.Equal(score / 2, Player.GetComponent<PlayerController>().score);
        Assert.Equal("You killed " + name, Get<Text>("KillMessage").text);
        // Reads the explosion count from the line "N explosions" in the show output.
        int Explosions() => int.Parse(Regex.Match(Type("show"), @"(\d+) explosions").Groups[1].Value);
        int explosions = Explosions();
        // Two 100-point hits on the player in a row must add one explosion, not two, just as the
        // second hit on the bot counted for nothing.
        Player.GetComponent<Health>().CallCmd_TakeDamage(100, Bots[0]);
        Player.GetComponent<Health>().CallCmd_TakeDamage(100, Bots[0]);
        Assert.Equal(explosions + 1, Explosions());
    }

    [Fact]
    public void TheChosenSkinAndColourShowOnTheShipAndFlippedControlsSwapSides()
    {
        Start();
        // Escape closes the settings after Flip Controls. The Red skin is then chosen and selected
        // before Play.
        Type("wait 1", "tap SettingsButton", "tap FlipControlsButton", "key Escape", "tap SkinsButton", "wait 1", "tap RedButton", "tap SelectButton",
            "wait 1", "tap PlayButton", "wait 0.5");
        Assert.Equal("Red 0", Player.GetComponent<SpriteRenderer>().sprite.name);
        // With flipped controls the joystick sits at x 1080 and the ability button at 200.
        Assert.Equal(1080, GameObject.Find("Joystick").transform.position.x);
        Assert.Equal(200, GameObject.Find("AbilityButton").transform.position.x);
    }

    [Fact]
    public void BotsHuntTheShipAndTheirHitsLowerHealthAndFlashIt()
    {
        EnterArena(0.1f);
        SpriteRenderer look = Player.GetComponent<SpriteRenderer>();
        bool flashed = false;
        // Steps one frame at a time, at most 500, stopping at the first frame where the ship's
        // colour has no green, which counts as the hit flash. Health and the bots' targets are
        // checked right after that frame.
        for (int i = 0; i < 500 && !flashed; i++)
        {
            Engine.Step();
            flashed = look.color.g == 0;
        }
        Assert.True(flashed);
        Assert.True(Player.GetComponent<Health>().currentHealth < 100);
        Assert.Contains(Bots, b => b.GetComponent<BotController>().target == Player);
    }

    [Fact]
    public void FarOpponentsShowAsRadarMarkersAtTheBorderAndNearOnesAsThemselves()
    {
        EnterArena(0.1f);
        GameObject bot = Bots[0];
        Transform playerPos = bot.transform.Cast<Transform>().First(t => t.name == "PlayerPos");
        Transform borderPos = bot.transform.Cast<Transform>().First(t => t.name == "BorderPos");
        Assert.Equal(LayerMask.NameToLayer("Invisible"), playerPos.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Radar"), borderPos.gameObject.layer);
        // A far bot's marker sits 1.8 from the player, compared to two decimals. Moving the bot
        // 0.5 away swaps which child is on the Radar layer after one frame.
        Assert.Equal(1.8f, Vector3.Distance(borderPos.position, Player.transform.position), 2);
        bot.transform.position = Player.transform.position + new Vector3(0.5f, 0, 0);
        Type("wait 0.02");
        Assert.Equal(LayerMask.NameToLayer("Radar"), playerPos.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Invisible"), borderPos.gameObject.layer);
    }

    [Fact]
    public void PausingAndComingBackLosesTheShip()
    {
        EnterArena(1);
        // Pausing and resuming costs the ship: a second later its health is 0 and the death screen
        // is fully shown.
        Type("pause", "resume", "wait 1");
        Assert.Equal(0, Player.GetComponent<Health>().currentHealth);
        Assert.Equal(1, GameObject.Find("DeathScreen").GetComponent<CanvasGroup>().alpha);
    }

    [Theory]
    [InlineData(ShowResult.Finished)]
    [InlineData(ShowResult.Skipped)]
    public void TheDeathScreenFadesInAndItsAdRaisesTheCredits(ShowResult result)
    {
        EnterArena();
        Player.GetComponent<PlayerController>().CallCmd_Pickup(40);
        // The joystick stays held through the death: the hidden ship must not play on.
        Type("drag Joystick 60 0", "tap MenuButton", "wait 4");
        Assert.Equal(1, GameObject.Find("DeathScreen").GetComponent<CanvasGroup>().alpha);
        // The percentage text ends in %, which is trimmed before parsing.
        int percent = int.Parse(Get<Text>("PercentageText").text.TrimEnd('%'));
        Assert.Contains(percent, new[] { 50, 75, 100 });
        int earned = int.Parse(Get<Text>("DeathCreditsText").text.Substring("Credits: ".Length));
        Assert.InRange(earned, 40, 42);
        // The ad's result is set for this test and put back to Finished in finally, so later tests
        // see Finished even if typing throws.
        Advertisement.resultForTests = result;
        try { Type("tap WatchAdButton", "wait 0.1"); }
        finally { Advertisement.resultForTests = ShowResult.Finished; }
        // A finished ad raises the credits by the percentage, truncated: 40 earned at 75 % gives
        // (int)(40 × 1.75) = 70. A skipped ad leaves the 40.
        int credits = result == ShowResult.Finished ? (int)(earned * (1 + percent / 100f)) : earned;
        Assert.Equal(credits, PlayerPrefs.GetInt("Credits"));
        Assert.Equal("Last earned credits: " + credits, Get<Text>("LastEarnedCredits").text);
        Assert.Equal(result == ShowResult.Finished, GameObject.Find("AwardText") != null);
    }

    [Fact]
    public void TheInterstitialShowsOnceInTheNextLobbyAfter180StoredSeconds()
    {
        Start();
        Type("wait 1.5");
        // The stored AdTimer counts the seconds spent, so about 1.5 s after start it lies between
        // 1 and 2.
        Assert.InRange(PlayerPrefs.GetFloat("AdTimer"), 1, 2);
        PlayerPrefs.SetFloat("AdTimer", 180);
        // Two round trips from the lobby to the arena and back follow. Exactly one printed line
        // may mention the interstitial, and afterwards the timer must have started again near 0.
        string shown = Type("wait 2", "tap PlayButton", "wait 1", "tap ExitButton", "wait 2", "tap PlayButton", "wait 1", "tap ExitButton", "wait 2");
        Assert.Single(shown.Split('\n'), l => l.Contains("interstitial"));
        Assert.InRange(PlayerPrefs.GetFloat("AdTimer"), 0, 5);
    }

    [Fact]
    public void ABotHandlerSkinCommandLeavesShipsItDidNotSpawn()
    {
        EnterArena(0.5f);
        Sprite before = Player.GetComponent<SpriteRenderer>().sprite;
        // Skin 3 is sent for the player's ship, which the bot handler did not spawn, so its sprite
        // must stay the same.
        GameObject.Find("BotHandler").GetComponent<BotHandler>().CallCmd_UpdateSkin(Player, 3);
        Assert.Equal(before, Player.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void AFileOfLinesGoesFromTheStartThroughTheArenaAndBack()
    {
        Start();
        // Plays a whole script of lines from the start folder's example file. The last check looks
        // for the lobby only after the first game scene, so the run must come back from the arena.
        string screens = Type(File.ReadAllLines("../../../../start/example.txt"));
        Assert.Contains("== scene Client_Game", screens);
        Assert.Contains("player Ace", screens);
        Assert.Contains("== scene Client_Lobby", screens.Substring(screens.IndexOf("== scene Client_Game")));
    }
}
