/*
 * Builds in code every object that the game's scenes and resources need. Setup, called before any
 * scene loads, registers a Menu layout at build index 0 and Drift layouts at 1 to 3 in
 * EnginePlayer.buildSettings, and puts three rims and the level prefabs into Resources. When a
 * scene loads, EnginePlayer runs its layout: Menu or Drift creates the car, the canvas and the
 * panels, then one last object with FGMenu or FGGame whose public fields are pointed at them. The
 * helpers Make, Label, Localized and Many create named objects under a parent with a chosen active
 * state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out in code what the engine's scene files would hold: build index 0 is the menu, 1 to 3 the
/// drift scene. Each object is named after the field that holds it; art is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Menu and Drift each build their own materials from these names, so an index picks a material
    /// of the same name in both scenes.
    /// </summary>
    static readonly string[] colorNames = { "White", "Red", "Black" };
    static readonly string[] filmNames = { "Clear", "Dark" };
    /// <summary>
    /// Two modes with 20 levels each; Setup registers Mod0/Level0 through Mod1/Level19, and Drift
    /// sizes its target list by the second count.
    /// </summary>
    static readonly int[] levelCounts = { 20, 20 };

    /// <summary>The build settings, the wheels the car can be fitted with, and the level prefabs.</summary>
    public static void Setup()
    {
        // Cleared first, so running Setup again still leaves four entries, not eight.
        EnginePlayer.buildSettings.Clear();
        EnginePlayer.buildSettings.Add(("Menu", Menu));
        for (int i = 1; i <= 3; i++)
        {
            // A for loop's variable is one variable for the whole loop, so each lambda captures
            // this per-pass copy; capturing i would give every Drift layout the value 4.
            int sceneMode = i;
            EnginePlayer.buildSettings.Add(("Drift" + i, () => Drift(sceneMode)));
        }
        // Three rims, each also registered as Rims/Rim0 to Rims/Rim2; Resources.Add takes the
        // object out of the scene, so it stays an asset while RCC_ChangableWheels holds it.
        RCC_ChangableWheels.Instance.wheels = Enumerable.Range(0, 3).Select(i =>
        {
            var wheel = new GameObject("Rim" + i);
            Resources.Add("Rims/Rim" + i, wheel);
            return new RCC_ChangableWheels.ChangableWheels { wheel = wheel };
        }).ToArray();
        // Each path gets its own new Level object, 40 in all.
        for (int mode = 0; mode < 2; mode++)
            for (int n = 0; n < levelCounts[mode]; n++)
                Resources.Add("Mod" + mode + "/Level" + n, Level(mode));
    }

    /// <summary>A level: in mode 0, three drift points on the track; a label that shows the drift factor.</summary>
    static GameObject Level(int mode)
    {
        var level = Make("Level");
        // Only mode 0 levels get drift points; mode 1 levels hold just the label.
        if (mode == 0)
            for (int i = 0; i < 3; i++)
            {
                var point = Make<FGDriftPoint>("DriftPoint" + i, level).gameObject;
                // The tag is how the collect command finds the next point, and Clone keeps it on
                // each instantiated level.
                point.tag = "DriftPoint";
                point.AddComponent<Collider>();
                // The three points sit along z at 50, 100 and 150.
                point.transform.position = new Vector3(0f, 0f, 50f * (i + 1));
            }
        var label = Make<FGDriftX>("DriftX", level);
        label.transform.position = new Vector3(0f, 0f, 10f);
        // textXFactor is a child of DriftX, so it goes with the label whenever the level is cloned
        // or removed.
        label.textXFactor = Make<TextMesh>("textXFactor", label.gameObject);
        return level;
    }

    /// <summary>
    /// A null parent leaves the object at the root. An inactive object also hides its children,
    /// whose Awake waits until they are active in the hierarchy.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Built on Make, so name, parent and active state apply the same way.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

    static Text Label(string name, GameObject parent, bool active = true, string text = "")
    {
        var label = Make<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The given text is the default; FGLocalizedText receives the single Turkish translation.
    /// </summary>
    static Text Localized(string name, GameObject parent, string text, string turkish)
    {
        var label = Label(name, parent, true, text);
        label.gameObject.AddComponent<FGLocalizedText>().translate = new[] { turkish };
        return label;
    }

    /// <summary>
    /// Objects name0 to name(count-1); active picks each one's state, e.g. i =&gt; i == 0 leaves
    /// only the first shown.
    /// </summary>
    static GameObject[] Many(string name, int count, GameObject parent, Func<int, bool> active) =>
        Enumerable.Range(0, count).Select(i => Make(name + i, parent, active(i))).ToArray();

    static SpringItem Spring(float front, float rear, int price) => new() { front = front, rear = rear, price = price };

    /// <summary>Spring presets 0 to 4: 3 is the coilover, 4 the air suspension.</summary>
    static SpringItem[] Springs() => new[] { Spring(0.1f, 0.1f, 200), Spring(0.25f, 0.25f, 300), Spring(0.4f, 0.35f, 400), Spring(0.2f, 0.2f, 1500), Spring(0.2f, 0.2f, 2000) };

    /// <summary>
    /// New Material objects on every call.
    /// </summary>
    static Material[] Materials(string[] names) => names.Select(n => new Material(n)).ToArray();

    /// <summary>Car0, with its body and glass renderers, its spoiler models and its two plates.</summary>
    static RCC_CarControllerV3 Car(out GameObject body, out GameObject glass, out GameObject[] spoilers, out TextMesh[] plate)
    {
        var car = Make<RCC_CarControllerV3>("Car0");
        // The Collider is what the collect command hands to a drift point's OnTriggerEnter.
        car.gameObject.AddComponent<Collider>();
        body = Make("body", car.gameObject);
        // White comes first, so show prints "material White" until another colour is applied.
        body.AddComponent<Renderer>().materials = new[] { new Material("White"), new Material("Chrome") };
        glass = Make("glass", car.gameObject);
        glass.AddComponent<Renderer>().materials = new[] { new Material("Clear") };
        // Two spoiler models, both hidden at first.
        spoilers = Many("spoiler", 2, car.gameObject, i => false);
        // Six plate texts on the car, while the menu has three plate input fields.
        plate = Enumerable.Range(0, 6).Select(i => Make<TextMesh>("plate" + i, car.gameObject)).ToArray();
        return car;
    }

    /// <summary>
    /// Both scenes build the same five settings images under their own settings panel and hand them
    /// to FGMenu or FGGame.
    /// </summary>
    static void Settings(GameObject panelSettings, out GameObject tb, out GameObject sw, out GameObject gyro, out GameObject soundOn, out GameObject soundOff)
    {
        tb = Make("imageControlTb", panelSettings);
        sw = Make("imageControlSw", panelSettings);
        gyro = Make("imageControlGyro", panelSettings);
        soundOn = Make("imageSoundOn", panelSettings);
        soundOff = Make("imageSoundOff", panelSettings);
    }

    static void Menu()
    {
        var car = Car(out var body, out var glass, out var spoilerModels, out var plate);
        var canvas = Make("Canvas");
        var uiMenu = Make("UIMenu", canvas);
        // Only UIMenu starts shown; the other menus and the loading screen stay inactive until the
        // game turns them on.
        var uiModes = Make("UIModes", canvas, false);
        var uiCustomize = Make("UICustomize", canvas, false);
        var uiLoading = Make("UILoading", canvas, false);
        // Seven customize panels with the first shown; panel 4 holds the spring controls, 5 the
        // camber sliders and 6 the plate inputs.
        var panels = Many("customizePanels", 7, uiCustomize, i => i == 0);
        var springPanel = panels[4];
        var buttonClick = Make<AudioSource>("buttonClick", uiMenu);
        // FGPlayAudio gets the AudioSource on its own object, so show lists "played n" once a
        // button sound has run.
        buttonClick.gameObject.AddComponent<FGPlayAudio>().audioSource = buttonClick;
        Localized("textPlay", uiMenu, "PLAY", "OYNA");
        var textProgress = Localized("textProgress", uiMenu, "Progress %", "İlerleme %");
        var panelSettings = Make("panelSettings", canvas, false);
        Settings(panelSettings, out var tb, out var sw, out var gyro, out var soundOn, out var soundOff);
        var menuCamera = Make<FGMenuCamera>("menuCamera");
        menuCamera.target = car.transform;
        // One view per customize panel, tilted 15 degrees and turned 45 degrees further each time,
        // so panel 2 is seen from 90 degrees at distance 5.
        menuCamera.positions = Enumerable.Range(0, 7).Select(i => new MenuCameraPosition { rotation = new Vector2(15f, 45f * i), distance = 5f }).ToArray();
        menuCamera.defaultPosition = new MenuCameraPosition { rotation = new Vector2(10f, 30f), distance = 7f };

        // FGMenu comes last, so the localized texts have started when its Start writes the progress.
        var menu = Make<FGMenu>("FGMenu");
        menu.UIMenu = uiMenu;
        menu.UILanguage = Make("UILanguage", canvas, false);
        menu.UIModes = uiModes;
        menu.UICustomize = uiCustomize;
        menu.UILoading = uiLoading;
        menu.textBalance = Label("textBalance", uiMenu);
        menu.textProgress = textProgress;
        menu.textMode1CurrentLevel = Label("textMode1CurrentLevel", uiModes);
        menu.textMode2CurrentLevel = Label("textMode2CurrentLevel", uiModes);
        menu.sliderLoading = Make<Slider>("sliderLoading", uiLoading);
        menu.customizePanels = panels;
        menu.selectedImages = Many("selectedImages", 7, uiCustomize, i => i == 0);
        menu.textBalanceInCustomize = Label("textBalanceInCustomize", uiCustomize);
        menu.panelPurchase = Make("panelPurchase", uiCustomize, false);
        menu.textPrice = Label("textPrice", menu.panelPurchase);
        menu.panelConfirmPurchase = Make("panelConfirmPurchase", uiCustomize, false);
        menu.panelNotEnoughMoney = Make("panelNotEnoughMoney", uiCustomize, false);
        menu.panelSaved = Make("panelSaved", uiCustomize, false);
        menu.panelCoilover = Make("panelCoilover", springPanel, false);
        menu.sliderSpringF = Make<Slider>("sliderSpringF", menu.panelCoilover);
        menu.sliderSpringR = Make<Slider>("sliderSpringR", menu.panelCoilover);
        // One callback for both sliders; the slider command calls it after setting either value.
        menu.sliderSpringF.onValueChanged = menu.sliderSpringR.onValueChanged = menu.SetSpringBySlider;
        menu.panelAirSuspension = Make("panelAirSuspension", springPanel, false);
        menu.sliderFrontCamber = Make<Slider>("sliderFrontCamber", panels[5]);
        menu.sliderRearCamber = Make<Slider>("sliderRearCamber", panels[5]);
        // The two camber sliders likewise share one callback.
        menu.sliderFrontCamber.onValueChanged = menu.sliderRearCamber.onValueChanged = menu.SetCamberBySlider;
        menu.inputPlate = Enumerable.Range(0, 3).Select(i => Make<InputField>("inputPlate" + i, panels[6])).ToArray();
        menu.panelSettings = panelSettings;
        (menu.imageControlTb, menu.imageControlSw, menu.imageControlGyro, menu.imageSoundOn, menu.imageSoundOff) = (tb, sw, gyro, soundOn, soundOff);
        menu.menuCamera = menuCamera;

        // Three rim prices, matched by index to the three wheels from Setup.
        menu.rims = new[] { new Item { price = 0 }, new Item { price = 300 }, new Item { price = 1200 } };
        // Spoiler prices follow the index: 0 for the first, 500 for the second.
        menu.spoilers = spoilerModels.Select((model, i) => new Spoiler { model = model, price = 500 * i }).ToArray();
        // Colour prices by index: White 0, Red 400, Black 1500; every colour paints the body
        // renderer.
        menu.carColors = Materials(colorNames).Select((m, i) => new ColorItem { material = m, model = new[] { body }, price = new[] { 0, 400, 1500 }[i] }).ToArray();
        // The Clear film is free and Dark costs 250; films paint the glass renderer.
        menu.windowFilms = Materials(filmNames).Select((m, i) => new ColorItem { material = m, model = new[] { glass }, price = 250 * i }).ToArray();
        menu.springs = Springs();
        menu.plate = plate;
    }

    static void Drift(int sceneMode)
    {
        var car = Car(out var body, out var glass, out var spoilers, out var plate);
        // Tagged MainCamera and placed 5 above and 10 behind the origin.
        var camera = Make<RCC_Camera>("MainCamera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 5f, -10f);
        var canvas = Make("Canvas");
        var panelGame = Make("panelGame", canvas);
        var panelSettings = Make("panelSettings", canvas, false);
        Settings(panelSettings, out var tb, out var sw, out var gyro, out var soundOn, out var soundOff);
        var panelTimer = Make("panelTimer", panelGame);
        // Starts empty, with "SON" as its Turkish text.
        var textLastSeconds = Localized("textLastSeconds", panelTimer, "", "SON");

        // FGGame comes last, so the localized texts have started before its timer writes to them.
        var game = Make<FGGame>("FGGame");
        // The build index becomes the scene mode, 1 to 3.
        game.sceneMode = sceneMode;
        game.carController = car;
        game.carCamera = camera;
        game.panelGame = panelGame;
        game.panelTimer = panelTimer;
        game.textTime = Label("textTime", panelTimer);
        game.textLastSeconds = textLastSeconds;
        // The collect, target and money panels and the drift labels below start hidden.
        game.panelDriftCollect = Make("panelDriftCollect", panelGame, false);
        game.textCompletedDriftPoint = Label("textCompletedDriftPoint", game.panelDriftCollect);
        game.panelDriftTarget = Make("panelDriftTarget", panelGame, false);
        game.textTargetDriftPoints = Label("textTargetDriftPoints", game.panelDriftTarget);
        game.panelCurrentMoney = Make("panelCurrentMoney", panelGame, false);
        game.textCurrentMoney = Label("textCurrentMoney", game.panelCurrentMoney);
        game.textTotalDrift = Label("textTotalDrift", panelGame);
        game.textCurrentDrift = Label("textCurrentDrift", panelGame, false);
        game.textDriftFactor = Label("textDriftFactor", panelGame, false);
        game.sliderDriftFactor = Make<Slider>("sliderDriftFactor", panelGame, false);
        game.textFaster = Make("textFaster", panelGame, false);
        // The bonus labels start hidden with their fixed texts.
        game.textBonusTime = Label("textBonusTime", panelGame, false, "BONUS TIME");
        game.textBonusTimeFactor = Label("textBonusTimeFactor", panelGame, false, "2x");
        game.buttonNextLevel = Make("buttonNextLevel", panelGame, false);
        game.buttonHandbrake = Make<RectTransform>("buttonHandbrake", panelGame);
        game.panelPaused = Make("panelPaused", canvas, false);
        game.panelSettings = panelSettings;
        (game.imageControlTb, game.imageControlSw, game.imageControlGyro, game.imageSoundOn, game.imageSoundOff) = (tb, sw, gyro, soundOn, soundOff);
        game.panelEndGame = Make("panelEndGame", canvas, false);
        game.textEndTotalDrift = Label("textEndTotalDrift", game.panelEndGame);
        game.textEndLevelAward = Label("textEndLevelAward", game.panelEndGame);
        game.textEndTotalMoney = Label("textEndTotalMoney", game.panelEndGame);
        game.panelRateUs = Make("panelRateUs", canvas);
        // A root object, so the plays counted when FGDriftPoint collects a point show up in the
        // show listing.
        game.audioCollect = Make<AudioSource>("audioCollect");
        game.levelCounts = levelCounts;
        // One target per level: 1000, 2000 and so on up to 20000 for the twentieth.
        game.targetDriftPoints = Enumerable.Range(1, levelCounts[1]).Select(n => 1000 * n).ToArray();
        game.spoilers = spoilers;
        // New materials with the menu's names, not the menu's objects.
        game.carColors = Materials(colorNames);
        game.carWindowFilms = Materials(filmNames);
        game.carBody = body;
        game.carGlass = glass;
        // The same spring presets as the menu, built anew.
        game.springs = Springs();
        game.plate = plate;
    }
}
