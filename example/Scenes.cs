/*
 * Builds each scene from nothing when Engine loads it by name. Register hands the two builders to
 * Engine; each builder clears Reported, makes GameObjects with Make and attaches components with
 * Add. Add's name-value pairs are written into fields by Set through reflection. The static
 * references filled while building let Program's screen read the HUD, fade, colour grading and
 * speech bubble without searching. Loading the main menu clears only Reported, so the other
 * references still point into the last game scene built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using DefaultNamespace;
using DG.Tweening;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes in code, as the editor's scene files would: objects, their components and
/// serialized fields, set by reflection as the engine's serializer does. Art is blank.
/// </summary>
public static class Scenes
{
    public const string MainMenu = "MainMenu";
    /// <summary>
    /// Equals MenuManagerBase's default gameSceneName, which the main menu's Continue button loads.
    /// </summary>
    public const string Game = "Game";

    #region SCENE REFERENCES
    /// <summary>
    /// Canvases and screens whose shown state the screen reports.
    /// </summary>
    public static readonly List<GameObject> Reported = new List<GameObject>();
    /// <summary>
    /// Filled only by BuildGame.
    /// </summary>
    public static GameObject[] DollarSigns, Faces, Lightnings;
    public static Image FadeImage, BubbleImage;
    public static ColorGrading ColorGrading;
    public static TextMeshProUGUI BubbleText;
    public static Animator KittenAnimator;
    #endregion

    public static void Register()
    {
        // Registering only stores the builders; nothing is built until a load asks for the name.
        Engine.RegisterScene(MainMenu, BuildMainMenu);
        Engine.RegisterScene(Game, BuildGame);
    }

    private static void BuildMainMenu()
    {
        // Both builders only append to Reported, so without this the report would keep listing
        // objects of the scene before.
        Reported.Clear();
        BuildMenu<MainMenuManager>(MakeCanvas("MenuCanvas"));
    }

    /// <summary>
    /// The flat: the player starts at the origin with the activities around; the numbers make a whole day
    /// take about a minute of game time.
    /// </summary>
    private static void BuildGame()
    {
        Reported.Clear();
        // Given the tag Unity uses to mark the main camera.
        var mainCamera = Add<Camera>(Make("MainCamera"));
        mainCamera.gameObject.tag = "MainCamera";
        var uiCamera = Add<Camera>(Make("UICamera"));
        // Each camera's CameraID is its index here: 0 default, 1 drink, 2 kitten, 3 room, 4 arcade
        // seat, 5 TV zoom. The cameras[n] arguments below depend on this order. Only camera 0
        // starts enabled, which in the Cinemachine stub makes it the live one.
        var cameras = new[] { "DefaultCamera", "DrinkCamera", "KittenCamera", "RoomCamera", "ArcadeSeatCamera", "TvZoomCamera" }.Select((name, id) =>
        {
            var camera = Add<CinemachineVirtualCamera>(Make(name));
            Add<CameraID>(camera.gameObject, "ID", id);
            camera.enabled = id == 0;
            return camera;
        }).ToArray();

        var start = Make("PlayerStart").transform;
        var player = Make("Player");
        // Each field name given to Add must be declared on the component's class or a base class,
        // or Set throws MissingFieldException and the build stops.
        Add<PlayerStateManager>(player, "animator", Add<Animator>(player), "agent", Add<NavMeshAgent>(player));
        var lose = MakeCanvas("LoseCanvas", false);
        var credits = MakeCanvas("CreditsCanvas", false);
        Add<GameManager>(Make("GameManager"), "playerStartTransform", start, "mainCamera", mainCamera, "defaultCamera", cameras[0],
            "energyCapacity", 5, "cameraChangeTime", 1,
            "workMoneyAmount", 3, "workEnergyCost", 2, "workHappinessCost", 1,
            "gameHappinessAmount", 1, "gameMoneyCost", 2, "gameEnergyCost", 1,
            "drinkingEnergyAmount", 2, "drinkingMoneyCost", 1,
            "readingBookWorkMoneyAmount", 1, "readingBookEnergyCost", 1, "readingBookMoneyCost", 1,
            "kittenHappinessAmount", 1, "kittenMoneyCost", 1,
            "moneyAmount", 3, "energyAmount", 5, "happinessAmount", 3,
            "creditsCanvas", credits, "loseCanvas", lose, "betweenFadeWaitingTime", 1, "laughterWaitingTime", 2);

        var hud = Make("HUD");
        // Makes count icons named name0, name1 and so on under one parent; the first shown are at
        // scale 1, the rest at 0, which Icons prints as dots.
        GameObject[] Row(string name, int count, int shown)
        {
            var row = Make(name, hud.transform);
            return Enumerable.Range(0, count).Select(i => Make(name + i, row.transform, scale: i < shown ? 1 : 0)).ToArray();
        }
        // These counts match GameManager's starting values and UIManager's indices: 3 dollars
        // shown is index 2, 5 lightnings is index 4, and Face3 is face index 3 with happiness 3.
        // If one of these changes, the others must change with it.
        DollarSigns = Row("Dollar", 10, 3);
        Lightnings = Row("Lightning", 8, 5);
        var faceParent = Make("Faces", hud.transform);
        // Only Face3 starts active; Program reports the face as the index of the active one.
        Faces = Enumerable.Range(0, 5).Select(i => Make("Face" + i, faceParent.transform, active: i == 3)).ToArray();
        Add<UIManager>(hud, "UICamera", uiCamera,
            "dollarSigns", DollarSigns, "currentDollarSignIndex", 2, "dollarSignTweenTime", 0.1f, "dollarSignEase", Ease.OutSine,
            "faces", Faces, "currentFaceIndex", 3, "faceTweenTime", 0.1f, "faceEase", Ease.OutSine,
            "lightnings", Lightnings, "currentLightningIndex", 4, "energyTweenTime", 0.1f, "energyEase", Ease.OutSine);

        var audio = Make("AudioManager");
        var audioManager = Add<AudioManager>(audio);
        // Each name is both the child object's name and the AudioManager field it fills.
        foreach (var source in new[] { "walkingSource", "workingSource", "dayStartSource", "dayEndSource", "happinessUpSource",
                     "happinessDownSource", "moneyUpSource", "moneyDownSource", "laughterSource" })
            Set(audioManager, source, Add<AudioSource>(Make(source, audio.transform)));

        var fade = Make("Fade");
        Add<FadeManager>(fade, "fadeDuration", 0.5f);
        // Starts as opaque black; Program prints its alpha as fade.
        FadeImage = Add<Image>(Make("FadeImage", fade.transform), "color", Color.black);
        var volume = Add<PostProcessVolume>(Make("PostProcessing"));
        // Kept so Program can read the saturation without looking it up.
        ColorGrading = volume.profile.AddSettings<ColorGrading>();
        Add<PostProcessingManager>(volume.gameObject, "ppv", volume, "ppvChangingDuration", 0.5f);
        Add<PlayerPrefsInitialization>(Make("PlayerPrefsInitialization"), "gameCamera", cameras[0]);

        var pause = MakeCanvas("PauseCanvas");
        // The object stays active, so its behaviours still get Awake and Update. Because its
        // Canvas is disabled, Engine.IsShown treats it and its buttons as hidden until the canvas
        // is enabled.
        pause.GetComponent<Canvas>().enabled = false;
        BuildMenu<PauseMenuManager>(pause);

        Add<GoToWorkInteraction>(Interaction("Desk", "Work", At(4, 0)),
            "playerLookAtTarget", Make("DeskFront", position: At(5, 0)).transform, "chairLookAtTarget", Make("Monitor", position: At(5, 1)).transform,
            "officeChair", Make("OfficeChair", position: At(3, 1)).transform, "lookAtTime", 0.2f, "sitDownTime", 0.3f, "approachToChairTime", 0.3f,
            "workTime", 2, "moveAwayFromChairTarget", Make("DeskStand", position: At(3, -1)).transform, "moveAwayFromChairTime", 0.3f, "standUpTime", 0.3f);
        var fridge = Interaction("Fridge", "Drink", At(-3, 2));
        Add<EnergyDrinkInteraction>(fridge, "movingTarget", Make("DrinkSpot", position: At(-2, 2)).transform, "lookAtTarget", fridge.transform,
            "camera", cameras[1], "lookAtTime", 0.2f, "glassSwitchTime", 0.5f, "drinkingTime", 1,
            "handGlass", Make("HandGlass", player.transform, active: false), "tableGlass", Make("TableGlass", fridge.transform),
            "reverseLookAtTarget", start);
        var shelf = Interaction("Bookshelf", "Book", At(-4, -2));
        Add<ReadBookInteraction>(shelf, "playerBook", Make("PlayerBook", player.transform, active: false),
            "moveTarget", Make("ReadingSpot", position: At(-3, -2)).transform, "lookAtTarget1", shelf.transform,
            "lookAtTarget2", Make("Armchair", position: At(-3, -3)).transform, "lookAtTime", 0.2f, "bookTakingTime", 0.5f, "bookReadingTime", 2);
        var kitten = Interaction("Cat", "Kitten", At(2, -3));
        KittenAnimator = Add<Animator>(kitten);
        Add<CatBehaviour>(kitten, "animator", KittenAnimator);
        Add<KittenInteraction>(kitten, "moveTarget", Make("KittenSpot", position: At(2, -2)).transform, "camera", cameras[2], "kittenBehaviourTime", 2);

        var arcade = Interaction("ArcadeMachine", "Arcade", At(0, 4));
        var arcadeCanvas = Make("ArcadeCanvas");
        Add<Canvas>(arcadeCanvas);
        // The arcade buttons start inactive, so none can be clicked until something activates
        // them.
        Button ArcadeButton(string name) => Add<Button>(Make(name, arcadeCanvas.transform, active: false));
        Add<GamesInteraction>(arcade, "playGameButton", ArcadeButton("PlayGame"), "camera", cameras[4],
            "moveTarget", Make("ArcadeSeat", position: At(0, 3)).transform, "lookAtTarget", arcade.transform, "lookAtTime", 0.2f, "sitDownTime", 0.5f,
            "spaceInvadersButton", ArcadeButton("SpaceInvaders"), "tekkenButton", ArcadeButton("Tekken"), "tvZoomCamera", cameras[5],
            "backButton", ArcadeButton("Back"), "reverseCamera", cameras[0], "reverseCameraEnableTarget", Make("ArcadeAisle", position: At(0, 2)).transform,
            "reverseMoveTarget", start, "getUpTime", 0.3f);
        Add<RoomInteraction>(Interaction("RoomDoor", "Room", At(-5, 4)), "doorTarget", Make("Door", position: At(-4, 4)).transform,
            "realTarget", Make("RoomInside", position: At(-6, 6)).transform, "camera", cameras[3]);
        Add<SleepInteraction>(Interaction("Bed", "Sleep", At(5, -4)));

        var bubble = Make("TextBubble", player.transform);
        BubbleText = Add<TextMeshProUGUI>(Make("BubbleText", bubble.transform));
        BubbleImage = Add<Image>(Make("BubbleImage", bubble.transform));
        Add<RectTransform>(BubbleImage.gameObject);
        Add<TextBubble>(bubble, "tmp", BubbleText, "image", BubbleImage, "_text", "Another day...");
    }

    /// <summary>
    /// A clickable object: a world-space canvas above it turns to the player and holds the button.
    /// </summary>
    private static GameObject Interaction(string name, string buttonName, Vector3 position)
    {
        var target = Make(name, position: position);
        // Make sets the world position after parenting, so the canvas sits two units above the
        // target, e.g. (4, 2, 0) for the desk at At(4, 0).
        var canvas = Make(buttonName + "Canvas", target.transform, position + Vector3.up * 2);
        Add<Canvas>(canvas);
        Add<MakeCanvasLookAtPlayer>(canvas, "button", Add<Button>(Make(buttonName, canvas.transform)));
        return target;
    }

    /// <summary>
    /// Main, settings and credits screens with the buttons and sliders MenuManagerBase wires.
    /// </summary>
    private static void BuildMenu<T>(GameObject canvas) where T : MenuManagerBase, new()
    {
        // Each screen goes into Reported, so the report shows which of the three is active.
        GameObject Screen(string name, bool shown)
        {
            var screen = Make(name, canvas.transform, active: shown);
            Reported.Add(screen);
            return screen;
        }
        var main = Screen("MainScreen", true);
        var settings = Screen("SettingsScreen", false);
        var credits = Screen("CreditsScreen", false);
        // Controls are children of their screen, so for example Continue is usable only while
        // MainScreen is active.
        T1 Control<T1>(string name, GameObject screen) where T1 : Component, new() => Add<T1>(Make(name, screen.transform));
        Add<T>(canvas, "mainScreen", main, "settingsScreen", settings, "creditsScreen", credits,
            "continueButton", Control<Button>("Continue", main), "settingsButton", Control<Button>("Settings", main),
            "creditsButton", Control<Button>("Credits", main),
            "backButtons", new[] { Control<Button>("SettingsBack", settings), Control<Button>("CreditsBack", credits) },
            "sensitivitySlider", Control<Slider>("Sensitivity", settings), "masterVolumeSlider", Control<Slider>("MasterVolume", settings),
            "sfxVolumeSlider", Control<Slider>("SFXVolume", settings), "musicVolumeSlider", Control<Slider>("MusicVolume", settings));
    }

    private static GameObject MakeCanvas(string name, bool active = true)
    {
        var canvas = Make(name, active: active);
        Add<Canvas>(canvas);
        Reported.Add(canvas);
        return canvas;
    }

    /// <summary>
    /// A point on the floor: At(-3, 2) is (-3, 0, 2).
    /// </summary>
    private static Vector3 At(float x, float z) => new Vector3(x, 0, z);

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default, bool active = true, float scale = 1)
    {
        var gameObject = new GameObject(name);
        // The parent is set before the position, so position is always world space; the scale
        // stays local.
        gameObject.transform.parent = parent;
        gameObject.transform.position = position;
        gameObject.transform.localScale = Vector3.one * scale;
        // An object made inactive gets no Awake from Engine's frame until it is activated.
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Adds the component and sets its fields, given as name and value pairs.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        var component = gameObject.AddComponent<T>();
        // Arguments alternate name and value: Add<X>(go, "a", 1, "b", 2) sets a to 1 and b to 2.
        for (int i = 0; i < fields.Length; i += 2)
            Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    /// <summary>
    /// Sets a field, private or not, or the backing field of a [field: SerializeField] property.
    /// </summary>
    private static void Set(object target, string name, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // DeclaredOnly hides inherited fields, so the loop climbs the base types itself; this
        // finds MenuManagerBase's private fields on a menu subclass.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            // An auto-property marked [field: SerializeField] stores its value in a field named
            // <name>k__BackingField.
            var field = type.GetField(name, flags) ?? type.GetField($"<{name}>k__BackingField", flags);
            if (field == null)
                continue;
            // Primitive fields are converted, so the int 1 given for a float field becomes 1f.
            // Enums, arrays and objects are not primitive and are assigned as given, so they must
            // already have the field's type.
            field.SetValue(target, field.FieldType.IsPrimitive ? Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture) : value);
            return;
        }
        // Reached when no class in the chain declares the field.
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
