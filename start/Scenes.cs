// The start's scenes and prefabs, built in code with the names, tags, child order and wiring the scripts look up.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the prefabs once in `Setup` and registers one builder per scene; each builder wires
/// objects through the static prefab fields, so `Setup` must run before any scene loads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Keeps the 0 to 4 order that `Rpc_UpdateSkin` maps colour names to, Blue 0 to Red 4. The
    /// lobby's colour buttons follow it left to right at x = -200 + 100·i, so Blue sits at -200 and
    /// Red at 200.
    /// </summary>
    public static readonly string[] Colours = { "Blue", "Green", "Mix", "Orange", "Red" };
    static GameObject bullet, explosion, bulletExplosion, muzzle, pickup, bot, player;
    /// <summary>
    /// Kept from `Setup` for the game scene's GameVersion object, which is built later when
    /// Client_Game loads.
    /// </summary>
    static float version;

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps the local position it is given
    /// rather than its world one.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Every UI object gets a RectTransform first, then its anchored position and size. A height of
    /// 0 matters elsewhere, since `Host.Visible` treats everything under such an object as hidden.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
    {
        GameObject go = Make(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(w, h);
        return go;
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        Text t = Ui(name, parent, x, y, 160, 30, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Buttons are 160 by 60 with an Image. The listener calls the action each click, so lambdas
    /// that look objects up by name do so at click time.
    /// </summary>
    static Button Button(string name, Transform parent, float x, float y, Action onClick)
    {
        Button b = Ui(name, parent, x, y, 160, 60, typeof(Image), typeof(Button)).GetComponent<Button>();
        b.onClick.AddListener(() => onClick());
        return b;
    }

    /// <summary>
    /// Fifteen sprites per colour, named colour plus index from "Blue 0" to "Blue 14". This matches
    /// the fifteen bullet spawn points and fifteen selector skins, so one skin id from 0 to 14
    /// indexes all of them.
    /// </summary>
    static Sprite[] Skins(string colour) => Enumerable.Range(0, 15).Select(i => new Sprite(colour + " " + i)).ToArray();

    /// <summary>
    /// Reuses the component if the object already has it, as the types passed to `Make` do, or adds
    /// one, then applies `set` and returns it.
    /// </summary>
    static T With<T>(GameObject go, Action<T> set) where T : Component
    {
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        set(c);
        return c;
    }

    /// <summary>Builds the prefabs (once), the NetworkManager, and registers the three scenes; the game server has that version.</summary>
    public static void Setup(float gameVersion)
    {
        version = gameVersion;
        Engine.BeginLoad();
        // Builds in dependency order: the bullet explosion before the bullet that refers to it,
        // and bullet, muzzle, explosion and pickup before `Ship`, which wires all four into both
        // ships.
        bulletExplosion = Make("BulletExplosion", null, typeof(SpriteRenderer), typeof(ExplosionScript2));
        bulletExplosion.tag = "BulletExplo";
        explosion = Make("Explosion", null, typeof(SpriteRenderer), typeof(ExplosionScript));
        muzzle = Make("Muzzle", null, typeof(AudioSource), typeof(MuzzleSound));
        bullet = Make("Bullet", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D), typeof(Bullet));
        bullet.tag = "Bullet";
        // A trigger, so bullets report overlaps rather than colliding physically.
        With<Collider2D>(bullet, c => { c.isTrigger = true; c.radius = 0.05f; });
        With<Bullet>(bullet, b => b.explosionSquare = bulletExplosion);
        pickup = Make("Pickup", null, typeof(SpriteRenderer), typeof(Collider2D), typeof(LineRendererTest));
        pickup.tag = "Pickup";
        With<Collider2D>(pickup, c => { c.isTrigger = true; c.radius = 10f; });
        With<LineRendererTest>(pickup, l => l.mat = new Material());
        bot = Ship("Bot", "Bot");
        player = Ship("Player", "Player");
        // All seven objects are made into prefabs inside the BeginLoad and EndLoad bracket; the
        // NetworkManager below is made after it.
        foreach (GameObject prefab in new[] { bulletExplosion, explosion, muzzle, bullet, pickup, bot, player }) Engine.MakePrefab(prefab);
        Engine.EndLoad();

        // The player prefab is what NetworkManager spawns for each connecting client.
        With<NetworkManager>(Make("NetworkManager"), m => m.playerPrefab = player);
        // These names are the ones `Host.Setup` and the scripts load by; each builder runs when
        // its scene is loaded.
        SceneManager.Register("Client_Start", BuildStart);
        SceneManager.Register("Client_Lobby", BuildLobby);
        SceneManager.Register("Client_Game", BuildGame);
    }

    /// <summary>
    /// Bots and players share the body, children, labels and health bar, then split: bots return
    /// early with fewer components.
    /// </summary>
    static GameObject Ship(string name, string tag)
    {
        GameObject ship = Make(name, null, typeof(NetworkIdentity), typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D));
        ship.tag = tag;
        With<Rigidbody2D>(ship, r => r.drag = 1f);
        With<Collider2D>(ship, c => c.radius = 0.15f);
        // `Host.Look` finds PlayerPos and BorderPos by name with `First`, so every ship needs both
        // children.
        Make("PlayerPos", ship.transform);
        Make("BorderPos", ship.transform, typeof(SpriteRenderer));
        Transform[] spawns = Enumerable.Range(0, 15).Select(i => Make("BulletSpawnPos" + i, ship.transform).transform).ToArray();
        // Spawn points step 0.005 further back per index: 0 sits at y -0.15 and 14 at -0.15 - 0.07
        // = -0.22. The skin id picks one, so higher skins fire from further behind the ship.
        for (int i = 0; i < spawns.Length; i++) spawns[i].localPosition = new Vector3(0, -0.15f - 0.005f * i, 0);
        With<SpriteRenderer>(ship, r => r.sprite = new Sprite("Blue 0"));
        // The bar and labels keep upright above the ship: their holder carries the one UIFixTransform.
        Transform labels = Make("ShipCanvas", ship.transform, typeof(UIFixTransform)).transform;
        // The bar runs from 0 to 100 and starts full, matching the 100 health set below.
        Slider bar = Ui("HealthBar", labels, 0, -0.3f, 0.4f, 0.05f, typeof(Slider)).GetComponent<Slider>();
        bar.maxValue = 100;
        bar.value = 100;
        Text nameText = Label("NameLabel", labels, "", 0, 0.3f);
        Text scoreText = Label("ScoreLabel", labels, "", 0, 0.4f);
        With<Name>(ship, n => n.nameText = nameText);
        // The bot branch gets BotController and BotHealth with the same bullet, muzzle, label and
        // explosion wiring, but no audio, pool, radar or ping.
        if (tag == "Bot")
        {
            With<BotController>(ship, b => { b.bulletObject = bullet; b.bulletSpawnPositions = spawns; b.orangeMuzzleObject = muzzle; b.visibleScoreText = scoreText; });
            With<BotHealth>(ship, h => { h.healthBar = bar; h.maxHealth = h.currentHealth = 100; h.explosionSquare = explosion; });
            return ship;
        }
        With<PlayerController>(ship, p =>
        {
            p.bulletObject = bullet; p.bulletSpawnPositions = spawns; p.orangeMuzzleObject = muzzle; p.visibleScoreText = scoreText;
            // The player carries all five skin arrays, which `UpdateAllClients` indexes by colour
            // and skin id.
            p.skinsBlue = Skins("Blue"); p.skinsGreen = Skins("Green"); p.skinsMix = Skins("Mix"); p.skinsOrange = Skins("Orange"); p.skinsRed = Skins("Red");
        });
        // A separate AudioSource is added so Health can be handed that exact instance.
        AudioSource boom = ship.AddComponent<AudioSource>();
        With<Health>(ship, h => { h.healthBar = bar; h.maxHealth = h.currentHealth = 100; h.explosionSquare = explosion; h.explosion = boom; });
        // One pickup prefab with 250 buffered copies; the two arrays pair by index.
        With<ObjectPoolClient>(ship, o => { o.objectPrefabs = new[] { pickup }; o.amountToBuffer = new[] { 250 }; });
        Transform help = Make("RadarHelp", ship.transform).transform;
        With<Radar>(ship, r => r.helpTransform = help);
        // PingText hangs directly under the ship, not under ShipCanvas, so `Host.Show` prints it
        // without a position.
        Text ping = Label("PingText", ship.transform, "", 0, 0.5f);
        With<Ping>(ship, p => p.ping = ping);
        // These components need no wiring and keep their defaults.
        foreach (Type t in new[] { typeof(ClientPickupSpawner), typeof(LocalLeaderboard), typeof(Leaderboard), typeof(UpdateAllClients), typeof(ExitToLobby), typeof(OnConnectToMatch) })
            ship.AddComponent(t);
        return ship;
    }

    static GameObject MainCamera(float z)
    {
        GameObject cam = Make("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main finds, which PlayerController uses to start the
        // camera.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, z);
        return cam;
    }

    static void BuildStart()
    {
        MainCamera(-10);
        GameObject connect = Make("ConnectToMasterServer");
        GameObject error = Label("ErrorText", connect.transform, "Could not connect to the server. Check your connection and restart the game.").gameObject;
        // The error text starts inactive, and ConnectToMasterServer holds the reference.
        error.SetActive(false);
        With<ConnectToMasterServer>(connect, c => c.errorText = error);
    }

    static void BuildLobby()
    {
        MainCamera(-10).AddComponent<AudioSource>();
        Make("ButtonSound", null, typeof(AudioSource));
        // A 1280 by 720 canvas centred at (640, 360), under which all lobby screens hang.
        Transform canvas = Ui("Canvas", null, 640, 360, 1280, 720).transform;
        GameObject screen = Ui("PlayScreen", canvas, 0, 0, 1280, 720, typeof(PlayScreen), typeof(ButtonAnimation));
        PlayScreen play = screen.GetComponent<PlayScreen>();
        play.title = Label("Title", screen.transform, "SHIPS", 0, 250);
        play.title.fontSize = 1;
        play.lastEarnedCreditsText = Label("LastEarnedCredits", screen.transform, "", 0, 200);
        play.lastGameCredits = Ui("LastGameCredits", screen.transform, 0, 0, 600, 300);
        Label("LastGameTitle", play.lastGameCredits.transform, "Last game");
        Label("AwardText", play.lastGameCredits.transform, "");
        // Closes the last-game panel, which itself starts inactive below.
        Button("CloseAwardButton", play.lastGameCredits.transform, 0, -100, () => play.lastGameCredits.SetActive(false));
        play.lastGameCredits.SetActive(false);

        play.menuMask = Ui("MenuMask", screen.transform, 0, 0, 600, 500);
        // Height 0 hides the skin menu from `Host.Visible` until something gives it height, while
        // the main menu mask is 500 high and shown.
        play.skinMenuMask = Ui("SkinMenuMask", screen.transform, 0, 0, 600, 0);
        GameObject settingsScreen = Ui("SettingsScreen", canvas, 0, 0, 800, 600, typeof(Settings));
        GameObject tutorial = Ui("Tutorial", canvas, 0, 0, 800, 600);
        Label("TutorialText", tutorial.transform, "Drag the joystick to steer: your ship fires behind it and flies on. Collect pickups, shoot the others.");
        Transform menu = play.menuMask.transform;
        // The Play button finds itself by name for its press animation, which works because the
        // name is unique in the lobby.
        play.menuMaskObjects = new[]
        {
            Button("PlayButton", menu, 0, 100, () => { play.StartButtonPressAnim(GameObject.Find("PlayButton")); play.OnPlayNowButtonPressed(); }).gameObject,
            Button("SkinsButton", menu, 0, 0, () => { play.StartSwitchToSkinSelector(); play.SetActiveScreen("Customize"); }).gameObject,
            Button("SettingsButton", menu, 0, -100, () => { settingsScreen.SetActive(true); play.SetActiveScreen("Settings"); }).gameObject,
            Button("TutorialButton", menu, 0, -200, () => { tutorial.SetActive(true); play.SetActiveScreen("Tutorial"); }).gameObject,
        };

        Transform skinMenu = play.skinMenuMask.transform;
        GameObject selectorObject = Ui("SkinSelector", skinMenu, 0, 0, 600, 400, typeof(SkinSelector));
        SkinSelector selector = selectorObject.GetComponent<SkinSelector>();
        play.skinSelector = selectorObject;
        selector.buttonAnimationScript = play;
        selector.customizeWindow = (RectTransform)selectorObject.transform;
        selector.skinsBlue = Skins("Blue"); selector.skinsGreen = Skins("Green"); selector.skinsMix = Skins("Mix");
        selector.skinsOrange = Skins("Orange"); selector.skinsRed = Skins("Red");
        // Fifteen skin images, each showing its index's blue sprite, with only skin 0 active at
        // first.
        selector.skins = Enumerable.Range(0, 15).Select(i => Ui("Skin" + i, selectorObject.transform, 0, 0, 200, 200, typeof(Image))).ToArray();
        for (int i = 0; i < selector.skins.Length; i++)
        {
            selector.skins[i].GetComponent<Image>().sprite = selector.skinsBlue[i];
            selector.skins[i].SetActive(i == 0);
        }
        // Indicators run along x = -280 + 40·i, from -280 for skin 0 to 280 for skin 14.
        selector.currentSkinIndicator = Enumerable.Range(0, 15).Select(i => Ui("Indicator" + i, selectorObject.transform, -280 + 40 * i, -180, 30, 30, typeof(Image)).GetComponent<Image>()).ToArray();
        selector.selectedSkinImage = Ui("SelectedSkinIndicator", selector.currentSkinIndicator[0].transform, 0, 0, 20, 20, typeof(Image));
        // Prices grow as 35·i², so skin 0 is free, skin 1 costs 35, skin 4 costs 560 and skin 14
        // costs 6860.
        selector.skinPrices = Enumerable.Range(0, 15).Select(i => i * i * 35).ToArray();
        selector.skinPriceText = Label("SkinPrice", selectorObject.transform, "Owned", 0, -130);
        selector.creditsText = Label("Credits", selectorObject.transform, "", 0, 180);
        selector.selectMessage = Label("SelectMessage", selectorObject.transform, "", 0, -220);
        GameObject select = Button("SelectButton", skinMenu, 0, -260, selector.OnSkinSelected).gameObject;
        selector.selectButtonText = Label("SelectButtonText", select.transform, "SELECT");
        // The skin menu's objects are the selector, Select, Next and Previous, followed by the
        // five colour buttons.
        play.skinMenuMaskObjects = new[]
        {
            selectorObject, select,
            Button("NextButton", skinMenu, 250, 0, selector.OnNextPressed).gameObject,
            Button("PreviousButton", skinMenu, -250, 0, selector.OnPreviousPressed).gameObject,
        }.Concat(Colours.Select((c, i) => Button(c + "Button", skinMenu, -200 + 100 * i, -320, () => selector.OnSelectColor(c)).gameObject)).ToArray();

        Settings settings = settingsScreen.GetComponent<Settings>();
        settings.checkBoxChecked = Label("Checkmark", settingsScreen.transform, "X", 200, 0).gameObject;
        settings.musicSlider = Ui("MusicSlider", settingsScreen.transform, 0, 100, 300, 20, typeof(Slider)).GetComponent<Slider>();
        settings.sfxSlider = Ui("SFXSlider", settingsScreen.transform, 0, 50, 300, 20, typeof(Slider)).GetComponent<Slider>();
        // Both sliders start full. The listeners are added after this assignment, so setting the
        // start value does not call the volume setters.
        settings.musicSlider.value = settings.sfxSlider.value = 1;
        settings.musicSlider.onValueChanged.AddListener(v => settings.SetMusicVolume());
        settings.sfxSlider.onValueChanged.AddListener(v => settings.SetSFXVolume());
        Button("FlipControlsButton", settingsScreen.transform, 0, 0, settings.FlipControls);
        // Settings and tutorial start hidden and are shown by their menu buttons.
        settingsScreen.SetActive(false);
        tutorial.SetActive(false);

        Make("Username", null, typeof(UsernameInput));
        GameObject field = Ui("UsernameInputField", canvas, 0, -300, 300, 50, typeof(InputField));
        Label("Placeholder", field.transform, "Enter name...");
        // The field's visible text goes to a label named Text, apart from the placeholder.
        field.GetComponent<InputField>().textComponent = Label("Text", field.transform, "");
        Make("InterstitialAdHandler", null, typeof(InterstitialAdHandler));
    }

    static void BuildGame()
    {
        GameObject cam = MainCamera(-10);
        // Orthographic size 1.7 frames the field around the player.
        cam.GetComponent<Camera>().orthographicSize = 1.7f;
        cam.AddComponent<CameraMovement>();
        cam.AddComponent<VignetteAndChromaticAberration>();
        Make("RadarCamera", null, typeof(Camera), typeof(RadarCameraFollow));
        Make("RadarCircle", null, typeof(RadarCircleFollow), typeof(RadarKeepScale));
        // Tagged Version and given the version passed to `Setup`.
        With<GameVersion>(Make("Version", null, typeof(NetworkIdentity)), v => v.version = version).gameObject.tag = "Version";
        GameObject board = Ui("LeaderboardCanvas", null, 1150, 600, 200, 200, typeof(NetworkIdentity), typeof(GlobalLeaderboard));
        // Five leaderboard lines stacked 30 apart downwards, from y -30 to -150.
        board.GetComponent<GlobalLeaderboard>().text = Enumerable.Range(1, 5).Select(i => Label("Leaderboard" + i, board.transform, "", 0, -30 * i)).ToArray();
        Label("#LocalPlayer", null, "", 1150, 400);
        Label("KillMessage", null, "", 640, 600);
        With<BotHandler>(Make("BotHandler", null, typeof(NetworkIdentity)), b =>
        {
            b.botObject = bot;
            b.skinsBlue = Skins("Blue"); b.skinsGreen = Skins("Green"); b.skinsMix = Skins("Mix"); b.skinsOrange = Skins("Orange"); b.skinsRed = Skins("Red");
        });
        // Ten spawn points on a circle of radius 2.5, 36° apart: i = 0 is at (2.5, 0) and i = 5 at
        // (-2.5, 0).
        for (int i = 0; i < 10; i++)
        {
            float a = i * Mathf.PI / 5;
            GameObject spawn = Make("SpawnPos" + i);
            spawn.tag = "SpawnPos";
            spawn.transform.position = new Vector3((float)Math.Cos(a), (float)Math.Sin(a)) * 2.5f;
        }
        // Twenty-four walls with radius 1 ring the field at radius 7, 15° apart.
        for (int i = 0; i < 24; i++)
        {
            float a = i * Mathf.PI / 12;
            GameObject wall = Make("Wall" + i, null, typeof(Collider2D));
            wall.tag = "Wall";
            wall.GetComponent<Collider2D>().radius = 1f;
            wall.transform.position = new Vector3((float)Math.Cos(a), (float)Math.Sin(a)) * 7f;
        }
        Make("ServerPickupSpawner", null, typeof(ServerPickupSpawner));

        Transform pause = Ui("Pause Canvas", null, 640, 360, 1280, 720).transform;
        Ui("PauseMenu", pause, 0, 0, 400, 300).tag = "PauseMenu";
        Button("MenuButton", pause, -560, 320, () => { }).gameObject.tag = "MenuButton";
        // The listener looks up ExitToLobbyButton at click time, because that component is added
        // only after `Button` returns.
        Button("ExitButton", pause, 560, 320, () => GameObject.Find("ExitButton").GetComponent<ExitToLobbyButton>().OnClickButton()).gameObject.AddComponent<ExitToLobbyButton>();

        // The CanvasGroup's alpha decides, through `Host.Visible`, whether the whole death screen
        // shows. It does not block raycasts.
        GameObject death = Ui("DeathScreen", null, 640, 360, 1280, 720, typeof(CanvasGroup));
        death.GetComponent<CanvasGroup>().blocksRaycasts = false;
        GameObject panel = Ui("WatchAdPanel", death.transform, 0, 0, 600, 400);
        Button("WatchAdButton", panel.transform, -100, -100, () => { });
        Button("AdExitButton", panel.transform, 100, -100, () => { });
        Label("WatchAdLabel", panel.transform, "Watch an ad to get more credits:", 0, 50);
        Label("PercentageText", panel.transform, "", 0, 0);
        panel.SetActive(false);
        Label("DeathCreditsText", death.transform, "", 0, 150);
        Ui("DeathDecor", death.transform, 0, -200, 100, 100);

        // Named Joystick and AbilityButton because PlayerController finds them by those names. The
        // Knob must stay child 0, since `Host.Show` reads it as the knob.
        GameObject joystick = Ui("Joystick", null, 200, 200, 200, 200, typeof(Image), typeof(VirtualJoystick));
        Ui("Knob", joystick.transform, 0, 0, 80, 80, typeof(Image));
        Ui("AbilityButton", null, 1080, 200, 160, 160, typeof(Image), typeof(AbilityButtonTriggers));
    }
}
