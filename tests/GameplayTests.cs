/*
 * Drives the gameplay scene from src/ as a player and the engine would, and checks what results.
 * Each test starts with Load, which resets the stored preferences, the selections, the platform
 * and the tilt, then builds a fresh scene in one Engine.Frame. Touches reach buttons through
 * SendMessage by object path and keys through Input.HostKey. Time advances through Frames, each
 * worth 1/60 second of game time scaled by Time.timeScale. The race clock follows real time
 * instead, so the tests that read it sleep the thread between frames. Level ends are forced by
 * calling showLevelCleared or showLevelFailed directly.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game keeps static state (isPaused, Time.timeScale, PlayerPrefs, the selections): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameplayTests
{
    gameplay game;

    // A freshly loaded gameplay scene, as the example loads it.
    void Load(int car = 0, int level = 0, float aspect = 1.78f, int layout = 0)
    {
        // Clears totals, the layout and any game dictionary change left by an earlier test, so
        // getGameDictionaryData falls back to its defaults.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("GameControl", layout);
        carselection.selectedCar = car;
        levelselection.selectedLevel = level;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Input.acceleration = new Vector3(0, 0, 0);
        // Registering again replaces the builder kept under that name, so this aspect also holds
        // for every later reload, including one the game starts itself.
        SceneManager.Register("gameplay", () => GameplayScene.Build(aspect));
        Reload();
    }

    void Reload()
    {
        // LoadScene only marks the scene as pending; the frame builds it and runs Awake, Start,
        // Update and LateUpdate once, so gameplay can be found only after it.
        SceneManager.LoadScene("gameplay");
        Engine.Frame();
        game = UnityEngine.Object.FindObjectOfType<gameplay>();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    static GameObject Find(string path) { return GameObject.Find(path); }

    /// <summary>
    /// Find gives null for a missing or inactive object, so touching a button inside a hidden popup
    /// throws NullReferenceException instead of doing nothing.
    /// </summary>
    static void Down(string button) { Find(button).SendMessage("OnMouseDown", null); }

    static void Up(string button) { Find(button).SendMessage("OnMouseUp", null); }

    static void Tap(string button)
    {
        Down(button);
        Up(button);
    }

    static string Text(string path) { return Find(path).GetComponent<TextMesh>().text; }

    /// <summary>
    /// Only the four drive buttons get a child named face with a Renderer, so this works just for
    /// them.
    /// </summary>
    static Material Face(string button) { return Find(button).transform.GetChild(0).GetComponent<Renderer>().material; }

    Car car { get { return game.cars[carselection.selectedCar].GetComponent<Car>(); } }

    /// <summary>
    /// The race time is set before the clear, so the score comes from these seconds and not from
    /// the real clock, which has barely run.
    /// </summary>
    void Clear(int seconds)
    {
        game.tsTotalTime = TimeSpan.FromSeconds(seconds);
        game.showLevelCleared();
    }

    [Fact]
    public void StartShowsChosenCarTrackLabelAndLayout()
    {
        // Level 2 counts from zero, so the label reads Level 3; the button positions are those of
        // layout 1 at aspect 1.78.
        Load(car: 1, level: 2, layout: 1);
        Assert.True(game.cars[1].activeSelf && game.delivery[1].activeSelf && game.tracks[2].activeSelf);
        Assert.False(game.cars[0].activeSelf || game.tracks[0].activeSelf);
        Assert.Equal("Level 3", Text("GUI/dispLevel"));
        Assert.Contains(RenderSettings.skybox, game.matSkyBox);
        Assert.Same(game.cars[1].transform, SmoothFollow.target);
        Assert.Equal(new Vector3(14f, 0.4f, 0), Find("btnAccelerate").transform.position);
        Assert.Equal(new Vector3(-14.6f, -0.5f, 0), Find("btnLeft").transform.position);
        Assert.True(AdNetwork.isFullScreenAdLoaded);
    }

    [Fact]
    public void DriveButtonsShadeSetFlagsFreeTheCarAndDrive()
    {
        Load();
        Down("btnAccelerate");
        Assert.Same(game.matBtnDark, Face("btnAccelerate"));
        Assert.True(game.isAccelerate);
        Assert.Equal(RigidbodyConstraints.None, car.GetComponent<Rigidbody>().constraints);
        Assert.True(Find("sndCar").GetComponent<AudioSource>().isPlaying);
        // Car.Update adds 8/60 to motorSpeed each frame while motorInput is 1, so the car gains
        // speed along +z, its forward at yaw 0.
        Frames(30);
        Assert.True(car.motorSpeed > 0 && car.transform.position.z > 0);
        // Left steering turns the car by -1 degree a frame (turnSpeed 60 times 1/60), so its
        // forward gains a negative x.
        Down("btnLeft");
        Frames(30);
        Assert.True(car.transform.position.x < 0);
        Up("btnLeft");
        Assert.False(game.isTurnLeft);
        Assert.Same(game.matBtnLight, Face("btnLeft"));
        Up("btnAccelerate");
        // Car.Update never sets motorInput to 0 itself, so this expects the release to do it.
        Assert.Equal(0, car.motorInput);
        Down("btnBreak");
        Assert.True(game.isBrake && !game.isAccelerate);
        Frames(10);
        Assert.True(car.motorSpeed < 0);
    }

    [Fact]
    public void ArrowKeysSetFlagsFreeTheCarAndReleaseZeroesMotorInput()
    {
        Load();
        Input.HostKey(KeyCode.UpArrow, true);
        Frames(1);
        Assert.True(game.isAccelerate);
        Assert.Equal(RigidbodyConstraints.None, car.GetComponent<Rigidbody>().constraints);
        Assert.Equal(1, car.motorInput);
        Input.HostKey(KeyCode.UpArrow, false);
        Frames(1);
        Assert.Equal(0, car.motorInput);
        Input.HostKey(KeyCode.DownArrow, true);
        Frames(1);
        Assert.True(game.isBrake && !game.isAccelerate);
        Input.HostKey(KeyCode.DownArrow, false);
        Frames(1);
        Assert.False(game.isBrake);
        Assert.Equal(0, car.motorInput);
    }

    [Fact]
    public void ClockStartsOnAccelerateAndFreezesAtTheEndAndPitchFollowsTheThrottle()
    {
        Load();
        AudioSource engine = Find("sndCar").GetComponent<AudioSource>();
        // Real time passes before any throttle, yet the clock must still read 00:00: it starts
        // with the first accelerate.
        Thread.Sleep(300);
        Frames(1);
        Assert.Equal("00:00", Text("GUI/dispTime"));
        Down("btnAccelerate");
        Frames(10);
        float revved = engine.pitch;
        Assert.True(revved > 1.1f);
        // One second of real time plus a single frame, only 1/60 second of game time, must move
        // the clock to 00:01.
        Thread.Sleep(1000);
        Frames(1);
        Assert.Equal("00:01", Text("GUI/dispTime"));
        Up("btnAccelerate");
        Frames(10);
        Assert.True(engine.pitch < revved);
        game.showLevelCleared();
        TimeSpan finish = game.tsTotalTime;
        Thread.Sleep(50);
        Frames(1);
        Assert.Equal(finish, game.tsTotalTime);
    }

    [Fact]
    public void CameraFollowsBehindAndAboveTheCar()
    {
        Load();
        Down("btnAccelerate");
        // Each LateUpdate moves the camera 5% of the way (damping 3 times 1/60) toward the point
        // 10 behind and 5 above the car. Its height, from 0, reaches 5 × (1 − 0.95^120), about
        // 4.99. Lag behind a moving car only adds to its distance behind.
        Frames(120);
        Vector3 camera = Camera.main.transform.position, followed = car.transform.position;
        Assert.True(camera.y > followed.y + 3);
        Assert.True(camera.z < followed.z - 5);
    }

    [Fact]
    public void PauseStopsClockAndTimeAndResumeHidesThePopup()
    {
        Load();
        Down("btnAccelerate");
        Frames(5);
        Tap("btnPause");
        Assert.True(gameplay.isPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(game.allBtns.activeSelf);
        // The popup's opening tween is expected to finish within 15 frames at timeScale 0, which
        // needs it to count unscaled time.
        Frames(15);
        Assert.Equal(1, game.popupPause.transform.localScale.y);
        TimeSpan paused = game.tsTotalTime;
        // With timeScale 0, Time.deltaTime is 0, so nothing moves and the position can be compared
        // exactly.
        Vector3 parked = car.transform.position;
        Thread.Sleep(50);
        Frames(5);
        Assert.Equal(paused, game.tsTotalTime);
        Assert.Equal(parked, car.transform.position);
        Tap("btnPauseBack");
        Assert.Equal(1, Time.timeScale);
        Assert.True(game.allBtns.activeSelf && game.popupPause.activeSelf);
        Frames(10);
        Assert.False(game.popupPause.activeSelf);
    }

    [Fact]
    public void ControlsPopupStoresTheLayoutAndPlacesTheButtons()
    {
        Load();
        Tap("btnPause");
        Tap("btnPauseControls");
        Assert.True(game.popupControls.activeSelf);
        // Layout 2 mirrors layout 1: accelerate goes from x 14 to -14 and left from -14.6 to 14.6,
        // also dropping to y -5.1.
        Tap("btnControls2");
        Assert.Equal(2, PlayerPrefs.GetInt("GameControl"));
        Assert.Equal(new Vector3(-14f, 0.4f, 0), Find("btnAccelerate").transform.position);
        Assert.Equal(new Vector3(14.6f, -5.1f, 0), Find("btnLeft").transform.position);
        Frames(10);
        Assert.False(game.popupControls.activeSelf);
        Tap("btnPause");
        Tap("btnPauseControls");
        Tap("btnPopupControlsBack");
        Assert.False(gameplay.isPaused);
        Frames(15);
        Assert.False(game.popupControls.activeSelf || game.popupPause.activeSelf);
    }

    /// <summary>
    /// Each row gives what is open before the tap (nothing, the pause popup, a cleared or a failed
    /// level), the button, and the scene it should load.
    /// </summary>
    [Theory]
    [InlineData("", "btnReset", "gameplay")]
    [InlineData("btnPause", "btnPauseHome", "menu")]
    [InlineData("btnPause", "btnPauseLevels", "levelselection")]
    [InlineData("finish", "btnLCRestart", "gameplay")]
    [InlineData("finish", "btnLCHome", "menu")]
    [InlineData("crash", "btnLFHome", "menu")]
    [InlineData("crash", "btnLFReset", "gameplay")]
    [InlineData("crash", "btnLFLevels", "levelselection")]
    public void LeaveButtonsShowLoadingAndLoadTheScene(string before, string button, string scene)
    {
        Load(level: 1);
        if (before == "btnPause")
        {
            Tap(before);
        }
        else if (before == "finish")
        {
            Clear(10);
        }
        else if (before == "crash")
        {
            game.showLevelFailed();
        }
        gameplay left = game;
        Tap(button);
        Assert.True(left.popupLoading.activeSelf);
        // The loading popup appears at the tap, but the scene changes only at the next frame, when
        // the pending load runs.
        Frames(1);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        gameplay loaded = UnityEngine.Object.FindObjectOfType<gameplay>();
        // Only gameplay has a registered builder; menu and levelselection load empty, so no
        // gameplay is found there, while a reloaded gameplay is a new object.
        Assert.Equal(scene == "gameplay", loaded != null && loaded != left);
        Assert.Equal(1, levelselection.selectedLevel);
    }

    [Fact]
    public void LevelClearedScoresReportsUnlocksAndDoneGoesOn()
    {
        Load();
        // On Android the clear reports the score to the leaderboard. Console.Out, which Debug.Log
        // writes to, is swapped to capture the report, and the finally restores it even if the
        // clear throws.
        Application.platform = RuntimePlatform.Android;
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // 20 seconds is within level 0's 30-second limit, so car 0 gets the full 100, and the
            // total starts from 0 after Load.
            Clear(20);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("score 100 for leaderboard", log.ToString());
        Assert.True(game.popupLevelCleared.activeSelf);
        Assert.Equal("Level Score\n100", Text("popuplevelcleared/lblScore"));
        Assert.Equal("Total Score\n100", Text("popuplevelcleared/lblTotalScore"));
        Assert.Equal("Time - 00:00", Text("popuplevelcleared/lblTime"));
        Assert.Equal("no", CommonFunctions.getGameDictionaryData("level1player0locked"));
        Tap("btnLCDone");
        Frames(1);
        Assert.Equal("Level 2", Text("GUI/dispLevel"));
    }

    [Fact]
    public void LevelFailedStopsTheRaceAndShowsThePopup()
    {
        Load();
        Down("btnAccelerate");
        Frames(5);
        game.showLevelFailed();
        Assert.True(gameplay.isGameStopped);
        Assert.False(game.allBtns.activeSelf || Find("sndCar").GetComponent<AudioSource>().isPlaying);
        Frames(15);
        Assert.True(game.popupLevelFailed.activeSelf);
        Assert.Equal(1, game.popupLevelFailed.transform.localScale.y);
    }

    [Fact]
    public void GameDictionaryHoldsDefaultsAndKeepsChanges()
    {
        Load();
        Assert.Equal("50", CommonFunctions.getGameDictionaryData("level2time"));
        Assert.Equal("300", CommonFunctions.getGameDictionaryData("level2score"));
        Assert.Equal("no", CommonFunctions.getGameDictionaryData("level0player2locked"));
        Assert.Equal("yes", CommonFunctions.getGameDictionaryData("level3player1locked"));
        CommonFunctions.changeGameDictionary("level3player1locked", "no");
        // Reload keeps PlayerPrefs; only Load clears them.
        Reload();
        Assert.Equal("no", CommonFunctions.getGameDictionaryData("level3player1locked"));
    }

    /// <summary>
    /// Level 0 has a 30-second limit and a base score of 100. Rows at and just over the limit pin
    /// each tier; the last shows car 1 scoring 200 at 33 seconds, where car 0 gets 75.
    /// </summary>
    [Theory]
    [InlineData(0, 30, 100)]
    [InlineData(0, 31, 85)]
    [InlineData(0, 33, 75)]
    [InlineData(0, 34, 65)]
    [InlineData(0, 35, 25)]
    [InlineData(1, 33, 200)]
    public void ScoreTierFollowsTimeAgainstTheLimitWithTheCarBonus(int carIndex, int seconds, int score)
    {
        Load(car: carIndex);
        Clear(seconds);
        Assert.Equal("Level Score\n" + score, Text("popuplevelcleared/lblScore"));
    }

    [Fact]
    public void TotalRunsOverClearsAndOnlyThatCarUnlocksTheNextLevel()
    {
        Load();
        Clear(10);
        // Reload keeps PlayerPrefs, so the second clear adds its 100 to the stored total: 100 +
        // 100 = 200.
        Reload();
        Clear(10);
        Assert.Equal("Total Score\n200", Text("popuplevelcleared/lblTotalScore"));
        Assert.Equal("no", CommonFunctions.getGameDictionaryData("level1player0locked"));
        Assert.Equal("yes", CommonFunctions.getGameDictionaryData("level1player1locked"));
    }

    [Fact]
    public void LastLevelUnlocksNothingAndDoneWrapsToTheFirst()
    {
        // Level 4 is the last of totalLevels 5, so a clear unlocks no level, and Done wraps
        // selectedLevel to 0.
        Load(level: 4);
        Clear(10);
        for (int level = 1; level < CommonFunctions.totalLevels; level++)
        {
            Assert.Equal("yes", CommonFunctions.getGameDictionaryData("level" + level + "player0locked"));
        }
        Tap("btnLCDone");
        Assert.Equal(0, levelselection.selectedLevel);
    }

    [Fact]
    public void PressWhilePausedAndReleaseWhileLoadingAreDropped()
    {
        Load();
        GameObject accelerate = Find("btnAccelerate");
        Tap("btnPause");
        accelerate.SendMessage("OnMouseDown", null);
        Assert.False(game.isAccelerate);
        Load();
        // Reset shows the loading popup; a pause tapped after it must open nothing.
        Tap("btnReset");
        Tap("btnPause");
        Assert.False(gameplay.isPaused || game.popupPause.activeSelf);
    }

    [Fact]
    public void NarrowBandMirrorsLayoutTwoAndTiltLayoutsHideSteering()
    {
        Load(aspect: 1.6f, layout: 2);
        Assert.Equal(new Vector3(-13.4f, 8.5f, -2f), Find("btnPause").transform.position);
        Assert.Equal(new Vector3(-11.4f, 0.5f, 0), Find("btnAccelerate").transform.position);
        Assert.Equal(new Vector3(12.2f, -0.5f, 0), Find("btnRight").transform.position);
        // Layout 3 steers by tilt: x 0.5 gives 0.5 degree a frame, a positive yaw, so the car
        // drifts to x > 0.
        Load(layout: 3);
        Assert.False(game.btnleft.activeSelf || game.btnright.activeSelf);
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Down("btnAccelerate");
        Frames(60);
        Assert.True(car.transform.position.x > 0);
    }

    [Fact]
    public void LevelEndsActOnce()
    {
        Load();
        Clear(10);
        // The second clear and the later failure must do nothing: the total keeps the single 100
        // and the failed popup stays hidden.
        Clear(10);
        game.showLevelFailed();
        Assert.Equal(100, PlayerPrefs.GetInt("totalscore"));
        Assert.False(game.popupLevelFailed.activeSelf);
        Load();
        game.showLevelFailed();
        Clear(10);
        Assert.False(game.popupLevelCleared.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("totalscore"));
    }
}
