// The start: it does the engine's part. It chooses the car and the level as the selection scenes would, loads
// the gameplay scene, and plays the commands read from standard input, one a line (see README.md).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

carselection.selectedCar = args.Length > 0 ? int.Parse(args[0]) : 0;
levelselection.selectedLevel = args.Length > 1 ? int.Parse(args[1]) : 0;
float aspect = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 1.78f;
SceneManager.Register("gameplay", () => GameplayScene.Build(aspect));
SceneManager.LoadScene("gameplay");
Engine.Frame();
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#"))
    {
        continue;
    }
    Console.WriteLine("> " + line);
    string command = words[0], argument = words.Length > 1 ? words[1] : string.Empty;
    gameplay game = UnityEngine.Object.FindObjectOfType<gameplay>();
    // A touch or an end of the race acts at once; a key is read in the next frame; wait runs frames.
    int frames = 0;
    if (command == "down" || command == "up" || command == "tap")
    {
        GameObject button = GameObject.Find(argument);
        if (button == null)
        {
            Console.WriteLine(argument + " is not on screen");
            continue;
        }
        if (command != "up")
        {
            button.SendMessage("OnMouseDown", null);
        }
        if (command != "down")
        {
            button.SendMessage("OnMouseUp", null);
        }
    }
    else if (command == "keydown" || command == "keyup")
    {
        Input.HostKey(Enum.Parse<KeyCode>(argument), command == "keydown");
        frames = 1;
    }
    else if (command == "tilt")
    {
        Input.acceleration = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), 0, 0);
    }
    else if (command == "wait")
    {
        frames = (int)(double.Parse(argument, CultureInfo.InvariantCulture) * 60);
    }
    else if ((command == "finish" || command == "crash") && game != null)
    {
        if (command == "finish")
        {
            game.showLevelCleared();
        }
        else
        {
            game.showLevelFailed();
        }
    }
    else
    {
        Console.WriteLine("unknown command, or no race to end: " + line);
        continue;
    }
    // Frames at 60 a second, paced in real time so that the race clock, a real stopwatch, agrees.
    Stopwatch clock = Stopwatch.StartNew();
    for (int frame = 1; frame <= frames; frame++)
    {
        Engine.Frame();
        Thread.Sleep(Math.Max(0, frame * 1000 / 60 - (int)clock.ElapsedMilliseconds));
    }
    Show();
}

// One line of what a player would see.
static void Show()
{
    string shown = "scene " + SceneManager.GetActiveScene().name;
    gameplay game = UnityEngine.Object.FindObjectOfType<gameplay>();
    if (game != null)
    {
        Car car = game.cars[carselection.selectedCar].GetComponent<Car>();
        GameObject[] popups = { game.popupPause, game.popupControls, game.popupLoading, game.popupLevelFailed, game.popupLevelCleared };
        shown += " | clock " + GameObject.Find("GUI/dispTime").GetComponent<TextMesh>().text
            + " | " + GameObject.Find("GUI/dispLevel").GetComponent<TextMesh>().text
            + " | popups [" + string.Join(", ", popups.Where(popup => popup.activeSelf).Select(popup => popup.name)) + "]"
            + " | accelerate " + game.isAccelerate + " brake " + game.isBrake + " left " + game.isTurnLeft + " right " + game.isTurnRight
            + " | paused " + gameplay.isPaused + " timeScale " + Time.timeScale
            + " | car motorInput " + car.motorInput + " motorSpeed " + car.motorSpeed.ToString("F2") + " at " + car.transform.position
            + " | camera at " + Camera.main.transform.position
            + " | layout " + PlayerPrefs.GetInt("GameControl");
        if (game.popupLevelCleared.activeSelf)
        {
            shown += " | " + string.Join(" / ", new[] { "lblScore", "lblTotalScore", "lblTime" }
                .Select(label => GameObject.Find("popuplevelcleared/" + label).GetComponent<TextMesh>().text.Replace('\n', ' ')));
        }
    }
    Console.WriteLine(shown);
}
