/*
 * Plays a daily work sequence, moving the player with DOTween tweens while the NavMesh agent is
 * switched off so it does not fight the moves. Before starting it checks that the player is free,
 * has not worked today and has enough energy. Energy and happiness are charged up front. The
 * player then turns, slides onto the office chair, turns along with the chair, and types for
 * workTime with a working sound. InteractReverse turns both back and slides the player off the
 * chair, then pays workMoneyAmount, sets isWorkedToday, re-enables the agent and frees the player.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class GoToWorkInteraction : MonoBehaviour
    {
        [Header("Assign")]
        [SerializeField] private Transform playerLookAtTarget;
        [SerializeField] private Transform chairLookAtTarget;
        [SerializeField] private Transform officeChair;
        
        /// <summary>
        /// Durations in seconds; sitDownTime and approachToChairTime are separate, so the chair
        /// slide and the wait after it need not match.
        /// </summary>
        [SerializeField] private float lookAtTime;
        [SerializeField] private float sitDownTime;
        [SerializeField] private float approachToChairTime;
        [SerializeField] private float workTime;
        
        [Header("Assign Reverse")]
        [SerializeField] private Transform moveAwayFromChairTarget;
        [SerializeField] private float moveAwayFromChairTime;
        [SerializeField] private float standUpTime;
        
        
        private void Start()
        {
            button = GetComponentInChildren<Button>();
            button.onClick.AddListener(Interact);
        }
        
        private Button button;

        private async void Interact()
        {
            if(GameManager.instance.isPlayerBusy)
            {
                return;
            }

            if(GameManager.instance.isWorkedToday)
            {
                return;
            }
            
            // Only energy is compared, with 0 for the first amount; happiness is deducted below
            // without a check.
            if (!GameManager.instance.IsPlayerResourcesEnough(0, GameManager.instance.workEnergyCost))
            {
                return;
            }
            

            GameManager.instance.MakePlayerBusy();

            // With the agent off, DOMove drives the transform directly; it is turned back on only
            // at the end of InteractReverse.
            PlayerStateManager.instance.agent.enabled = false;
            
            GameManager.instance.DecreaseEnergy(GameManager.instance.workEnergyCost);
            GameManager.instance.DecreaseHappiness(GameManager.instance.workHappinessCost);
            
            PlayerStateManager.instance.transform.DOLookAt(playerLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            
            await UniTask.WaitForSeconds(lookAtTime);
            
            PlayerStateManager.instance.SetSitDown();
            
            // The slide runs for approachToChairTime while the code waits sitDownTime, so the turn
            // toward chairLookAtTarget can start before or after the slide ends.
            PlayerStateManager.instance.transform.DOMove(officeChair.position, approachToChairTime).SetEase(Ease.Linear);
            
            await UniTask.WaitForSeconds(sitDownTime);

            PlayerStateManager.instance.transform.DOLookAt(chairLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            // The chair turns with the player so the seated pose stays lined up with it.
            officeChair.transform.DOLookAt(chairLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            
            await UniTask.WaitForSeconds(lookAtTime);
            
            PlayerStateManager.instance.ToggleTyping(true);
            AudioManager.instance.PlayWorkingSound();
            
            await UniTask.WaitForSeconds(workTime);
            
            PlayerStateManager.instance.ToggleTyping(false);
            
            // Not awaited; the reverse sequence continues on its own after Interact returns.
            InteractReverse();
        }

        private async void InteractReverse()
        {
            PlayerStateManager.instance.transform.DOLookAt(playerLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            officeChair.transform.DOLookAt(playerLookAtTarget.position, lookAtTime).SetEase(Ease.OutSine);
            
            await UniTask.WaitForSeconds(lookAtTime);

            // SetIdle clears IsSitting before the player slides away from the chair.
            PlayerStateManager.instance.SetIdle();
            
            PlayerStateManager.instance.transform.DOMove(moveAwayFromChairTarget.position, moveAwayFromChairTime).SetEase(Ease.Linear);
            
            await UniTask.WaitForSeconds(standUpTime);

            GameManager.instance.IncreaseMoney(GameManager.instance.workMoneyAmount);
            // Pay and the daily flag are applied only after the player has left the chair;
            // isPlayerBusy blocks a second start until then.
            GameManager.instance.isWorkedToday = true;
            
            PlayerStateManager.instance.agent.enabled = true;
            
            GameManager.instance.MakePlayerFree();
        }
    }
}
