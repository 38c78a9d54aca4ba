/*
 * Walks the player into a room when a child button is clicked. The player is marked busy and walks
 * to the door. The view then switches to this room's virtual camera, the player walks on to the
 * interior point, and is finally set idle and free again. Each leg awaits the navigation agent's
 * arrival before the next step starts.
 */
using Cysharp.Threading.Tasks;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class RoomInteraction : MonoBehaviour
{
    [Header("Assign")]
    [SerializeField] private Transform doorTarget;
    [SerializeField] private Transform realTarget;
    [SerializeField] private Cinemachine.CinemachineVirtualCamera camera;

    Button button;
    void Start()
    {
        // Uses the first Button found on this object or its children.
        button = GetComponentInChildren<Button>();
        button.onClick.AddListener(Interact);
    }
    private async void Interact()
    {
        //To prevent spam, we check whether player is busy or not.
        if (GameManager.instance.isPlayerBusy)
        {
            return;
        }
        // The busy flag is set before the first await, so a second click during the walk returns
        // at the check above.
        GameManager.instance.MakePlayerBusy();

        //go inside the door.
        PlayerStateManager.instance.SetWalking();
        PlayerStateManager.instance.agent.destination = doorTarget.position;
        // pathPending is checked first because remainingDistance is not reliable until the path
        // has been calculated. Arrival means less than 0.1 units left.
        await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance<0.1);
        // Setting the destination to the player's own position stops the agent where it stands
        // once it is within 0.1 of the door.
        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);

        //change camera.
        GameManager.instance.ChangeCurrentCamera(camera);
        
        //go to room's interior.
        PlayerStateManager.instance.agent.destination = realTarget.position;
        await UniTask.WaitUntil(()=>!PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1);
        PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
        PlayerStateManager.instance.SetIdle();

        //player is free to move after interaction.
        GameManager.instance.MakePlayerFree();
    }
}
