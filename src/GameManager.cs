/*
 * Holds the central game state: money, energy, happiness and the busy flag, with every change
 * announced by an event that carries its direction and amount, plus the per-day activity flags.
 * Start waits one frame and then begins the first day through GoToNextDay. That method resets the
 * flags, costs one happiness and refills energy, then re-enables the cameras and the player.
 * Happiness reaching 5 or -1 ends the run through GameWon or GameOver, which set isGameOverOrWin.
 * Interaction scripts check IsPlayerResourcesEnough, toggle the busy flag and switch virtual
 * cameras through ChangeCurrentCamera.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using Managers;
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [Header("Assign")]
    public Transform playerStartTransform;
    public Camera mainCamera;
    public CinemachineVirtualCamera defaultCamera;
    public int energyCapacity;
    public float cameraChangeTime;

    [Header("Activity Parameters")]
    public int workMoneyAmount;
    public int workEnergyCost;
    public int workHappinessCost;

    public int gameHappinessAmount;
    public int gameMoneyCost;
    public int gameEnergyCost;

    public int drinkingEnergyAmount;
    public int drinkingMoneyCost;

    public int readingBookWorkMoneyAmount;
    public int readingBookEnergyCost;
    public int readingBookMoneyCost;

    public int kittenHappinessAmount;
    public int kittenMoneyCost;

    [Header("Daily Flags")]
    public int dayCounter = -1;
    public int currentCameraID;
    public bool isPlayedGamesToday;
    public bool isWorkedToday;
    public bool isDrankEnergyToday;
    public bool didReadBookToday;
    public bool didPetKittenToday;

    [field: SerializeField]
    public bool isPlayerBusy { get; private set; }
    [field: SerializeField]
    public int moneyAmount { get; private set; }
    [field: SerializeField]
    public int energyAmount { get; private set; }
    [field: SerializeField]
    public int happinessAmount { get; private set; }

    [Header("Game Over")]
    [SerializeField] private GameObject creditsCanvas;
    [SerializeField] private GameObject loseCanvas;
    [SerializeField] private float betweenFadeWaitingTime;
    [SerializeField] private float laughterWaitingTime;
    public bool isGameOverOrWin;

    private CinemachineVirtualCamera currentCamera;

    public static GameManager instance;



    // EVENTS

    public event Action<bool, int> OnMoneyChanged;
    public event Action<bool, int> OnEnergyChanged;
    public event Action<bool, int> OnHappinessChanged;
    public event Action<bool> OnPlayerBusyStateChanged;
    public event Action OnNextDay;



    private void Awake()
    {
        //instance creation
        if (instance == null)
            instance = this;
        else
            Destroy(this);

        // The first ChangeCurrentCamera call disables whatever camera is current, so this has to
        // hold the default camera before then.
        currentCamera = defaultCamera;
    }

    private async void Start()
    {
        // Waiting one frame lets other components finish their own Start, such as AudioManager
        // subscribing to OnNextDay, before the first day begins.
        await UniTask.Yield();
        GoToNextDay();
    }

    public void IncreaseMoney(int increaseAmount)
    {
        moneyAmount += increaseAmount;

        OnMoneyChanged?.Invoke(true, increaseAmount);
    }

    public void DecreaseMoney(int decreaseAmount)
    {
        moneyAmount -= decreaseAmount;

        OnMoneyChanged?.Invoke(false, decreaseAmount);
    }

    public void IncreaseEnergy(int increaseAmount)
    {
        energyAmount += increaseAmount;

        OnEnergyChanged?.Invoke(true, increaseAmount);
    }

    public void DecreaseEnergy(int decreaseAmount)
    {
        energyAmount -= decreaseAmount;

        OnEnergyChanged?.Invoke(false, decreaseAmount);
    }

    public void IncreaseHappiness(int increaseAmount)
    {
        happinessAmount += increaseAmount;

        // The win check uses exact equality. From 4, adding 1 gives 5, which is set back to 4 and
        // ends the game without raising OnHappinessChanged.
        if(happinessAmount == 5)
        {
            happinessAmount = 4;
            GameWon();
        }
        else
            OnHappinessChanged?.Invoke(true, increaseAmount);
    }

    public void DecreaseHappiness(int decreaseAmount)
    {
        happinessAmount -= decreaseAmount;

        // From 0, subtracting 1 gives -1, which is clamped back to 0. GameOver starts and no
        // change event is raised.
        if(happinessAmount == -1)
        {
            happinessAmount = 0;
            GameOver();
        }else
            OnHappinessChanged?.Invoke(false, decreaseAmount);
    }


    public void MakePlayerBusy()
    {
        isPlayerBusy = true;
        OnPlayerBusyStateChanged?.Invoke(isPlayerBusy);
    }

    public void MakePlayerFree()
    {
        isPlayerBusy = false;
        OnPlayerBusyStateChanged?.Invoke(isPlayerBusy);
    }


    public async void GoToNextDay()
    {
        // The agent is disabled before the position is written directly, and it is turned back on
        // only after the camera blend.
        mainCamera.enabled = false;
        UIManager.instance.UICamera.enabled = false;
        
        PlayerStateManager.instance.agent.enabled = false;
        PlayerStateManager.instance.transform.position = playerStartTransform.position;
        PlayerStateManager.instance.SetIdle();

        dayCounter++;
        ResetDailyFlags();
        // Every new day costs one happiness, including day 0. If that starts GameOver, the rest of
        // the day setup, including MakePlayerFree, is skipped.
        DecreaseHappiness(1);
        if (isGameOverOrWin)
            return;
        
        // Energy is set back to full capacity rather than added to, and OnEnergyChanged is not
        // raised.
        energyAmount = energyCapacity;
        OnNextDay?.Invoke();
        
        ChangeCurrentCamera(defaultCamera);
        // Waits for the Cinemachine blend to defaultCamera before the cameras and the agent come
        // back.
        await UniTask.WaitForSeconds(cameraChangeTime);
        
        mainCamera.enabled = true;
        UIManager.instance.UICamera.enabled = true;
        PlayerStateManager.instance.agent.enabled = true;

        FadeManager.instance.DissolveFade();
        MakePlayerFree();
    }

    private void ResetDailyFlags()
    {
        isWorkedToday = false;
        isPlayedGamesToday = false;
        isDrankEnergyToday = false;
        didReadBookToday = false;
        didPetKittenToday = false;
    }

    public void ChangeCurrentCamera(CinemachineVirtualCamera newCamera)
    {
        currentCamera.enabled = false;
        currentCamera = newCamera;
        currentCamera.enabled = true;
        // Every virtual camera passed here needs a CameraID component, or reading ID fails.
        currentCameraID = currentCamera.GetComponent<CameraID>().ID;
    }

    /// <summary>
    /// Both limits are inclusive. With 10 money, a cost of 10 passes and a cost of 11 fails.
    /// </summary>
    public bool IsPlayerResourcesEnough(int neededMoneyAmount, int neededEnergyAmount)
    {
        if(moneyAmount < neededMoneyAmount || energyAmount < neededEnergyAmount)
            return false;

        return true;
    }

    /// <summary>
    /// Runs fire-and-forget from DecreaseHappiness. The flag is set before the first await, so the
    /// isGameOverOrWin check in GoToNextDay, which runs right after, already sees it.
    /// </summary>
    private async void GameOver()
    {
        isGameOverOrWin = true;

        FadeManager.instance.FadeToBlack();
        await UniTask.WaitForSeconds(FadeManager.instance.fadeDuration);

        loseCanvas.SetActive(true);
        await UniTask.WaitForSeconds(2f);
        
        loseCanvas.SetActive(false);
        await UniTask.WaitForSeconds(0.5f);
        
        creditsCanvas.SetActive(true);
    }

    /// <summary>
    /// The player is teleported back and the camera is reset while the screen fades out. The
    /// endgame animation and laughter then play as it fades in, and a final fade leads to the
    /// credits.
    /// </summary>
    private async void GameWon()
    {
        isGameOverOrWin = true;

        FadeManager.instance.FadeToBlack();
        
        PlayerStateManager.instance.agent.enabled = false;
        PlayerStateManager.instance.transform.position = playerStartTransform.position;
        ChangeCurrentCamera(defaultCamera);

        await UniTask.WaitForSeconds(betweenFadeWaitingTime);

        FadeManager.instance.DissolveFade();
        PlayerStateManager.instance.StartEndgame();
        AudioManager.instance.PlayLaughterSound();

        await UniTask.WaitForSeconds(laughterWaitingTime);

        FadeManager.instance.FadeToBlack();
        await UniTask.WaitForSeconds(FadeManager.instance.fadeDuration);
        
        creditsCanvas.SetActive(true);
    }
}
