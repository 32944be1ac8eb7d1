// Stand-in for the engine's "gameplay" scene, which cannot be loaded here: it creates, through the engine's
// stand-in, what the scene holds and src/gameplay.cs looks up by name, and sets gameplay's Inspector fields.
// Materials are blank placeholders; there is no art.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameplayScene
{
    static List<ObserverCollider> buttons;

    public static void Build(float guiAspect)
    {
        buttons = new List<ObserverCollider>();
        GameObject mainCamera = Make("Main Camera", null);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<SmoothFollow>();
        gameplay game = mainCamera.AddComponent<gameplay>();
        Make("camGUI", null).AddComponent<Camera>().aspect = guiAspect;
        Make("sndCar", null).AddComponent<AudioSource>();
        Make("sndButtonClick", null).AddComponent<AudioSource>();

        GameObject gui = Make("GUI", null);
        Make("dispTime", gui).AddComponent<TextMesh>();
        Make("dispLevel", gui).AddComponent<TextMesh>();
        Button("btnPause", gui);
        Button("btnReset", gui);
        game.allBtns = Make("allBtns", gui);
        GameObject[] driveButtons = new[] { "btnLeft", "btnRight", "btnAccelerate", "btnBreak" }.Select(name => Button(name, game.allBtns)).ToArray();
        foreach (GameObject button in driveButtons)
        {
            Make("face", button).AddComponent<Renderer>();
        }
        game.btnleft = driveButtons[0];
        game.btnright = driveButtons[1];

        game.popupPause = Popup("popupPause", "btnPauseBack", "btnPauseControls", "btnPauseHome", "btnPauseLevels");
        game.popupControls = Popup("popupControls", "btnControls1", "btnControls2", "btnControls3", "btnControls4", "btnPopupControlsBack");
        game.popupLoading = Popup("popupLoading");
        game.popupLevelFailed = Popup("popupLevelFailed", "btnLFHome", "btnLFReset", "btnLFLevels");
        game.popupLevelCleared = Popup("popuplevelcleared", "btnLCDone", "btnLCRestart", "btnLCHome");
        foreach (string label in new[] { "lblScore", "lblTotalScore", "lblTime" })
        {
            Make(label, game.popupLevelCleared).AddComponent<TextMesh>();
        }

        game.cars = Enumerable.Range(0, 3).Select(i => Inactive("car" + i)).ToArray();
        foreach (GameObject car in game.cars)
        {
            car.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY;
            car.AddComponent<Car>();
        }
        game.delivery = Enumerable.Range(0, 3).Select(i => Inactive("delivery" + i)).ToArray();
        game.tracks = Enumerable.Range(0, CommonFunctions.totalLevels).Select(i => Inactive("track" + i)).ToArray();
        game.matBtnLight = new Material("matBtnLight");
        game.matBtnDark = new Material("matBtnDark");
        game.matSkyBox = new[] { new Material("skyboxDay"), new Material("skyboxEvening") };
        game.allColliders = buttons.ToArray();
    }

    static GameObject Make(string name, GameObject parent)
    {
        GameObject made = new GameObject(name);
        if (parent != null)
        {
            made.transform.parent = parent.transform;
        }
        return made;
    }

    static GameObject Inactive(string name)
    {
        GameObject made = Make(name, null);
        made.SetActive(false);
        return made;
    }

    static GameObject Button(string name, GameObject parent)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<Collider>();
        buttons.Add(button.AddComponent<ObserverCollider>());
        return button;
    }

    // Hidden and flat until gameplay opens it with a tween.
    static GameObject Popup(string name, params string[] buttonNames)
    {
        GameObject popup = Inactive(name);
        popup.transform.localScale = new Vector3(1, 0, 1);
        foreach (string buttonName in buttonNames)
        {
            Button(buttonName, popup);
        }
        return popup;
    }
}
