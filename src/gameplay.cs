/*
 * Runs one driving level. Awake shows the car and delivery object picked by carselection's index,
 * and Start adds a random skybox, the level's track, the follow-camera target, touch wiring and
 * the button layout. Every ObserverCollider reports to processButtonsDown and processButtonsUp,
 * which dispatch on the collider's name to set the public drive flags, open or close popups, or
 * load a scene. Update shows a stopwatch clock, reads the arrow keys and shifts the engine pitch.
 * showLevelFailed and showLevelCleared each end the run once, guarded by isGameStopped, and the
 * latter scores the elapsed time into per-car PlayerPrefs totals.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Diagnostics;

public class gameplay : MonoBehaviour
{
    public static string selectedCar;
    /// <summary>
    /// Indexed by carselection.selectedCar. Awake only activates the chosen entry and never
    /// deactivates the others.
    /// </summary>
    public GameObject[] cars;
    /// <summary>
    /// Indexed by levelselection.selectedLevel; Start activates exactly that entry.
    /// </summary>
    public GameObject[] tracks;
    /// <summary>
    /// Parallel to cars: the same selectedCar index activates the matching entry here.
    /// </summary>
    public GameObject[] delivery;
    /// <summary>
    /// Start subscribes each entry's TouchDown and TouchUp to the two handlers below, so every
    /// listed collider's name must match a branch there to have any effect.
    /// </summary>
    public ObserverCollider[] allColliders;
    /// <summary>
    /// Pressing one direction clears the other, and pressing accelerate clears brake and the
    /// reverse, so at most one of each pair is set by a press.
    /// </summary>
    public bool isTurnLeft = false, isTurnRight = false, isAccelerate = false, isBrake = false;
    Car objCar;
    carselection objCarselection;
    /// <summary>
    /// Dark is applied while a drive button is held and light on release, both on the button's
    /// first child renderer.
    /// </summary>
    public Material matBtnLight, matBtnDark;
    Camera camGUI;
    /// <summary>
    /// Found by GameObject name in Start and moved by setControls, which therefore must not run
    /// before Start has filled them.
    /// </summary>
    Transform trPause, trReset, trScore, trBtnLeft, trBtnRight, trBtnAcc, trBtnBreak, trLevel;
    TextMesh dispTime;
    public GameObject popupPause, popupControls, popupLoading, popupLevelFailed, popupLevelCleared;
    public GameObject  allBtns;
    /// <summary>
    /// Statics outlive a scene reload, which is why Awake resets both. isGameStopped freezes Update
    /// and lets only the first of showLevelFailed or showLevelCleared run.
    /// </summary>
    public static bool isPaused, isGameStopped;
    AudioSource auCar, auButton;
    /// <summary>
    /// Started by the first accelerate in Update, stopped by pause and level end, and resumed by
    /// btnPauseBack. Stopwatch.Start resumes without resetting, so paused time is excluded.
    /// </summary>
    System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
    /// <summary>
    /// Set just before each scene load so further touches are ignored until the scene changes.
    /// </summary>
    bool isLoading;
    public TimeSpan tsTotalTime;
    /// <summary>
    /// Minutes and Seconds are the TimeSpan components, so 61 minutes 5 seconds shows as 01:05.
    /// </summary>
    const string strTIME = "{0:D2}:{1:D2}";
    double totalTime;
    string leaderboardID = string.Empty;
    public Material[] matSkyBox;
    int reportScore;
    /// <summary>
    /// Hidden by control schemes 3 and 4 in setControls and shown by 1 and 2.
    /// </summary>
    public GameObject btnleft, btnright;



    void Awake()
    {
        isPaused = false;
        isGameStopped = false;
        isLoading = false;
        cars[carselection.selectedCar].SetActive(true);
        delivery[carselection.selectedCar].SetActive(true);
        // Time.timeScale is global and survives scene loads; leaving through the pause popup keeps
        // it at 0, so it is restored here.
        Time.timeScale = 1;
    }

    void Start()
    {
        CommonFunctions.LoadFullScreenAd();
        // The int overload of Random.Range excludes the maximum, so any index from 0 to Length-1
        // can be chosen; an empty array would throw.
        RenderSettings.skybox = matSkyBox[UnityEngine.Random.Range(0, matSkyBox.Length)];
        auCar = GameObject.Find("sndCar").GetComponent<AudioSource>();
        auButton = GameObject.Find("sndButtonClick").GetComponent<AudioSource>();
        dispTime = GameObject.Find("GUI/dispTime").GetComponent<TextMesh>();
        // selectedLevel is zero-based, so level 0 is shown as "Level 1".
        GameObject.Find("GUI/dispLevel").GetComponent<TextMesh>().text = "Level " + (levelselection.selectedLevel+1).ToString();
        
        // The handlers are added here and never removed.
        foreach (ObserverCollider obsCol in allColliders)
        {
            obsCol.TouchDown += new ObserverColliderTouchEventHandler(processButtonsDown);
            obsCol.TouchUp += new ObserverColliderTouchEventHandler(processButtonsUp);
        }
        tracks[levelselection.selectedLevel].SetActive(true);
        SmoothFollow.target = cars[carselection.selectedCar].transform;
        // Caching the Car lets the handlers zero its motorInput and motorSpeed on release.
        objCar = cars[carselection.selectedCar].GetComponent<Car>();
        camGUI = GameObject.Find("camGUI").GetComponent<Camera>();
        trPause = GameObject.Find("btnPause").transform;
        trReset = GameObject.Find("btnReset").transform;
        trBtnLeft = GameObject.Find("btnLeft").transform;
        trBtnRight = GameObject.Find("btnRight").transform;
        trBtnAcc = GameObject.Find("btnAccelerate").transform;
        trBtnBreak = GameObject.Find("btnBreak").transform;
        trLevel = GameObject.Find("dispLevel").transform;

        // Must stay after the Find calls above, because setControls reads camGUI and every cached
        // transform.
        setControls();
    }

    void Update()
    {
        // Once the level has ended, the clock, keyboard input and engine pitch all stop changing.
        if (isGameStopped)
        {
            return;
        }
        // Elapsed time less totalTime. totalTime is never assigned and stays 0, so the clock is
        // simply the stopwatch reading. The stopwatch starts on the first accelerate, so time
        // spent waiting on the start line is not counted, nor is a pause with accelerate held.
        tsTotalTime = TimeSpan.FromMilliseconds(stopWatch.Elapsed.TotalMilliseconds - totalTime);
        dispTime.text = string.Format(strTIME, tsTotalTime.Minutes, tsTotalTime.Seconds);
        // This else-if chain handles at most one arrow event per frame; if up is pressed and down
        // released in the same frame, only the up press is handled.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // The car's Rigidbody is released from the exact FreezePositionY constraint by its
            // first drive input. Assigning None frees every axis, and any other constraint value
            // is left untouched.
            if (objCar.transform.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezePositionY)
            {
                objCar.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }
            isAccelerate = true;
            isBrake = false;
        }
        else if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            isAccelerate = false;
            // Releasing clears the Car's motor input so it stops driving.
            objCar.motorInput = 0;
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (objCar.transform.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezePositionY)
            {
                objCar.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }

            isBrake = true;
            isAccelerate = false;
        }
        else if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            isBrake = false;
            objCar.motorInput = 0;
        }

        // Pitch climbs 0.015 per frame while accelerating and stops once it reaches 1.6, so going
        // from 0.9 takes about 47 frames. The step is per frame, not scaled by deltaTime or
        // timeScale, so it also moves while paused.
        if (isAccelerate)
        {
            // The clock starts on the first accelerate and not at scene load; the isPaused check
            // keeps a held key from restarting it during a pause.
            if (!stopWatch.IsRunning && !isPaused)
            {
                stopWatch.Start();
            }
            if (auCar.pitch < 1.6f)
            {
                auCar.pitch += 0.015f;
            }
        }
        else if (!isAccelerate || !isBrake)
        {
            // Because isAccelerate is false here, this branch runs whenever accelerate is not
            // held, braking included, and lets pitch sink back to about 0.9.
            if (auCar.pitch > 0.9f)
            {
                auCar.pitch -= 0.015f;
            }
        }
    }

    /// <summary>
    /// Handles presses of the four drive buttons only; every press is ignored while paused or while
    /// a scene is loading.
    /// </summary>
    public void processButtonsDown(ObserverTouch source)
    {
        string name = source.TouchCollider.name;

        if (isPaused || isLoading)
        {
            return;
        }

        if (name == "btnLeft")
        {
            // Each button needs a first child with a Renderer; GetChild(0) throws if the button
            // has no children.
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnDark;
            isTurnLeft = true;
            isTurnRight = false;
        }
        else if (name == "btnRight")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnDark;
            isTurnRight = true;
            isTurnLeft = false;
        }
        else if (name == "btnAccelerate")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnDark;
            isAccelerate = true;
            isBrake = false;
            // Like the arrow keys, the first touch accelerate frees the Rigidbody. The touch brake
            // does not free it, but the down-arrow key does.
            if (objCar.transform.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezePositionY)
            {
                objCar.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }
            // The engine loop is started only here; the keyboard path changes pitch but never
            // calls Play.
            if (!auCar.isPlaying)
            {
                auCar.Play();
            }
        }
        else if (name == "btnBreak")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnDark;
            isBrake = true;
            isAccelerate = false;

        }
    }

    /// <summary>
    /// Works in two stages. Popup buttons that must respond while paused come first and are blocked
    /// only by isLoading. After the isPaused return, drive releases and the in-game buttons are
    /// handled.
    /// </summary>
    public void processButtonsUp(ObserverTouch source)
    {
        string name = source.TouchCollider.name;
        UnityEngine.Debug.Log("Press btn name = " + name);
        if (isLoading)
        {
            return;
        }

        // A separate if, not part of the else-if chain below; the names differ, so at most one
        // branch matches anyway.
        if (name == "btnPopupControlsBack")
        {
            auButton.Play();
            // Unlike btnPauseBack, the stopwatch is not restarted here; Update restarts it at the
            // next accelerate, since isPaused is now false.
            isPaused = false;
            Time.timeScale = 1; allBtns.SetActive(true);
            setControls();
            // ignoretimescale keeps the tween running while timeScale is 0. On completion iTween
            // calls doAnim on the main camera's GameObject with the popup as its argument, and
            // doAnim below deactivates it.
            iTween.ScaleTo(popupControls, iTween.Hash("y", 0, "time", 0.15f,
               "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupControls, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));

        }

        if (name == "btnPauseBack")
        {
            auButton.Play();
            // Resumes the clock that btnPause stopped, adding to the time already counted.
            stopWatch.Start();
            isPaused = false;
            Time.timeScale = 1; allBtns.SetActive(true);
            setControls();
            iTween.ScaleTo(popupPause, iTween.Hash("y", 0, "time", 0.15f,
                "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupPause, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));

        }
        else if (name == "btnPauseControls")
        {
            auButton.Play();
            popupControls.SetActive(true);
            iTween.ScaleTo(popupPause, iTween.Hash("y", 0, "time", 0.15f,
        "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupPause, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));
            iTween.ScaleTo(popupControls, iTween.Hash("y", 1, "time", 0.2f,
                "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        }
        else if (name == "btnPauseHome")
        {
            UnityEngine.Debug.Log("Home");
            auButton.Play();
            popupPause.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            // Awake in the loaded scene restores timeScale, but this path leaves it at 0 when
            // loading another scene.
            SceneManager.LoadScene("menu");

        }
        else if (name == "btnPauseLevels")
        {
            auButton.Play();
            popupPause.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("levelselection");

        }
        else if (name == "btnControls1")
        {
            auButton.Play();
            // The scheme number is stored under GameControl and read back by setControls. Its call
            // also clears isPaused and sets timeScale to 1, so choosing a scheme resumes play.
            PlayerPrefs.SetInt("GameControl", 1);
            allBtns.SetActive(true);
            setControls();
            iTween.ScaleTo(popupControls, iTween.Hash("y", 0, "time", 0.15f,
              "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupControls, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));
        }
        else if (name == "btnControls2")
        {
            auButton.Play();
            PlayerPrefs.SetInt("GameControl", 2);
            allBtns.SetActive(true);
            setControls();
            iTween.ScaleTo(popupControls, iTween.Hash("y", 0, "time", 0.15f,
          "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupControls, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));
        }
        else if (name == "btnControls3")
        {
            auButton.Play();
            PlayerPrefs.SetInt("GameControl", 3);
            allBtns.SetActive(true);
            setControls();
            iTween.ScaleTo(popupControls, iTween.Hash("y", 0, "time", 0.15f,
          "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupControls, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));
        }
        else if (name == "btnControls4")
        {
            auButton.Play();
            PlayerPrefs.SetInt("GameControl", 4);
            allBtns.SetActive(true);
            setControls();
            iTween.ScaleTo(popupControls, iTween.Hash("y", 0, "time", 0.15f,
          "easetype", iTween.EaseType.linear, "oncomplete", "doAnim", "oncompleteparams", popupControls, "oncompletetarget", Camera.main.gameObject, "ignoretimescale", true));
        }

        // Everything below is in-game input and is skipped while paused.
        if (isPaused)
        {
            return;
        }
        if (name == "btnLeft")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnLight;
            isTurnLeft = false;
        }
        else if (name == "btnRight")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnLight;
            isTurnRight = false;
        }
        else if (name == "btnAccelerate")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnLight;
            isAccelerate = false;
            // Releasing accelerate or brake zeroes both motorInput and motorSpeed on the Car,
            // while the arrow keys zero only motorInput.
            objCar.motorInput = 0;
            objCar.motorSpeed = 0;
        }
        else if (name == "btnBreak")
        {
            source.TouchCollider.gameObject.transform.GetChild(0).GetComponent<Renderer>().material = matBtnLight;
            isBrake = false;
            objCar.motorInput = 0;
            objCar.motorSpeed = 0;

        }
        else if (name == "btnPause")
        {
            // Stopping the clock first keeps the pause time out of the level time. With timeScale
            // at 0, physics stops, but Update keeps running.
            stopWatch.Stop();
            auButton.Play();
            isPaused = true;
            Time.timeScale = 0;
            // Hiding allBtns removes the drive buttons while the popup is up, and
            // processButtonsDown also ignores them through isPaused.
            allBtns.SetActive(false);
            popupPause.SetActive(true);
            iTween.ScaleTo(popupPause, iTween.Hash("y", 1, "time", 0.2f,
                "easetype", iTween.EaseType.linear, "ignoretimescale", true));

        }
        else if (name == "btnReset")
        {
            auButton.Play();
            popupLoading.SetActive(true);
            isLoading = true;
            // Reloading the gameplay scene restarts the level; Awake clears the statics, and
            // levelselection.selectedLevel still holds the same level.
            SceneManager.LoadScene("gameplay");
        }
        else if (name == "btnLCDone")
        {
            auButton.Play();
            // Advances to the next level and wraps after the last. With totalLevels of 10, level 8
            // goes to 9 and level 9 goes to 0; an index outside that range is left unchanged.
            if (levelselection.selectedLevel < (CommonFunctions.totalLevels - 1))
            {
                levelselection.selectedLevel += 1;
            }
            else if (levelselection.selectedLevel == (CommonFunctions.totalLevels - 1))
            {
                levelselection.selectedLevel = 0;
            }
            popupLevelCleared.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("gameplay");
        }
        else if (name == "btnLCRestart")
        {
            auButton.Play();
            popupLevelCleared.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("gameplay");
        }

        else if (name == "btnLCHome")
        {
            UnityEngine.Debug.Log("Home");
            auButton.Play();
            popupLevelCleared.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("menu");

        }
        else if (name == "btnLFHome")
        {
            UnityEngine.Debug.Log("Home");
            auButton.Play();
            popupLevelFailed.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("menu");
        }
        else if (name == "btnLFReset")
        {
            UnityEngine.Debug.Log("LF Reset UP ");
            auButton.Play();
            popupLevelFailed.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("gameplay");
        }
        else if (name == "btnLFLevels")
        {
            auButton.Play();
            popupLevelFailed.SetActive(false);
            popupLoading.SetActive(true);
            isLoading = true;
            SceneManager.LoadScene("levelselection");
        }

    }

    /// <summary>
    /// Completion callback for the closing tweens: deactivates the popup once its y scale has
    /// reached 0.
    /// </summary>
    private void doAnim(GameObject obj)
    {
        obj.SetActive(false);
    }

    /// <summary>
    /// Ends the run as a failure. timeScale is not changed, so the scene keeps simulating behind
    /// the popup.
    /// </summary>
    public void showLevelFailed()
    {

        if (isGameStopped)
        {
            return;
        }
        CommonFunctions.showTurnAds();
        isPaused = false;
        // Setting this first makes a later showLevelCleared call return at its guard.
        isGameStopped = true;
        stopWatch.Stop();
        auCar.Stop();
        allBtns.SetActive(false);
        auCar.Stop();

        popupLevelFailed.SetActive(true);
        iTween.ScaleTo(popupLevelFailed, iTween.Hash("y", 1, "time", 0.2f,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));

    }

    /// <summary>
    /// Ends the run as a success: it scores the time, adds the score to the car's saved total,
    /// unlocks the next level and shows the result popup.
    /// </summary>
    public void showLevelCleared()
    {
        if (isGameStopped)
        {
            return;
        }
        CommonFunctions.showTurnAds();

        isGameStopped = true;
        isPaused = false;
        stopWatch.Stop();

        auCar.Stop();
        // Limits come from game dictionary keys such as "level3time" and "level3score"; int.Parse
        // throws if the stored text is not an integer.
        int maxTime = int.Parse(CommonFunctions.getGameDictionaryData("level" + levelselection.selectedLevel + "time"));
        int maxScore = int.Parse(CommonFunctions.getGameDictionaryData("level" + levelselection.selectedLevel + "score"));
        // Car 1 adds 3 seconds and doubles the score, and car 2 adds 6 seconds and triples it. Any
        // other car index uses the values as stored.
        if (carselection.selectedCar == 1)
        {
            maxTime += 3;
            maxScore *= 2;
        }
        else if (carselection.selectedCar == 2)
        {
            maxTime += 6;
            maxScore *= 3;
        }

        // This level's score. The field reportScore holds the running total for the selected car,
        // which goes to the leaderboard and to the Total Score label.
        int levelScore;
        // Elapsed seconds are truncated. With maxTime 60 and maxScore 100: up to 60 s scores 100,
        // up to 63 s scores 85, 66 s scores 75, 69 s scores 65, and more scores 25. Band widths
        // are also truncated, so for maxTime 10 the 5% band adds 0 and 11 s already scores 75.
        if ((int)tsTotalTime.TotalSeconds <= maxTime)
        {
            levelScore = maxScore;
        }
        else if ((int)tsTotalTime.TotalSeconds <= maxTime + (int)(maxTime * 0.05f))
        {
            levelScore = (int)(maxScore * 0.85f);
        }
        else if ((int)tsTotalTime.TotalSeconds <= maxTime + (int)(maxTime * 0.1f))
        {
            levelScore = (int)(maxScore * 0.75f);
        }
        else if ((int)tsTotalTime.TotalSeconds <= maxTime + (int)(maxTime * 0.15f))
        {
            levelScore = (int)(maxScore * 0.65f);
        }
        else
        {
            levelScore = (int)(maxScore * 0.25f);
        }
        // Each car keeps its own running total; PlayerPrefs.GetInt gives 0 for a key not yet set.
        // An index other than 0, 1 or 2 updates no total and leaves reportScore as it was.
        if (carselection.selectedCar == 0)
        {
            leaderboardID = "LEADERBOARD_ID_NORMAL";
            PlayerPrefs.SetInt("totalscore", (PlayerPrefs.GetInt("totalscore") + levelScore));
            reportScore = PlayerPrefs.GetInt("totalscore");
        }
        else if (carselection.selectedCar == 1)
        {
            leaderboardID = "LEADERBOARD_ID_INTERMEDIATE";
            PlayerPrefs.SetInt("totalscore_intermediate", (PlayerPrefs.GetInt("totalscore_intermediate") + levelScore));
            reportScore = PlayerPrefs.GetInt("totalscore_intermediate");
        }
        else if (carselection.selectedCar == 2)
        {
            leaderboardID = "LEADERBOARD_ID_EXPERT";
            PlayerPrefs.SetInt("totalscore_expert", (PlayerPrefs.GetInt("totalscore_expert") + levelScore));
            reportScore = PlayerPrefs.GetInt("totalscore_expert");
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            // The leaderboard is only reported on Android.
            CommonFunctions.ReportLeaderboardWithGlobalID(reportScore);
        }
        allBtns.SetActive(false);
        auCar.Stop();


        // The next level is unlocked for the current car only; nothing is unlocked after the last
        // level. The flag is only changed while its stored value is "yes".
        if (levelselection.selectedLevel < (CommonFunctions.totalLevels - 1))
        {
            if (CommonFunctions.getGameDictionaryData("level" + (levelselection.selectedLevel + 1) + "player" + carselection.selectedCar + "locked") == "yes")
            {
                CommonFunctions.changeGameDictionary("level" + (levelselection.selectedLevel + 1) + "player" + carselection.selectedCar + "locked", "no");
            }
        }

        popupLevelCleared.SetActive(true);
        GameObject.Find("popuplevelcleared/lblScore").GetComponent<TextMesh>().text = "Level Score\n" + levelScore.ToString();
        GameObject.Find("popuplevelcleared/lblTotalScore").GetComponent<TextMesh>().text = "Total Score\n" + reportScore;
        // Reuses the mm:ss text that Update last wrote, which is also the value scored above.
        GameObject.Find("popuplevelcleared/lblTime").GetComponent<TextMesh>().text = "Time - " + dispTime.text;

        iTween.ScaleTo(popupLevelCleared, iTween.Hash("y", 1, "time", 0.2f,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));
    }


    /// <summary>
    /// Also clears isPaused and sets timeScale to 1, so each caller resumes the game. The layout is
    /// chosen by camGUI.aspect: 16:10 (1.6) uses the first block, 16:9 (about 1.78) the second, and
    /// 4:3 (about 1.33) the last.
    /// </summary>
    void setControls()
    {
        isPaused = false;
        Time.timeScale = 1;
        UnityEngine.Debug.Log("Game controll set = " + PlayerPrefs.GetInt("GameControl"));
        if (camGUI.aspect >= 1.5f && camGUI.aspect < 1.7f)
        {
            trPause.position = new Vector3(-13.4f, 8.5f, -2f);
            trReset.position = new Vector3(13.4f, 8.5f, -2f);
            trLevel.position = new Vector3(14.27f, 6.47f, -2f);
            // Schemes 1 and 3 put accelerate and brake on the right and steering on the left, and
            // schemes 2 and 4 mirror this. Schemes 3 and 4 hide the steering buttons. Any other
            // value, including 0 when GameControl was never saved, moves only pause, reset and the
            // level label.
            switch (PlayerPrefs.GetInt("GameControl"))
            {
                case 1:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(11.6f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(11.6f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(-12.2f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-12.2f, -5.1f, 0);
                    break;
                case 3:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(11.6f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(11.6f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(-12.2f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-12.2f, -5.1f, 0);
                    break;
                case 2:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(-11.4f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(-11.4f, -4.8f, 0);

                    // In the mirrored schemes left sits below right, whereas schemes 1 and 3 put
                    // left above right.
                    trBtnLeft.position = new Vector3(12.2f, -5.1f, 0);
                    trBtnRight.position = new Vector3(12.2f, -0.5f, 0);
                    break;
                case 4:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(-11.4f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(-11.4f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(12.2f, -5.1f, 0);
                    trBtnRight.position = new Vector3(12.2f, -0.5f, 0);
                    break;
            }
        }
        else if (camGUI.aspect >= 1.7f)
        {
            trPause.position = new Vector3(-16.2f, 8.5f, -2f);
            trReset.position = new Vector3(16.2f, 8.5f, -2f);
            trLevel.position = new Vector3(17.2f, 6.47f, -2f);
            switch (PlayerPrefs.GetInt("GameControl"))
            {
                case 1:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(14.0f, 0.4f, 0);
                    trBtnBreak.position = new Vector3(14.0f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(-14.6f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-14.6f, -5.1f, 0);
                    break;
                case 3:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(14.0f, 0.4f, 0);
                    trBtnBreak.position = new Vector3(14.0f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(-14.6f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-14.6f, -5.1f, 0);
                    break;
                case 2:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(-14.0f, 0.4f, 0);
                    trBtnBreak.position = new Vector3(-14.0f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(14.6f, -5.1f, 0);
                    trBtnRight.position = new Vector3(14.6f, -0.5f, 0);
                    break;
                case 4:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(-14.0f, 0.4f, 0);
                    trBtnBreak.position = new Vector3(-14.0f, -4.8f, 0);

                    trBtnLeft.position = new Vector3(14.6f, -5.1f, 0);
                    trBtnRight.position = new Vector3(14.6f, -0.5f, 0);
                    break;
            }
        }
        else
        {
            trPause.position = new Vector3(-11.8f, 8.5f, -2f);
            trReset.position = new Vector3(11.8f, 8.5f, -2f);
            trLevel.position = new Vector3(12.75f, 6.47f, -2f);
            switch (PlayerPrefs.GetInt("GameControl"))
            {
                case 1:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(10.0f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(10.0f, -4.7f, 0);

                    trBtnLeft.position = new Vector3(-10.5f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-10.5f, -5.3f, 0);
                    break;
                case 3:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(10.0f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(10.0f, -4.7f, 0);

                    trBtnLeft.position = new Vector3(-10.5f, -0.5f, 0);
                    trBtnRight.position = new Vector3(-10.5f, -5.3f, 0);
                    break;
                case 2:
                    btnleft.SetActive(true);
                    btnright.SetActive(true);
                    trBtnAcc.position = new Vector3(-10.0f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(-10.0f, -4.7f, 6f);

                    trBtnLeft.position = new Vector3(10.5f, -5.3f, 0);
                    trBtnRight.position = new Vector3(10.5f, -0.5f, 0);
                    break;
                case 4:
                    btnleft.SetActive(false);
                    btnright.SetActive(false);
                    trBtnAcc.position = new Vector3(-10.0f, 0.5f, 0);
                    trBtnBreak.position = new Vector3(-10.0f, -4.7f, 6f);

                    trBtnLeft.position = new Vector3(10.5f, -5.3f, 0);
                    trBtnRight.position = new Vector3(10.5f, -0.5f, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Deactivates every car, then shows only the given index and points the follow camera at it;
    /// an index outside the array throws.
    /// </summary>
    void enableCar(int car)
    {
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].SetActive(false);
        }
        cars[car].SetActive(true);
        SmoothFollow.target = cars[car].transform;
    }

    /// <summary>
    /// Same pattern for tracks: all are hidden, then only the given index is shown.
    /// </summary>
    void enableTrack(int track)
    {
        for (int i = 0; i < tracks.Length; i++)
        {
            tracks[i].SetActive(false);
        }
        tracks[track].SetActive(true);
    }
}
