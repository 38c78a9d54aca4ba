/*
 * Runs the TV games activity as a chain of button-driven steps on a static singleton. Clicking the
 * object's own button walks the player to a seat with the NavMeshAgent, turns them, switches the
 * camera and sits them down, then shows Back and Play. Play charges the money and energy cost,
 * marks today's games as played and zooms to the TV before offering two game buttons. Each of
 * those saves PlayerPrefs data and loads another scene. Back hides every button and walks the
 * player out past a second camera before freeing them.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Managers;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamesInteraction : MonoBehaviour
{
    [Header("Assign")]
    [SerializeField] private Button playGameButton;
    [SerializeField] private CinemachineVirtualCamera camera;
    [SerializeField] private Transform moveTarget;
    [SerializeField] private Transform lookAtTarget;
    [SerializeField] private float lookAtTime;
    [SerializeField] private float sitDownTime;

    [Header("Play Game")]
    [SerializeField] private Button spaceInvadersButton;
    [SerializeField] private Button tekkenButton;
    [SerializeField] private CinemachineVirtualCamera tvZoomCamera;

    [Header("Reverse Assign")]
    public Button backButton;
    [SerializeField] private CinemachineVirtualCamera reverseCamera;
    [SerializeField] private Transform reverseCameraEnableTarget;
    [SerializeField] private Transform reverseMoveTarget;
    [SerializeField] private float getUpTime;

    private Button button;
    public static GamesInteraction instance;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    private void Start()
    {
        // The first Button found on this object or its children is the trigger for Interact.
        button = GetComponentInChildren<Button>();

        button.onClick.AddListener(Interact);
        backButton.onClick.AddListener(InteractReverse);
        playGameButton.onClick.AddListener(RunTvZoomSequence);
        spaceInvadersButton.onClick.AddListener(() => StartGame(true));
        tekkenButton.onClick.AddListener(() => StartGame(false));
    }

    private async void Interact()
    {
        // Three gates are checked in order: another activity is running, games were already played
        // today, or there is too little money or energy. Any one of them makes the click do
        // nothing.
        if (GameManager.instance.isPlayerBusy)
            return;

        if (GameManager.instance.isPlayedGamesToday)
            return;

        // Resources are only checked here. They are charged later in RunTvZoomSequence, so sitting
        // down and leaving with Back costs nothing.
        if (!GameManager.instance.IsPlayerResourcesEnough(GameManager.instance.gameMoneyCost, GameManager.instance.gameEnergyCost))
            return;

        GameManager.instance.MakePlayerBusy();

        PlayerStateManager.instance.SetWalking();
        PlayerStateManager.instance.agent.destination = moveTarget.position;

        // Polls every frame until the new path is ready and the agent is within 0.1 units of its target.
        await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);

        // Setting the destination to the current position halts the agent where it stands.
        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
        PlayerStateManager.instance.SetIdle();

        PlayerStateManager.instance.transform.DOLookAt(lookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
        await UniTask.WaitForSeconds(lookAtTime);

        GameManager.instance.ChangeCurrentCamera(camera);
        PlayerStateManager.instance.SetSitDown();
        await UniTask.WaitForSeconds(sitDownTime);

        backButton.gameObject.SetActive(true);
        playGameButton.gameObject.SetActive(true);
    }

    private async void InteractReverse()
    {
        // All four buttons are hidden first so none can be pressed during the walk out, and the
        // player stays busy until the end.
        backButton.gameObject.SetActive(false);
        playGameButton.gameObject.SetActive(false);
        spaceInvadersButton.gameObject.SetActive(false);
        tekkenButton.gameObject.SetActive(false);

        PlayerStateManager.instance.SetIdle();
        await UniTask.WaitForSeconds(getUpTime);

        PlayerStateManager.instance.SetWalking();
        // The walk has two legs. Reaching the first point switches to reverseCamera, and then the
        // agent continues to the final spot.
        PlayerStateManager.instance.agent.destination = reverseCameraEnableTarget.position;
        await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);
        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
        GameManager.instance.ChangeCurrentCamera(reverseCamera);

        PlayerStateManager.instance.agent.destination = reverseMoveTarget.position;
        await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);
        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);

        PlayerStateManager.instance.SetIdle();
        GameManager.instance.MakePlayerFree();
    }

    private async void RunTvZoomSequence()
    {
        playGameButton.gameObject.SetActive(false);

        // The costs are taken here without a fresh check, relying on the one Interact made before
        // sitting down.
        GameManager.instance.DecreaseMoney(GameManager.instance.gameMoneyCost);
        GameManager.instance.DecreaseEnergy(GameManager.instance.gameEnergyCost);
        GameManager.instance.isPlayedGamesToday = true;

        GameManager.instance.ChangeCurrentCamera(tvZoomCamera);
        await UniTask.WaitForSeconds(GameManager.instance.cameraChangeTime);

        // Back during the zoom has left the seat, so the game buttons stay hidden.
        if (!backButton.gameObject.activeSelf)
            return;

        tekkenButton.gameObject.SetActive(true);
        spaceInvadersButton.gameObject.SetActive(true);
    }

    private void StartGame(bool isSpaceInvaders)
    {
        // Progress is saved before the load, because LoadScene in its default mode unloads the
        // current scene.
        PlayerPrefsInitialization.instance.SaveData();

        if (isSpaceInvaders)
            SceneManager.LoadScene("SpaceInvadersAssets/Scenes/Space Invaders");
        else
            SceneManager.LoadScene("intro");
    }
}
