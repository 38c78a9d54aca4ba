/*
 * Runs a once-a-day energy drink sequence when the child button is clicked. Three checks must pass
 * first: the player is not busy, has not drunk today, and has enough resources. It then marks the
 * player busy, charges money, switches to this object's camera and walks the player's NavMesh
 * agent to movingTarget. There the player faces the table and plays the drink trigger; the glasses
 * swap after glassSwitchTime, and energy is added after drinkingTime. ReverseInteract walks the
 * player back to the start point and frees them, while the table glass stays hidden until the
 * next-day event shows it again.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class EnergyDrinkInteraction : MonoBehaviour
    {
        /// <summary>
        /// Walk destination, the point to face, the camera used during the sequence, and the tween
        /// and wait durations in seconds.
        /// </summary>
        [Header("Assign")]
        [SerializeField] private Transform movingTarget;
        [SerializeField] private Transform lookAtTarget;
        [SerializeField] private CinemachineVirtualCamera camera;
        [SerializeField] private float lookAtTime;
        [SerializeField] private float glassSwitchTime;
        [SerializeField] private float drinkingTime;

        /// <summary>
        /// SwapGlasses shows the hand glass and hides the table glass; after drinking both are
        /// hidden until ResetTableGlass runs.
        /// </summary>
        [Header("Glasses")]
        [SerializeField] private GameObject handGlass;
        [SerializeField] private GameObject tableGlass;
        
        [Header("Assign Reverse")]
        [SerializeField] private Transform reverseLookAtTarget;

        private void Start()
        {
            button = GetComponentInChildren<Button>();
            button.onClick.AddListener(Interact);

            // The table glass hidden by SwapGlasses comes back only through this next-day
            // subscription.
            GameManager.instance.OnNextDay += ResetTableGlass;
        }
        
        private Button button;

        private async void Interact()
        {
            if(GameManager.instance.isPlayerBusy)
            {
                return;
            }

            // Limits the drink to once per day; a click while the player is busy is already
            // stopped by the check above.
            if(GameManager.instance.isDrankEnergyToday)
            {
                return;
            }
            
            // Passes the drink's money cost and 0 as the second amount, so only money is compared
            // here.
            if (!GameManager.instance.IsPlayerResourcesEnough(GameManager.instance.drinkingMoneyCost, 0))
            {
                return;
            }
            
            // Both flags are set before the first await, so a second click during the walk is
            // rejected at once.
            GameManager.instance.MakePlayerBusy();
            GameManager.instance.isDrankEnergyToday = true;

            GameManager.instance.DecreaseMoney(GameManager.instance.drinkingMoneyCost);

            PlayerStateManager.instance.SetWalking();
            GameManager.instance.ChangeCurrentCamera(camera);

            PlayerStateManager.instance.agent.destination = movingTarget.position;

            // Resumes once the new path is ready and the agent is within 0.1 units of the target; while
            // the path is pending, remainingDistance still holds the old one's.
            await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);
            
            // Setting the destination to the current position stops the agent from covering the
            // last few hundredths of a unit on its own.
            PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);

            // The turn is not awaited, so it runs alongside the drink animation started just
            // below.
            PlayerStateManager.instance.transform.DOLookAt(lookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);

            PlayerStateManager.instance.SetIdle();

            PlayerStateManager.instance.StartDrinking();
            
            // Timed against the trigger: with glassSwitchTime 1 and drinkingTime 2, the hand glass
            // appears 1 s after the trigger and is hidden 3 s after it.
            await UniTask.WaitForSeconds(glassSwitchTime);

            SwapGlasses();
            
            await UniTask.WaitForSeconds(drinkingTime);
            
            handGlass.gameObject.SetActive(false);
            
            GameManager.instance.IncreaseEnergy(GameManager.instance.drinkingEnergyAmount);
            
            // Not awaited; Interact returns here and the return trip finishes on its own, ending
            // with MakePlayerFree.
            ReverseInteract();
        }

        private void SwapGlasses()
        {
            handGlass.gameObject.SetActive(true);
            tableGlass.gameObject.SetActive(false);
        }

        private void ResetTableGlass()
        {
            tableGlass.gameObject.SetActive(true);
        }

        /// <summary>
        /// The player stays busy through the whole return, and the walk only starts after the
        /// lookAtTime wait lets the turn finish.
        /// </summary>
        private async void ReverseInteract()
        {
            PlayerStateManager.instance.transform.DOLookAt(reverseLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            
            await UniTask.WaitForSeconds(lookAtTime);

            PlayerStateManager.instance.SetWalking();

            GameManager.instance.ChangeCurrentCamera(GameManager.instance.defaultCamera);
            PlayerStateManager.instance.agent.destination = GameManager.instance.playerStartTransform.position;

            await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);
            
            // Same stop as on the way in, then the idle pose before control is given back.
            PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
            PlayerStateManager.instance.SetIdle();
            
            GameManager.instance.MakePlayerFree();
        }
    }
}
