/*
 * xUnit tests that run the game headless through Engine's static frame loop and check its rules.
 * Each test first calls Start, which clears the saved prefs, resets the engine, registers the
 * scene builders and loads a scene. The test then alternates inputs (Click, Slide, PressKey) with
 * Engine.Step, and the results depend on the order of the two. Assertions read the GameManager and
 * PlayerStateManager singletons, PlayerPrefs, and whether named objects can be found. Waits and
 * the frame loop work on scaled time, so a step taken while paused does not move anything.
 */
using Managers;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new play session from empty PlayerPrefs, in the game scene once its first day has
/// begun (or in the scene it names), and drives it as the example does.
/// </summary>
public class GameTests
{
    private static GameManager Game => GameManager.instance;
    private static PlayerStateManager Player => PlayerStateManager.instance;

    private static void Start(string scene = Scenes.Game)
    {
        // Clearing the prefs file before anything loads makes the game see a first launch, so the
        // default settings are written again (0.5 sensitivity and 1 music volume, per the
        // first-launch test).
        PlayerPrefs.DeleteAll();
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(scene);
        // A scene load only takes effect when the next frame begins, so stepping is needed before
        // any object of the new scene can be found.
        Engine.Step(2);
    }

    /// <summary>
    /// A failed click names the object in the assertion message. Tests that expect a click to be
    /// refused call Engine.Click directly and assert false.
    /// </summary>
    private static void Click(string name) => Assert.True(Engine.Click(name), name + " can't be clicked");

    private static void Press(KeyCode key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // Stepping after each press puts the next press in a later frame and lets the effect
            // of this one settle.
            Engine.PressKey(key);
            Engine.Step(0.5f);
        }
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, and a destroyed object compares equal to null, so
    /// Shown is false for both hidden and destroyed objects.
    /// </summary>
    private static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// This needs the source's object to be active; otherwise Find gives null and the call throws.
    /// </summary>
    private static AudioSource Sound(string name) => GameObject.Find(name).GetComponent<AudioSource>();

    /// <summary>
    /// The energy row has eight slots, '#' for each unit of energy and '.' for the rest; energy 5
    /// gives "#####...".
    /// </summary>
    private static string Energy => Program.Icons(Scenes.Lightnings, '#');

    [Fact]
    public void Main_menu_switches_screens_stores_settings_and_starts_the_game()
    {
        Start(Scenes.MainMenu);
        Click("Settings");
        Assert.True(Shown("SettingsScreen") && !Shown("MainScreen"));
        // Continue sits on the main screen, which is hidden while the settings screen is open, so
        // it cannot be clicked.
        Assert.False(Engine.Click("Continue"));
        Assert.True(Engine.Slide("MasterVolume", 0.3f));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("MasterVolume"));
        Assert.Equal(0.3f, AudioListener.volume);
        Click("SettingsBack");
        Click("Credits");
        Assert.True(Shown("CreditsScreen") && !Shown("MainScreen"));
        Click("CreditsBack");
        Click("Continue");
        Assert.Equal(Scenes.Game, Engine.SceneName);
    }

    [Fact]
    public void First_launch_writes_default_settings_once()
    {
        Start();
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Sensitivity"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("MusicVolume"));
        PlayerPrefs.SetFloat("Sensitivity", 0.2f);
        // The saved 0.2 survives a reload, so the defaults are written only when no value is
        // stored yet.
        Engine.LoadScene(Scenes.Game);
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("Sensitivity"));
    }

    [Fact]
    public void First_day_starts_with_one_happiness_less_full_energy_and_the_fade_cleared()
    {
        Start();
        // Day 0 starts with happiness 2, energy 5 and money 3. Faces[2] is the active face because
        // it matches happiness 2.
        Assert.Equal((0, 2, 5, 3), (Game.dayCounter, Game.happinessAmount, Game.energyAmount, Game.moneyAmount));
        Assert.Equal("#####...", Energy);
        Assert.True(Scenes.Faces[2].activeSelf && !Scenes.Faces[3].activeSelf);
        Assert.Equal(0f, Scenes.FadeImage.color.a);
        Assert.False(Game.isPlayerBusy);
        Assert.Equal(0, Game.currentCameraID);
    }

    [Fact]
    public void Work_costs_energy_and_happiness_then_pays_at_the_end()
    {
        Start();
        Click("Work");
        // Working costs 2 energy (5 to 3) and 1 happiness (2 to 1) at once. The pay of 3 comes
        // only when the work ends, so money is 3 until then and 6 after Step(4).
        Assert.Equal((3, 1, 3), (Game.energyAmount, Game.happinessAmount, Game.moneyAmount));
        Assert.True(Game.isPlayerBusy);
        Engine.Step(4);
        Assert.Equal(6, Game.moneyAmount);
        Assert.True(Game.isWorkedToday);
        Assert.False(Game.isPlayerBusy);
    }

    [Fact]
    public void Activities_are_refused_when_busy_done_today_or_short()
    {
        Start();
        Click("Work");
        // This Drink is refused because the player is still busy working, so money and energy keep
        // the values the work left.
        Click("Drink");
        Engine.Step(4);
        Assert.Equal((6, 3, false), (Game.moneyAmount, Game.energyAmount, Game.isDrankEnergyToday));
        // This second Work is refused because the player has already worked today, so energy stays
        // at 3.
        Click("Work");
        Assert.Equal(3, Game.energyAmount);

        // Each T press takes one money, so six presses bring money from 6 to 0. Kitten, Drink and
        // Arcade are then each refused, and the player stays free.
        Press(KeyCode.T, 6);
        Click("Kitten");
        Click("Drink");
        Click("Arcade");
        Assert.Equal((0, false), (Game.moneyAmount, Game.isPlayerBusy));

        // R adds one money (0 to 1) and three U presses take energy from 3 to 0. Book is then
        // refused for lack of energy even though money suffices.
        Press(KeyCode.R);
        Press(KeyCode.U, 3);
        Click("Book");
        Assert.Equal((1, 0, false), (Game.moneyAmount, Game.energyAmount, Game.isPlayerBusy));
        // Y adds one energy. Book now goes through and costs one money and one energy (1 to 0
        // each).
        Press(KeyCode.Y);
        Click("Book");
        Assert.Equal((0, 0, true), (Game.moneyAmount, Game.energyAmount, Game.isPlayerBusy));
    }

    [Fact]
    public void Energy_drink_costs_money_adds_energy_and_the_glass_returns_next_day()
    {
        Start();
        Click("Drink");
        // The drink costs one money (3 to 2) and switches to camera 1 while it is taken.
        Assert.Equal((2, 1), (Game.moneyAmount, Game.currentCameraID));
        Engine.Step(1.5f);
        Assert.True(Shown("HandGlass") && !Shown("TableGlass"));
        Engine.Step(4);
        // Drinking adds two energy (5 to 7), hands the camera back to 0 and frees the player. The
        // glass stays away until the next day starts.
        Assert.Equal((7, 0, false), (Game.energyAmount, Game.currentCameraID, Game.isPlayerBusy));
        Assert.False(Shown("HandGlass") || Shown("TableGlass"));
        Click("Sleep");
        Engine.Step(2);
        Assert.True(Shown("TableGlass"));
    }

    [Fact]
    public void Reading_costs_money_and_energy_and_raises_later_pay()
    {
        Start();
        Click("Book");
        // Reading costs one money (3 to 2) and one energy (5 to 4) and raises the pay for work
        // from 3 to 4. That is why the later work brings money from 2 to 6.
        Assert.Equal((2, 4, 4), (Game.moneyAmount, Game.energyAmount, Game.workMoneyAmount));
        Engine.Step(2.5f);
        Assert.True(Shown("PlayerBook"));
        Engine.Step(3);
        Assert.False(Shown("PlayerBook") || Game.isPlayerBusy);
        Click("Work");
        Engine.Step(4);
        Assert.Equal(6, Game.moneyAmount);
    }

    [Fact]
    public void Petting_the_kitten_costs_money_plays_its_animation_and_adds_happiness()
    {
        Start();
        Click("Kitten");
        // Petting costs one money at once (3 to 2). The extra happiness (2 to 3) is only checked
        // after the animation has played and the camera has gone back to 0.
        Assert.Equal((2, 2), (Game.moneyAmount, Game.happinessAmount));
        Engine.Step(1.5f);
        Assert.True(Scenes.KittenAnimator.GetBool(Animator.StringToHash("Pet")));
        Assert.Equal(2, Game.currentCameraID);
        Engine.Step(2.5f);
        Assert.Equal((3, 0, false), (Game.happinessAmount, Game.currentCameraID, Game.isPlayerBusy));
        Assert.True(Game.didPetKittenToday);
    }

    [Fact]
    public void Arcade_back_before_play_is_free_and_play_saves_and_loads_the_mini_game()
    {
        Start();
        Click("Arcade");
        Engine.Step(3);
        Assert.Equal((4, PlayerStateManager.PlayerState.Sitting), (Game.currentCameraID, Player.playerState));
        Click("Back");
        Engine.Step(3);
        // Leaving before pressing PlayGame charges nothing: money and energy keep their starting 3
        // and 5.
        Assert.Equal((3, 5, false, 0), (Game.moneyAmount, Game.energyAmount, Game.isPlayerBusy, Game.currentCameraID));
        Assert.False(Shown("PlayGame"));

        Click("Arcade");
        Engine.Step(3);
        Click("PlayGame");
        // Playing costs two money (3 to 1) and one energy (5 to 4) and moves to camera 5.
        Assert.Equal((1, 4, 5), (Game.moneyAmount, Game.energyAmount, Game.currentCameraID));
        Engine.Step(1.5f);
        Click("SpaceInvaders");
        Assert.Equal("Space Invaders", Engine.SceneName);
        // Choosing a game saves the money and a played-games flag to PlayerPrefs before the
        // mini-game's scene loads, so the game scene can restore them on return.
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Money"), PlayerPrefs.GetInt("IsPlayedGames")));
    }

    [Fact]
    public void Arcade_back_after_play_hides_the_game_buttons_after_or_during_the_zoom()
    {
        Start();
        Click("Arcade");
        Engine.Step(3);
        Click("PlayGame");
        Engine.Step(1.5f);
        Click("Back");
        Engine.Step(3);
        Assert.False(Shown("SpaceInvaders") || Shown("Tekken"));

        Click("Sleep");
        Engine.Step(2);
        // R adds one money, so the second day's play can be paid for.
        Press(KeyCode.R);
        Click("Arcade");
        Engine.Step(4);
        // Here Back comes right after PlayGame, while the zoom is still running. The buttons must
        // still end up hidden.
        Click("PlayGame");
        Click("Back");
        Engine.Step(3);
        Assert.False(Shown("SpaceInvaders") || Shown("Tekken"));
    }

    [Fact]
    public void Returning_from_a_mini_game_restores_the_save_and_adds_the_reward()
    {
        Start();
        Click("Arcade");
        Engine.Step(3);
        Click("PlayGame");
        Engine.Step(1.5f);
        Click("Tekken");
        // "level" is a scene with no builder, so it loads empty. It stands for the mini-game being
        // played.
        Engine.LoadScene("level");
        Engine.LoadScene(Scenes.Game);
        Engine.Step(0.5f);
        // The values are the saved ones: money 1 and energy 4 after paying to play, still on day
        // 0. The happiness reward is not in yet.
        Assert.Equal((1, 4, 2, 0), (Game.moneyAmount, Game.energyAmount, Game.happinessAmount, Game.dayCounter));
        Assert.True(Game.isPlayedGamesToday);
        Assert.Equal((4, PlayerStateManager.PlayerState.Sitting), (Game.currentCameraID, Player.playerState));
        Assert.True(Shown("Back"));
        Engine.Step(2);
        // The reward is one happiness (2 to 3), given a short while after the return.
        Assert.Equal(3, Game.happinessAmount);

        Click("Sleep");
        Engine.Step(2);
        Press(KeyCode.R);
        Click("Arcade");
        Engine.Step(3);
        Click("PlayGame");
        Engine.Step(1.5f);
        Click("SpaceInvaders");
        Engine.LoadScene(Scenes.Game);
        Engine.Step(2.5f);
        // On the second day, the day start lowers happiness from 3 to 2 and the reward brings it
        // back to 3, so each return pays one happiness.
        Assert.Equal(3, Game.happinessAmount);
    }

    [Fact]
    public void Entering_the_room_walks_to_the_door_then_inside()
    {
        Start();
        Click("Room");
        Engine.Step(1.7f);
        Assert.Equal(3, Game.currentCameraID);
        Engine.Step(2);
        // The walk ends within 0.1 of (-6, 0, 6), which is inside the room.
        Assert.True(Vector3.Distance(new Vector3(-6, 0, 6), Player.transform.position) < 0.1f);
        Assert.False(Game.isPlayerBusy);
    }

    [Fact]
    public void Sleeping_fades_out_and_starts_the_next_day_with_a_full_energy_row()
    {
        Start();
        Click("Work");
        Engine.Step(4);
        Click("Sleep");
        Engine.Step(0.6f);
        // The fade is fully opaque 0.6 after Sleep, before the next day begins.
        Assert.Equal(1f, Scenes.FadeImage.color.a);
        Engine.Step(1.5f);
        // The day start takes one happiness, so the 1 left after work becomes 0. Energy is reset
        // to 5 and the daily flags are cleared.
        Assert.Equal((1, 5, 0, false, false), (Game.dayCounter, Game.energyAmount, Game.happinessAmount, Game.isWorkedToday, Game.isPlayerBusy));
        Assert.Equal("#####...", Energy);

        // Two Q presses add two happiness, so the next day start does not take happiness below
        // zero.
        Press(KeyCode.Q, 2);
        Click("Drink");
        Engine.Step(6);
        // The drink lifts energy to 7, so 7 of the 8 slots fill. After Sleep the row is back to 5,
        // and work then takes it to 3.
        Assert.Equal("#######.", Energy);
        Click("Sleep");
        Engine.Step(2);
        Assert.Equal("#####...", Energy);
        Click("Work");
        Engine.Step(5);
        Assert.Equal("###.....", Energy);
    }

    [Fact]
    public void Happiness_reaching_five_wins_with_the_ending_and_credits()
    {
        Start();
        Press(KeyCode.Q, 3);
        Assert.Equal((4, true), (Game.happinessAmount, Game.isGameOverOrWin));
        Engine.Step(1);
        Assert.True(Player.animator.GetBool(Animator.StringToHash("Endgame")));
        Assert.True(Sound("laughterSource").isPlaying);
        Assert.False(Shown("CreditsCanvas"));
        // The credits appear only after a further 2.5 of stepping, which follows the ending
        // animation and laughter.
        Engine.Step(2.5f);
        Assert.True(Shown("CreditsCanvas"));
    }

    [Fact]
    public void Happiness_below_zero_at_day_start_shows_the_lose_canvas_then_credits()
    {
        Start();
        Press(KeyCode.W, 2);
        Click("Sleep");
        Engine.Step(0.6f);
        Assert.True(Shown("LoseCanvas"));
        // The lose canvas is up and the player stays busy, so no activity can be started.
        Assert.Equal((0, 1, true), (Game.happinessAmount, Game.dayCounter, Game.isPlayerBusy));
        Engine.Step(2);
        Assert.False(Shown("LoseCanvas") || Shown("CreditsCanvas"));
        Engine.Step(0.6f);
        Assert.True(Shown("CreditsCanvas"));
    }

    [Fact]
    public void Hud_rows_follow_the_debug_keys()
    {
        Start();
        Press(KeyCode.R, 2);
        Press(KeyCode.T);
        Press(KeyCode.Y);
        Press(KeyCode.U, 3);
        Press(KeyCode.Q);
        // From money 3, energy 5 and happiness 2: two R and one T make money 4, one Y and three U
        // make energy 3, and one Q makes happiness 3.
        Assert.Equal((4, 3, 3), (Game.moneyAmount, Game.energyAmount, Game.happinessAmount));
        // The money row has ten slots, so money 4 gives four '$' and six '.'.
        Assert.Equal("$$$$......", Program.Icons(Scenes.DollarSigns, '$'));
        Assert.Equal("###.....", Energy);
        Assert.True(Scenes.Faces[3].activeSelf && !Scenes.Faces[2].activeSelf);
        // Faces[3] is the active face for happiness 3, and its parent is not tilted.
        Assert.Equal(0f, Scenes.Faces[3].transform.parent.eulerAngles.x);
    }

    [Fact]
    public void Sounds_follow_the_game_events()
    {
        Start();
        Assert.True(Sound("dayStartSource").isPlaying && Sound("happinessDownSource").isPlaying);
        Click("Kitten");
        Assert.True(Sound("walkingSource").isPlaying && Sound("moneyDownSource").isPlaying);
        Engine.Step(4);
        // The walking sound stops once the player arrives. Playing starts a sound and does not
        // stop it, so earlier sounds still count as playing.
        Assert.False(Sound("walkingSource").isPlaying);
        Assert.True(Sound("happinessUpSource").isPlaying);
        Click("Work");
        Engine.Step(4);
        Assert.True(Sound("workingSource").isPlaying && Sound("moneyUpSource").isPlaying);
        Click("Sleep");
        Assert.True(Sound("dayEndSource").isPlaying);
    }

    [Fact]
    public void Mood_speed_and_saturation_follow_happiness()
    {
        Start();
        Assert.True(Player.animator.GetBool(Animator.StringToHash("IsNormal")));
        Assert.Equal((3.5f, 0f), (Player.agent.speed, Scenes.ColorGrading.saturation.value));
        Press(KeyCode.W);
        Assert.True(Player.animator.GetBool(Animator.StringToHash("IsSad")));
        // One W press turns the mood sad, which slows the agent to speed 1 and lowers saturation
        // to -15. Two Q presses after it reach happy, at speed 3.5 and saturation 20.
        Assert.Equal((1f, -15f), (Player.agent.speed, Scenes.ColorGrading.saturation.value));
        Press(KeyCode.Q, 2);
        Assert.True(Player.animator.GetBool(Animator.StringToHash("IsHappy")));
        Assert.Equal((3.5f, 20f), (Player.agent.speed, Scenes.ColorGrading.saturation.value));
    }

    [Fact]
    public void Escape_pauses_and_escape_or_continue_resumes_on_the_main_screen()
    {
        Start();
        Click("Room");
        Engine.PressKey(KeyCode.Escape);
        var position = Player.transform.position;
        Engine.Step(2);
        // A time scale of 0 stalls the scaled waits and the agent's movement, so the walk begun by
        // Room does not move the player during Step(2).
        Assert.Equal((0f, true, CursorLockMode.None), (Time.timeScale, Cursor.visible, Cursor.lockState));
        Assert.Equal(position, Player.transform.position);
        Click("Settings");
        Engine.PressKey(KeyCode.Escape);
        // Escape resumes even from the settings screen and hides the cursor again. The pause
        // canvas goes away, so SettingsBack can no longer be clicked.
        Assert.Equal((1f, false), (Time.timeScale, Cursor.visible));
        Assert.False(Engine.Click("SettingsBack"));

        Engine.PressKey(KeyCode.Escape);
        // Pausing again opens on the main screen, not on the settings screen that was open at the
        // last resume.
        Assert.True(Shown("MainScreen") && !Shown("SettingsScreen"));
        Click("Continue");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Engine.IsShown(GameObject.Find("PauseCanvas")));
    }

    [Fact]
    public void Button_canvases_turn_to_the_player_and_never_tilt_downward()
    {
        Start();
        var canvas = GameObject.Find("WorkCanvas").transform;
        // The angles are compared as one-decimal strings so that float noise in the maths does not
        // fail the test.
        Assert.Equal(new Vector3(0, 270, 0).ToString(), canvas.eulerAngles.ToString());
        Player.transform.position = new Vector3(4, 6, 4);
        Engine.Step(0.1f);
        // With the player above, the canvas pitches up by 45 degrees. -45 is kept in [0, 360) as
        // 315, and y is 0.
        Assert.Equal(new Vector3(315, 0, 0).ToString(), canvas.eulerAngles.ToString());
    }

    [Fact]
    public void Text_bubble_fits_its_image_to_the_text_plus_padding()
    {
        Start();
        Assert.Equal("Another day...", Scenes.BubbleText.text);
        Assert.Equal("72x11", Scenes.BubbleImage.rectTransform.sizeDelta.ToString());
    }
}
