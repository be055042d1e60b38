/*
 * Tests the main menu scene at build index 0 through the Game helpers: the first start, the choice
 * of language, the screens and the camera moves, buying and fitting car parts, suspension, camber,
 * plates, settings, and the host reading commands from standard input. Each test starts from Fresh
 * with nothing saved, and reopening the scene checks that saved choices are put back on the car
 * and the labels. Prices and balances are checked against the 1,000 granted at the first start.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>The program's start and the main menu's jobs (FGMenu, build index 0).</summary>
public class MenuTests
{
    [Fact]
    public void TheProgramStartsOnTheMenuAndATypedSessionReachesTheDriftSceneAndBack()
    {
        Fresh();
        // Standard input is replaced so that Host.Main reads a typed session line by line and each
        // "show" prints the current scene.
        Console.SetIn(new StringReader("show\nStartGame 2\nwait 0.1\nshow\nMainMenu\nshow\nQuitGame\nshow\n"));
        var output = Output(Host.Main);
        Assert.Contains("scene Menu\n", output);
        Assert.Contains("textBalance: \"1,000\"", output);
        Assert.Contains("scene Drift2\n", output);
        // Exactly three scene lines may appear, so the "show" after QuitGame adds none.
        Assert.Equal(3, output.Split("scene ").Length - 1);
    }

    [Fact]
    public void OtherSystemLanguagesPickALanguageAndTurkishIsTranslated()
    {
        // A system language other than English or Turkish opens the language picker instead of the
        // menu, and picking one stores it and shows the translated menu.
        Fresh("de-DE");
        Open(0);
        Assert.True(Shown("UILanguage"));
        Assert.False(Shown("UIMenu"));
        Run("SelectLanguage 1");
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Assert.True(Shown("UIMenu"));
        Assert.Equal("OYNA", Text("textPlay"));
        Assert.Equal("İlerleme %0", Text("textProgress"));
    }

    [Fact]
    public void ATurkishSystemLanguageWinsOverAStoredChoice()
    {
        Fresh("tr-TR");
        // A stored choice of 0 is overridden by the Turkish system culture.
        PlayerPrefs.SetInt("language", 0);
        Open(0);
        Assert.Equal(1, FGMenu.language);
        Assert.Equal("OYNA", Text("textPlay"));
    }

    [Fact]
    public void TheFirstStartGrantsTheDefaultsAndTheMenuPutsTheSavedSetupOnTheCar()
    {
        Fresh();
        Open(0);
        Assert.Equal("1,000", Text("textBalance"));
        Assert.Equal("1/20", Text("textMode1CurrentLevel"));
        Assert.Equal("Progress %0", Text("textProgress"));
        // The first start grants window film 0 as owned.
        Assert.Equal(1, PlayerPrefs.GetInt("windowfilm0"));

        PlayerPrefs.SetInt("mod1level", 4);
        PlayerPrefs.SetInt("level", 25);
        PlayerPrefs.SetInt("rim", 2);
        PlayerPrefs.SetInt("spoiler", 1);
        PlayerPrefs.SetInt("color", 1);
        PlayerPrefs.SetInt("windowfilm", 1);
        PlayerPrefs.SetFloat("frontcamber", 2f);
        PlayerPrefs.SetString("letter", "XYZ");
        Open(0);
        // Stored mod1level 4 shows as "5/20" on the Mode2 label, one higher in both the mode and
        // the level.
        Assert.Equal("5/20", Text("textMode2CurrentLevel"));
        Assert.Equal("Progress %25", Text("textProgress"));
        Assert.Equal("Rim2", Car.wheel.name);
        Assert.True(Shown("spoiler1"));
        Assert.False(Shown("spoiler0"));
        Assert.Equal("Red", Material("body"));
        Assert.Equal("Dark", Material("glass"));
        // With only the front camber saved, the rear stays at 6, and with no spring saved both
        // heights are 0.2.
        Assert.Equal((2f, 6f), (Car.frontCamber, Car.rearCamber));
        Assert.Equal((0.2f, 0.2f), (Car.frontSuspensionTargetPos, Car.rearSuspensionTargetPos));
        Assert.Equal("XYZ", Get<TextMesh>("plate4").text);
    }

    [Fact]
    public void TheScreensOpenAndThePanelsMoveTheMenuCamera()
    {
        Fresh();
        Open(0);
        var camera = Get<FGMenuCamera>("menuCamera").transform;
        Run("OpenModesForFreeMode");
        Assert.True(Shown("UIModes") && FGMenu.freeMode && !Shown("UIMenu"));
        Run("BackMenu", "OpenModes");
        Assert.False(FGMenu.freeMode);
        Run("BackMenu", "OpenCustomize");
        Assert.True(Shown("UICustomize") && Shown("customizePanels0"));
        // 5 × cos 15° ≈ 4.830, so the customize view puts the camera at z ≈ -4.830. Panel 2 moves
        // it to the same distance on x and turns it 90°.
        Assert.Equal(-5f * MathF.Cos(MathF.PI / 12), camera.position.z, 3);
        Run("ShowCustomizePanel 2");
        Assert.True(Shown("customizePanels2") && Shown("selectedImages2"));
        Assert.False(Shown("customizePanels0") || Shown("selectedImages0"));
        Assert.Equal(-5f * MathF.Cos(MathF.PI / 12), camera.position.x, 3);
        Assert.Equal(90f, camera.localEulerAngles.y, 3);
        Run("BackMenu");
        Assert.True(Shown("UIMenu") && !Shown("UICustomize"));
        // Back at the menu the camera height is 7 × sin 10° ≈ 1.216. Each check uses three decimal
        // places.
        Assert.Equal(7f * MathF.Sin(MathF.PI / 18), camera.position.y, 3);
        Run("OpenCloseSettings");
        Assert.True(Shown("panelSettings"));
        Run("OpenCloseSettings");
        Assert.False(Shown("panelSettings"));
        Assert.Contains("OpenURL https://example.com/drift", Output(() => Run("GoLink https://example.com/drift")));
        bool quit = false;
        // QuitGame is detected through Application.quitting.
        Application.quitting += () => quit = true;
        Run("QuitGame");
        Assert.True(quit);
    }

    [Fact]
    public void StartGameShowsTheLoadingBarThenLoadsTheModesScene()
    {
        Fresh();
        Open(0);
        Run("OpenModes", "StartGame 1");
        // The loading bar shows and advances before the scene changes, and one short wait then
        // loads Drift1 with mode 1.
        Assert.True(Shown("UILoading") && !Shown("UIModes"));
        Assert.True(Get<Slider>("sliderLoading").value > 0f);
        Run("wait 0.05");
        Assert.Equal("Drift1", SceneManager.GetActiveScene().name);
        Assert.Equal(1, FGGame.mode);
    }

    [Fact]
    public void BuyingAPartChargesItsPriceFitsItAndKeepsIt()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowRim 1");
        Assert.Equal("Rim1", Car.wheel.name);
        Assert.True(Shown("panelPurchase"));
        Assert.Equal("300", Text("textPrice"));
        Run("BuyItem");
        // 1,000 minus the 300 price leaves 700, and the "0,000" format prints that as "0,700".
        Assert.Equal("0,700", Text("textBalanceInCustomize"));
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("rim1"), PlayerPrefs.GetInt("rim")));
        Assert.True(Shown("panelSaved") && !Shown("panelPurchase"));
        // Window film 1 costs 250, which leaves 450. Going back to rim 0 selects it with no
        // purchase panel and saves it.
        Run("ShowCustomizePanel 3", "ShowWindowFilm 1", "BuyItem", "ShowRim 0");
        Assert.Equal("Dark", Material("glass"));
        Assert.Equal((450, 1, 0), (PlayerPrefs.GetInt("balance"), PlayerPrefs.GetInt("windowfilm"), PlayerPrefs.GetInt("rim")));
        Assert.False(Shown("panelPurchase"));
    }

    [Fact]
    public void APartDearerThanTheBalanceShowsNotEnoughMoneyAndChargesNothing()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowCustomizePanel 2", "ShowColor 2");
        // The unaffordable colour is still previewed on the body but not charged or saved.
        Assert.Equal("Black", Material("body"));
        Assert.True(Shown("panelNotEnoughMoney") && !Shown("panelPurchase"));
        Assert.Equal((1000, 0), (PlayerPrefs.GetInt("balance"), PlayerPrefs.GetInt("color")));
    }

    [Fact]
    public void RemovingTheSpoilerIsFreeAndKept()
    {
        Fresh();
        Open(0);
        // Spoiler -1 means no spoiler. Choosing it costs nothing, and it is still in place after
        // the scene is reopened.
        Run("OpenCustomize", "ShowCustomizePanel 1", "ShowSpoiler -1");
        Assert.False(Shown("spoiler0"));
        Assert.Equal(-1, PlayerPrefs.GetInt("spoiler"));
        Open(0);
        Assert.False(Shown("spoiler0") || Shown("spoiler1"));
        Assert.Equal("1,000", Text("textBalance"));
    }

    [Fact]
    public void SpringPresetsAndCoiloverSlidersSetTheHeightsThatSaveSuspensionKeeps()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowCustomizePanel 4", "ShowSpring 2");
        // Spring preset 2 sets the front to 0.4 and the rear to 0.35. Preset 3 lets the sliders
        // set each height freely.
        Assert.Equal((0.4f, 0.35f), (Car.frontSuspensionTargetPos, Car.rearSuspensionTargetPos));
        Run("ShowSpring 3", "slider sliderSpringF 0.6", "slider sliderSpringR 0.5");
        Assert.Equal((0.6f, 0.5f), (Car.frontSuspensionTargetPos, Car.rearSuspensionTargetPos));
        Run("SaveSuspension");
        // The heights are stored as springf and springr only after SaveSuspension, and reopening
        // the scene restores them.
        Assert.Equal((0.6f, 0.5f), (PlayerPrefs.GetFloat("springf"), PlayerPrefs.GetFloat("springr")));
        Open(0);
        Assert.Equal((0.6f, 0.5f), (Car.frontSuspensionTargetPos, Car.rearSuspensionTargetPos));
    }

    [Fact]
    public void AirSuspensionMovesWhileHeldWithinItsLimits()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowCustomizePanel 4", "ShowSpring 4", "wait 1", "SetSpringByButtonFront 1", "wait 0.5", "SetSpringByButtonStopFront");
        // Holding the front button for 0.5 s moves the height only partway, and after the stop it
        // stays put.
        Assert.InRange(Car.frontSuspensionTargetPos, 0.35f, 0.45f);
        Run("wait 1");
        Assert.InRange(Car.frontSuspensionTargetPos, 0.35f, 0.45f);
        Run("SetSpringByButtonFront 1", "SetSpringByButtonRear -1", "wait 3", "SaveSuspension");
        // Held for 3 s, the front stops at its upper limit of 0.95 and the rear at its lower limit
        // of 0.03.
        Assert.Equal((0.95f, 0.03f), (Car.frontSuspensionTargetPos, Car.rearSuspensionTargetPos));
        Assert.Equal((0.95f, 0.03f), (PlayerPrefs.GetFloat("springf"), PlayerPrefs.GetFloat("springr")));
    }

    [Fact]
    public void CamberSlidersPreviewAndSaveCamberKeeps()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowCustomizePanel 5", "slider sliderFrontCamber 2", "slider sliderRearCamber 8");
        Assert.Equal((2f, 8f), (Car.frontCamber, Car.rearCamber));
        // Before SaveCamber nothing is stored, so GetFloat returns the default of 4 it is given.
        Assert.Equal(4f, PlayerPrefs.GetFloat("frontcamber", 4f));
        Run("SaveCamber");
        Assert.Equal((2f, 8f), (PlayerPrefs.GetFloat("frontcamber"), PlayerPrefs.GetFloat("rearcamber")));
    }

    [Fact]
    public void ATypedPlateShowsOnBothPlatesAndIsBoughtThenKept()
    {
        Fresh();
        Open(0);
        Run("OpenCustomize", "ShowCustomizePanel 6", "type inputPlate0 06", "type inputPlate1 DRF", "type inputPlate2 7", "SetPlate");
        // Each input fills its own plate part, and plate3, plate1 and plate5 show them.
        Assert.Equal(("06", "DRF", "7"), (Get<TextMesh>("plate3").text, Get<TextMesh>("plate1").text, Get<TextMesh>("plate5").text));
        Assert.Equal("250", Text("textPrice"));
        Run("BuyItem");
        // The plate costs 250, which takes the balance from 1,000 to 750.
        Assert.Equal(750, PlayerPrefs.GetInt("balance"));
        Open(0);
        Assert.Equal("DRF", Get<TextMesh>("plate4").text);
    }

    [Fact]
    public void ControlTypeAndSoundAreAppliedAndKept()
    {
        Fresh();
        Open(0);
        Run("OpenCloseSettings", "SetControlType 2", "SetSound 1");
        // Control type 2 selects the gyro controller, and sound 1 mutes the listener.
        Assert.Equal(RCC_Settings.MobileController.Gyro, RCC_Settings.Instance.mobileController);
        Assert.True(Shown("imageControlGyro") && !Shown("imageControlTb") && Shown("imageSoundOff"));
        Assert.Equal(0f, AudioListener.volume);
        Run("SetControlType 1");
        Open(0);
        // After the scene is reopened, the last control type, 1, is restored as the steering wheel
        // controller.
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("control"), PlayerPrefs.GetInt("sound")));
        Assert.Equal(RCC_Settings.MobileController.SteeringWheel, RCC_Settings.Instance.mobileController);
    }

    [Fact]
    public void TheButtonPlaysItsSound()
    {
        Fresh();
        Open(0);
        Run("PlayAudio");
        Assert.Equal(1, Get<AudioSource>("buttonClick").plays);
    }
}
