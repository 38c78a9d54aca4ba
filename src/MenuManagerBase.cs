using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shared by the main menu and the pause menu: the main, settings and credits screens, their buttons
/// and the settings sliders, which read and write the values PlayerPrefsInitialization seeds.
/// </summary>
public class MenuManagerBase : MonoBehaviour
{
    [Header("Screens")]
    [SerializeField] protected GameObject mainScreen;
    [SerializeField] protected GameObject settingsScreen;
    [SerializeField] protected GameObject creditsScreen;

    [Header("Buttons")]
    [SerializeField] private Button continueButton;
    [SerializeField] private Button settingsButton;
    [SerializeField] private Button creditsButton;
    [SerializeField] private Button[] backButtons;

    [Header("Settings")]
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider sfxVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;

    [Header("Scenes")]
    [SerializeField] private string gameSceneName = "Game";

    /// <summary>
    /// Called from the subclass's Awake. Each slider shows the stored value before it listens, so
    /// only a change by the player is stored.
    /// </summary>
    protected void OnAwake()
    {
        continueButton.onClick.AddListener(OnContinueButton);
        settingsButton.onClick.AddListener(() => ShowScreen(settingsScreen));
        creditsButton.onClick.AddListener(() => ShowScreen(creditsScreen));
        foreach (Button backButton in backButtons)
            backButton.onClick.AddListener(() => ShowScreen(mainScreen));

        BindSlider(sensitivitySlider, "Sensitivity");
        BindSlider(masterVolumeSlider, "MasterVolume");
        BindSlider(sfxVolumeSlider, "SFXVolume");
        BindSlider(musicVolumeSlider, "MusicVolume");
        masterVolumeSlider.onValueChanged.AddListener(value => AudioListener.volume = value);
    }

    #region BUTTONS
    /// <summary>
    /// Starts the game; the pause menu overrides this to resume instead.
    /// </summary>
    protected virtual void OnContinueButton()
    {
        SceneManager.LoadScene(gameSceneName);
    }

    private void ShowScreen(GameObject screen)
    {
        mainScreen.SetActive(screen == mainScreen);
        settingsScreen.SetActive(screen == settingsScreen);
        creditsScreen.SetActive(screen == creditsScreen);
    }
    #endregion

    private void BindSlider(Slider slider, string key)
    {
        slider.value = PlayerPrefs.GetFloat(key);
        slider.onValueChanged.AddListener(value => PlayerPrefs.SetFloat(key, value));
    }
}
