/*
 * Plays the start and lobby scenes through GameTest. Arguments passed to Start change what the
 * master server does: --master off, --room 0, --game-version and --property. Each test types lines
 * and checks the printed dialogs and scene dumps, the found UI components, PlayerPrefs and the
 * counters of Host.master. A second Start in one test clears the world but keeps the same prefs
 * file, and that is how settings are shown to outlast a run.
 */
using System.IO;
using MasterServerKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void StartSceneLogsInAndOpensLobbyWhoseTitleGrows()
    {
        Start();
        // The dialog is read at 0.12 s, while the login is still going.
        Assert.Contains("[dialog] Connecting to       server...", Type("wait 0.12"));
        string screen = Type("wait 1", "show");
        Assert.Contains("== scene Client_Lobby", screen);
        // The title's font size reaches 177 by the time the lobby is shown, so the check depends
        // on the exact time waited.
        Assert.Contains("text Title: SHIPS [size 177]", screen);
    }

    [Fact]
    public void WithoutMasterServerTheStartSceneShowsItsError()
    {
        // With the master server off, the start scene never leaves and shows its error text.
        Start("--master", "off");
        string screen = Type("wait 1", "show");
        Assert.Contains("== scene Client_Start", screen);
        Assert.Contains("text ErrorText", screen);
    }

    [Fact]
    public void EscapeClosesSettingsAndTutorialLeavesCustomizeAndOtherwiseQuits()
    {
        Start();
        Type("wait 1", "tap SettingsButton", "key Escape");
        Assert.Null(GameObject.Find("SettingsScreen"));
        Type("tap TutorialButton", "key Escape");
        Assert.Null(GameObject.Find("Tutorial"));
        // Escape from the skins screen, followed by a second's wait, brings the menu mask back to
        // a height of 500.
        Type("tap SkinsButton", "wait 1", "key Escape", "wait 1");
        Assert.Equal(500, Get<RectTransform>("MenuMask").sizeDelta.y, 1);
        // Escape asks to quit only when no settings, tutorial or skins screen is open, so nothing
        // has requested a quit until this last key.
        Assert.False(Engine.quitRequested);
        Assert.Contains("Application.Quit()", Type("key Escape"));
    }

    [Fact]
    public void NextAndPreviousWrapAroundTheSkinsWithTheirPrices()
    {
        Start();
        // Previous from the first skin wraps round to the last one, priced 6860. Next brings back
        // the owned first skin, and Next again shows the 35-credit skin.
        Type("wait 1", "tap SkinsButton", "wait 1", "tap PreviousButton", "wait 0.5");
        Assert.Equal("Price: 6860 credits", Get<Text>("SkinPrice").text);
        Type("tap NextButton", "wait 0.5");
        Assert.Equal("Owned", Get<Text>("SkinPrice").text);
        Type("tap NextButton", "wait 0.5");
        Assert.Equal("Price: 35 credits", Get<Text>("SkinPrice").text);
    }

    [Fact]
    public void BuyingASkinNeedsEnoughCredits()
    {
        Start();
        // A fresh prefs file holds no credits, so the first Select is refused. With 200 credits,
        // the purchase leaves 200 - 140 = 60 and selects skin 2.
        Type("wait 1", "tap SkinsButton", "wait 1", "tap NextButton", "wait 0.5", "tap NextButton", "wait 0.5", "tap SelectButton");
        Assert.Equal("Not enough credits.", Get<Text>("SelectMessage").text);
        PlayerPrefs.SetInt("Credits", 200);
        Type("tap SelectButton");
        Assert.Equal("Skin bought and selected.", Get<Text>("SelectMessage").text);
        Assert.Equal(200 - 4 * 35, PlayerPrefs.GetInt("Credits"));
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedSkinID"));
        Assert.Equal("Owned", Get<Text>("SkinPrice").text);
    }

    [Fact]
    public void SettingsAndNameAreThereInASecondRunAndAfterAGame()
    {
        Start();
        Type("wait 1", "tap SettingsButton", "slide MusicSlider 0", "slide SFXSlider 0.6", "tap FlipControlsButton", "key Escape",
            "type UsernameInputField Ace", "tap PlayButton", "wait 1", "tap ExitButton", "wait 1");
        Assert.Equal("Ace", Get<InputField>("UsernameInputField").text);
        // The second Start keeps the prefs file, so the sliders, flip checkmark and name must come
        // back from it.
        Start();
        Type("wait 1", "tap SettingsButton", "wait 0.1");
        Assert.Equal(0, Get<Slider>("MusicSlider").value);
        Assert.Equal(0.6f, Get<Slider>("SFXSlider").value);
        // A music level of 0 silences the camera's audio source.
        Assert.Equal(0, Get<AudioSource>("Main Camera").volume);
        Assert.NotNull(GameObject.Find("Checkmark"));
        Assert.Equal("Ace", Get<Text>("Text").text);
        Assert.Equal("Ace", Get<UsernameInput>("Username").username);
    }

    [Fact]
    public void PlayNowJoinsOnceAndAFullServerAlerts()
    {
        Start("--room", "0");
        // Tapping Play twice quickly must make only one request. With no rooms, that request opens
        // a single alert and the player stays in the lobby.
        string screen = Type("wait 1", "tap PlayButton", "tap PlayButton", "wait 0.2", "show");
        Assert.Single(WindowManager.openWindows);
        Assert.Contains("dialog Client_AlertDialog: ERROR: No available games.", screen);
        Assert.Contains("== scene Client_Lobby", screen);
        // A failed request leaves the button free for another try.
        Assert.Contains("[dialog] ERROR: No available games.", Type("tap PlayButton", "wait 0.2"));
    }

    [Fact]
    public void AnotherServerVersionSendsThePlayerBackWithOneAlertAndUncounted()
    {
        // A server on another version sends the player back to the lobby with one alert and does
        // not count the player.
        Start("--game-version", "1.18");
        string screen = Type("wait 1", "tap PlayButton", "wait 1", "show");
        Assert.Contains("== scene Client_Lobby", screen);
        Assert.Contains("dialog Client_AlertDialog: ERROR: Please update the game", screen);
        Assert.Single(WindowManager.openWindows);
        Assert.Equal(0, Host.master.numPlayers);
    }

    [Fact]
    public void TheLobbyCountsThisPlayerWhileInAGame()
    {
        Start();
        Assert.Contains("Num players 0", Type("wait 1"));
        Type("tap PlayButton", "wait 1");
        Assert.Equal(1, Host.master.numPlayers);
        int inGame = -1;
        // Ping reports through its callback how many players are in a game, so the test waits a
        // moment before reading it.
        ClientAPI.Ping(n => inGame = n);
        Type("wait 0.1");
        Assert.Equal(1, inGame);
        Type("tap ExitButton", "wait 1");
        // After leaving the game, the count printed in the lobby returns to 0 within the next 3 s.
        Assert.Contains("Num players 0", Type("wait 3"));
    }

    [Fact]
    public void TheDatabaseAddonReturnsStoredPropertiesAndDefaults()
    {
        Start("--property", "motd=Welcome", "--property", "level=3");
        // A stored property comes back with its stored value. A missing one comes back with the
        // default typed after its name.
        string said = Type("wait 1", "property motd none", "property level 5", "property missing 7", "property gone hello");
        Assert.Contains("> property motd = Welcome", said);
        Assert.Contains("> property level = 3", said);
        Assert.Contains("> property missing = 7", said);
        Assert.Contains("> property gone = hello", said);
    }
}
