/*
 * Runs a once-a-day reading sequence. After the busy, read-today and cost checks, it charges money
 * and energy and adds readingBookWorkMoneyAmount to the work pay. It then marks the day and walks
 * the agent to moveTarget. There the player turns to the first target, triggers the reading
 * animation, turns to the second target after bookTakingTime, and shows the held book for
 * bookReadingTime before hiding it and freeing the player. Unlike the other interactions,
 * everything stays in one method with no return walk.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public class ReadBookInteraction : MonoBehaviour
    {
        [Header("Assign")]
        [SerializeField] private GameObject playerBook;
        
        [SerializeField] private Transform moveTarget;
        [SerializeField] private Transform lookAtTarget1;
        [SerializeField] private Transform lookAtTarget2;
        
        /// <summary>
        /// Durations in seconds for each turn, the book pickup and the reading itself.
        /// </summary>
        [SerializeField] private float lookAtTime;
        [SerializeField] private float bookTakingTime;
        [SerializeField] private float bookReadingTime;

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

            if(GameManager.instance.didReadBookToday)
            {
                return;
            }
            
            if (!GameManager.instance.IsPlayerResourcesEnough(GameManager.instance.readingBookMoneyCost, GameManager.instance.readingBookEnergyCost))
            {
                return;
            }
            
            // Costs and the daily flag are applied before MakePlayerBusy, with no await in
            // between, so a repeat click is already rejected.
            GameManager.instance.DecreaseMoney(GameManager.instance.readingBookMoneyCost);
            GameManager.instance.DecreaseEnergy(GameManager.instance.readingBookEnergyCost);
            // Raises the pay GoToWorkInteraction hands out: with workMoneyAmount 10 and
            // readingBookWorkMoneyAmount 5, each later shift pays 15.
            GameManager.instance.workMoneyAmount += GameManager.instance.readingBookWorkMoneyAmount;
            GameManager.instance.didReadBookToday = true;
            
            GameManager.instance.MakePlayerBusy();
            PlayerStateManager.instance.SetWalking();

            PlayerStateManager.instance.agent.destination = moveTarget.position;
            
            // Resumes once the agent has a path and is within 0.1 units of moveTarget.
            await UniTask.WaitUntil(() => !PlayerStateManager.instance.agent.pathPending && PlayerStateManager.instance.agent.remainingDistance < 0.1f);
            
            // Setting the destination to the current position halts the agent before the idle
            // pose.
            PlayerStateManager.instance.agent.SetDestination(PlayerStateManager.instance.transform.position);
            PlayerStateManager.instance.SetIdle();
            
            PlayerStateManager.instance.transform.DOLookAt(lookAtTarget1.position, lookAtTime).SetEase(Ease.OutSine);
            
            await UniTask.WaitForSeconds(lookAtTime);

            PlayerStateManager.instance.StartReadingBook();
            
            await UniTask.WaitForSeconds(bookTakingTime);

            PlayerStateManager.instance.transform.DOLookAt(lookAtTarget2.position, lookAtTime).SetEase(Ease.OutSine);

            await UniTask.WaitForSeconds(lookAtTime);

            // The book appears only after the second turn has had lookAtTime to finish.
            playerBook.SetActive(true);
            
            await UniTask.WaitForSeconds(bookReadingTime);
            
            playerBook.SetActive(false);
            
            GameManager.instance.MakePlayerFree();
        }
    }
}
