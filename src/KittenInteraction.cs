/*
 * Handles the kitten activity. A click on the child button goes ahead only if the player is free,
 * hasn't petted the kitten today and has the money. It charges the cost, walks the player over and
 * plays the cat's behaviour under a dedicated camera for kittenBehaviourTime seconds. It then
 * grants happiness, returns to the default camera and frees the player.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class KittenInteraction : MonoBehaviour
{
    [Header("Assign")]
    [SerializeField] private Transform moveTarget;
    [SerializeField] private CinemachineVirtualCamera camera;
    [SerializeField] private float kittenBehaviourTime;

    private Button button;

    private void Start()
    {
        button = GetComponentInChildren<Button>();

        button.onClick.AddListener(Interact);
    }

    private async void Interact()
    {
        if (GameManager.instance.isPlayerBusy)
            return;

        if (GameManager.instance.didPetKittenToday)
            return;

        // The energy requirement is 0, so only money can block this activity.
        if (!GameManager.instance.IsPlayerResourcesEnough(GameManager.instance.kittenMoneyCost, 0))
            return;

        GameManager.instance.MakePlayerBusy();
        // The day flag and the cost are applied before walking, at the moment the activity
        // commits.
        GameManager.instance.didPetKittenToday = true;
        GameManager.instance.DecreaseMoney(GameManager.instance.kittenMoneyCost);

        PlayerStateManager.instance.SetWalking();
        PlayerStateManager.instance.agent.destination = moveTarget.position;

        await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);

        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
        GameManager.instance.ChangeCurrentCamera(camera);
        PlayerStateManager.instance.SetIdle();

        CatBehaviour.instance.OrangeCatBehaviour();
        await UniTask.WaitForSeconds(kittenBehaviourTime);

        GameManager.instance.IncreaseHappiness(GameManager.instance.kittenHappinessAmount);
        GameManager.instance.ChangeCurrentCamera(GameManager.instance.defaultCamera);
        GameManager.instance.MakePlayerFree();
    }
}
