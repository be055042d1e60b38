/*
 * Drives the drift scene through the helpers in Game, which start from the menu with nothing
 * saved, send host commands such as "drive", "wait", "collect" and button names, and read back
 * labels, objects and saved values. The tests cover level start in each mode, how drift points
 * grow into a series and get banked, what the timer does and how levels end, award and balance
 * arithmetic, the saved car setup, pause and settings, and ads. Each test builds its own state
 * through Fresh, so no test depends on another's.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>The drift scene's jobs (FGGame, build indices 1 to 3) and the parts placed in it.</summary>
public class DriftTests
{
    [Fact]
    public void EachModeStartsItsLevel()
    {
        // Modes 0 and 1 run on a timer and show different goal panels. Mode 2 shows money instead
        // and has no timer.
        Drift(0);
        Assert.NotNull(Object("Level"));
        Assert.Equal("0/3", Text("textCompletedDriftPoint"));
        Assert.True(Shown("panelDriftCollect") && Shown("panelTimer"));
        Drift(1);
        Assert.Equal("1,000", Text("textTargetDriftPoints"));
        Assert.True(Shown("panelDriftTarget"));
        Drift(2);
        Assert.Equal("1,000", Text("textCurrentMoney"));
        Assert.True(Shown("panelCurrentMoney") && !Shown("panelTimer"));
    }

    [Fact]
    public void AFastDriftGrowsTheSeriesWhichIsBankedAndPaidInFreeMode()
    {
        // Mode 3 goes through the same start path, and its checks match the free-mode payout.
        Drift(3);
        Run("drive 60 30", "wait 1");
        // "textFaster" stays hidden while the speed is high; at speed 20 it shows up.
        Assert.True(Shown("textCurrentDrift") && Shown("sliderDriftFactor") && !Shown("textFaster"));
        float series = FGGame.currentDrift;
        Assert.True(series > 1000f);
        // With the invariant culture that Fresh sets, "0,000" pads to four digits with a group
        // comma, so 1234 gives "1,234".
        Assert.Equal(((int)series).ToString("0,000"), Text("textCurrentDrift"));
        Run("drive 20 30", "wait 0.1");
        Assert.True(Shown("textFaster"));
        // Speed 20 no longer counts as a fast drift, so after the 1.1 s since the last fast drift
        // the series has been banked.
        Run("wait 1");
        Assert.Equal(series, FGGame.totalDrift);
        Assert.Equal(((int)series).ToString("0,000") + " PTS", Text("textTotalDrift"));
        // The start balance is 1,000 and each drift point pays 0.02, truncated. A series of 1,550
        // gives 1000 + 31 = 1,031.
        int balance = 1000 + (int)(series * 0.02f);
        Assert.Equal(balance, PlayerPrefs.GetInt("balance"));
        Assert.Equal(balance.ToString("0,000"), Text("textCurrentMoney"));
    }

    [Fact]
    public void TheTierStepsUpOnlyPastEachThreshold()
    {
        Drift(2);
        Run("drive 50 30");
        // Each value is set directly and a short wait lets the label follow. The three waits add
        // up to 0.15 s, well under the 0.8 s after which a series would be banked.
        FGGame.currentDrift = 50f;
        Run("wait 0.05");
        // 50 is still tier 1 and 50.5 moves to tier 2, so a tier starts only past its threshold.
        // At 3,200 the slider's range is 3,200 and its value is 50.
        Assert.Equal("1", Text("textDriftFactor"));
        FGGame.currentDrift = 50.5f;
        Run("wait 0.05");
        Assert.Equal("2", Text("textDriftFactor"));
        FGGame.currentDrift = 3200f;
        Run("wait 0.05");
        Assert.Equal("7", Text("textDriftFactor"));
        Assert.Equal((3200f, 50f), (Get<Slider>("sliderDriftFactor").maxValue, Get<Slider>("sliderDriftFactor").value));
    }

    [Fact]
    public void ASeriesIsBankedOnlyAfterEightTenthsOfASecondWithoutAFastDrift()
    {
        Drift(2);
        // The first pause of 0.5 s is shorter than 0.8 s, so both drifts join one series. The
        // closing 0.75 s is still too short to bank it.
        Run("drive 50 30", "wait 0.5", "drive 0 0", "wait 0.5", "drive 50 30", "wait 0.5", "drive 0 0", "wait 0.75");
        Assert.Equal(0f, FGGame.totalDrift);
        float series = FGGame.currentDrift;
        Assert.True(series > 0f);
        // This brings the quiet time to 0.9 s, past 0.8 s. The series moves into the total and the
        // running value drops to zero.
        Run("wait 0.15");
        Assert.Equal(series, FGGame.totalDrift);
        Assert.Equal(0f, FGGame.currentDrift);
    }

    [Fact]
    public void NothingIsBankedWhileCrashed()
    {
        var game = Drift(2);
        Run("drive 50 30", "wait 0.5");
        // While the flag is set, 2 s without drifting banks nothing and pays nothing, and the
        // series stays open.
        game.crashed = true;
        Run("drive 0 0", "wait 2");
        Assert.Equal(0f, FGGame.totalDrift);
        Assert.True(FGGame.currentDrift > 0f);
        Assert.Equal(1000, PlayerPrefs.GetInt("balance"));
    }

    [Fact]
    public void DrivingThroughEveryDriftPointCountsThemAndShowsNextLevel()
    {
        Drift(0);
        Run("collect");
        Assert.Equal("1/3", Text("textCompletedDriftPoint"));
        // Each collect removes the next point object (DriftPoint0 first) and plays the collect
        // sound once.
        Assert.Equal(1, Get<AudioSource>("audioCollect").plays);
        Assert.Null(Object("DriftPoint0"));
        // The next-level button appears only after a frame, and only once every point is
        // collected.
        Run("wait 0.05");
        Assert.False(Shown("buttonNextLevel"));
        Run("collect", "collect", "wait 0.05");
        Assert.Equal("3/3", Text("textCompletedDriftPoint"));
        Assert.True(Shown("buttonNextLevel") && Shown("textBonusTime"));
    }

    [Fact]
    public void ReachingTheTargetShowsNextLevel()
    {
        Drift(1);
        // 999 is short of the 1,000 target and 1,000 meets it, so the target counts as reached
        // when the total is equal to it.
        FGGame.totalDrift = 999f;
        Run("wait 0.05");
        Assert.False(Shown("buttonNextLevel"));
        FGGame.totalDrift = 1000f;
        Run("wait 0.05");
        Assert.True(Shown("buttonNextLevel") && Shown("textBonusTimeFactor"));
    }

    [Fact]
    public void TheTimerCountsDownAnnouncesTheLastSecondsAndAFailedLevelPaysDriftMoneyOnly()
    {
        var game = Drift(0);
        // 50 s of waiting in all leaves "11 S" on the clock and brings up the last-ten-seconds
        // notice. The replay recorder keeps recording while the game runs.
        Run("drive 50 30", "wait 1", "drive 0 0", "wait 49");
        Assert.Equal(("11 S", "LAST 10 S !"), (Text("textTime"), Text("textLastSeconds")));
        Assert.Equal(RCC_Recorder.Mode.Record, RCC_SceneManager.Instance.recorder.mode);
        float total = FGGame.totalDrift;
        Assert.True(total > 0f);
        Run("wait 10.4", "drive 50 30", "wait 0.3", "drive 0 0");
        // The series still open when time runs out is added to the final total.
        total += FGGame.currentDrift;
        Run("wait 0.35");
        // When the level ends, both panels hide and the wheel camera plays back the recording. The
        // end panel shows one second later.
        Assert.False(Shown("panelGame") || Shown("panelEndGame"));
        Assert.Equal(RCC_Camera.CameraMode.WHEEL, game.carCamera.cameraMode);
        Assert.Equal(RCC_Recorder.Mode.Play, RCC_SceneManager.Instance.recorder.mode);
        Run("wait 1");
        Assert.True(Shown("panelEndGame"));
        Assert.Equal(("0", total.ToString("0,000")), (Text("textEndLevelAward"), Text("textEndTotalDrift")));
        // A failed level pays no award, only the drift money, and neither level counter moves.
        Assert.Equal(1000 + (int)(total * 0.02f), PlayerPrefs.GetInt("balance"));
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("mod0level"), PlayerPrefs.GetInt("level")));
    }

    [Fact]
    public void TheLastSecondsAreAnnouncedInTurkish()
    {
        Drift(1, "tr-TR");
        Run("wait 50");
        Assert.Equal("SON 10 S !", Text("textLastSeconds"));
    }

    [Fact]
    public void ACompletedLevelPaysItsAwardMovesTheLevelOnAndCountsTowardProgress()
    {
        Drift(0);
        // Three collects complete the level. The 1,100 award plus the starting 1,000 makes 2,100,
        // since no drift money was earned.
        Run("collect", "collect", "collect", "wait 0.05", "ButtonNextLevel", "wait 1");
        Assert.True(Shown("panelEndGame"));
        Assert.Equal("1,100", Text("textEndLevelAward"));
        Assert.Equal((1, 2100, 1), (PlayerPrefs.GetInt("mod0level"), PlayerPrefs.GetInt("balance"), PlayerPrefs.GetInt("level")));
        // The next game resets the collected count and the banked total.
        Run("NextGame", "wait 0.05");
        Assert.Equal(("0/3", 0f), (Text("textCompletedDriftPoint"), FGGame.totalDrift));
        Run("MainMenu");
        // The menu shows stored level 1 as "2/20", and the progress follows the overall level
        // count.
        Assert.Equal(("2/20", "Progress %1"), (Text("textMode1CurrentLevel"), Text("textProgress")));
    }

    [Fact]
    public void AfterTheLastLevelTheModeChanges()
    {
        Fresh();
        Open(0);
        // 19 is the last level index of mode 0. Completing it switches the game to mode 1 and
        // leaves mod0level at 19.
        PlayerPrefs.SetInt("mod0level", 19);
        Run("StartGame 0", "wait 0.05", "collect", "collect", "collect", "wait 0.05", "ButtonNextLevel", "wait 1");
        Assert.Equal((1, 19), (FGGame.mode, PlayerPrefs.GetInt("mod0level")));
        Assert.Equal(("1,000", 2000), (Text("textEndLevelAward"), PlayerPrefs.GetInt("balance")));
        Run("NextGame", "wait 0.05");
        Assert.True(Shown("panelDriftTarget"));
    }

    [Fact]
    public void TheTargetModePaysAFifthOfTheDriftMoney()
    {
        Drift(1);
        FGGame.totalDrift = 5000f;
        Run("ButtonNextLevel", "wait 1");
        // 5,000 points at 0.02 make 100, and a fifth of that, 20, is part of the 1,120 paid.
        Assert.Equal("1,120", Text("textEndTotalMoney"));
        Assert.Equal((1, 1000 + 1120), (PlayerPrefs.GetInt("mod1level"), PlayerPrefs.GetInt("balance")));
        Drift(1);
        FGGame.totalDrift = 1000f;
        Run("drive 50 30", "wait 0.3", "drive 0 0", "wait 0.05");
        // The series still open at the end is counted in the displayed end total.
        float total = FGGame.totalDrift + FGGame.currentDrift;
        Run("ButtonNextLevel", "wait 1");
        Assert.Equal(total.ToString("0,000"), Text("textEndTotalDrift"));
    }

    [Fact]
    public void TheSavedCarSetupIsOnTheCarInTheDriftScene()
    {
        Fresh();
        Open(0);
        PlayerPrefs.SetInt("rim", 2);
        PlayerPrefs.SetInt("spring", 1);
        PlayerPrefs.SetInt("spoiler", 1);
        PlayerPrefs.SetInt("color", 2);
        PlayerPrefs.SetInt("windowfilm", 1);
        PlayerPrefs.SetFloat("rearcamber", 3f);
        PlayerPrefs.SetString("citycode", "06");
        Run("StartGame 2", "wait 0.05");
        // Saved values set the rim, the rear spring height (0.25 for spring 1) and the camber on
        // the car, so a scene started from the menu carries the setup.
        Assert.Equal(("Rim2", 0.25f, 3f), (Car.wheel.name, Car.rearSuspensionTargetPos, Car.rearCamber));
        Assert.True(Shown("spoiler1") && !Shown("spoiler0"));
        // Colour 2 gives the body two materials, Black followed by Chrome.
        Assert.Equal(new[] { "Black", "Chrome" }, System.Array.ConvertAll(Get<Renderer>("body").materials, m => m.name));
        Assert.Equal("Dark", Material("glass"));
        Assert.Equal("06", Get<TextMesh>("plate3").text);
    }

    [Fact]
    public void PauseStopsTheGameAndTheSettingsAndMainMenuWork()
    {
        Drift(0);
        Run("wait 1");
        string time = Text("textTime");
        Run("PauseResume", "wait 5");
        Assert.True(Shown("panelPaused") && !Shown("panelGame"));
        // While paused the clock stops and the sound is muted.
        Assert.Equal((time, 0f), (Text("textTime"), AudioListener.volume));
        Run("OpenSettings", "SetControlType 1", "SetSound 1");
        Assert.True(Shown("panelSettings") && Shown("imageControlSw") && Shown("imageSoundOff"));
        // Control type 1 moves the handbrake button up to y 390.
        Assert.Equal(390f, Get<RectTransform>("buttonHandbrake").anchoredPosition.y);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("control"), PlayerPrefs.GetInt("sound")));
        Run("PauseResume", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(time, Text("textTime"));
        Run("PauseResume", "MainMenu");
        // Going to the main menu from pause loads the Menu scene with time running at full speed
        // again.
        Assert.Equal(("Menu", 1f), (SceneManager.GetActiveScene().name, Time.timeScale));
    }

    [Fact]
    public void RatingTheGameHidesTheRateUsPanelFromThenOn()
    {
        Drift(0);
        Assert.True(Shown("panelRateUs"));
        // GoLink writes its OpenURL line to the console, and Output captures it.
        Assert.Contains("OpenURL https://example.com/rate", Output(() => Run("GoLink https://example.com/rate")));
        Run("GameRated", "NextGame");
        Assert.False(Shown("panelRateUs"));
    }

    [Fact]
    public void FreeModeShowsAnInterstitialEveryMinute()
    {
        // The captured output takes in the scene start as well, so the "initialise" line and the
        // ad shown at the 60 s mark are both in it.
        string output = Output(() => { Drift(2); Run("wait 60.1"); });
        Assert.Contains("initialise", output);
        Assert.Contains("show interstitial", output);
    }

    [Fact]
    public void TheDriftLabelShowsItsFactorAndStaysUprightFacingTheCamera()
    {
        Drift(0);
        Assert.Equal("2x", Get<TextMesh>("textXFactor").text);
        var angles = Object("DriftX").transform.localEulerAngles;
        // The y angle is rounded to three places because a float near 180 may not equal it
        // exactly.
        Assert.Equal((0f, 180f, 0f), (angles.x, (float)System.Math.Round(angles.y, 3), angles.z));
    }
}
