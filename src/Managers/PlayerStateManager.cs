/*
 * Singleton that holds the player's NavMesh agent and Animator and turns state changes into
 * animator parameters. SetWalking, SetIdle and SetSitDown each record playerState and flip the
 * matching bools; walking and idle also start or stop the walking sound. The interaction scripts
 * call these and the trigger methods during their sequences. It also listens to GameManager's
 * happiness event, comparing happinessAmount against 2 to pick one of the normal, happy or sad
 * mood bools and an agent speed.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Managers
{
    public class PlayerStateManager : MonoBehaviour
    {
        [Header("Assign")]
        public Animator animator;
        public NavMeshAgent agent;
        [SerializeField] private float normalSpeed;
        [SerializeField] private float sadSpeed;
        [SerializeField] private float happySpeed;

        [Header("Info")]
        public PlayerState playerState;
        public static PlayerStateManager instance;
        /// <summary>
        /// Parameter hashes are computed once, so SetBool and SetTrigger skip a string lookup on
        /// every call.
        /// </summary>
        private static readonly int IsWalking = Animator.StringToHash("IsWalking");
        private static readonly int IsIdle = Animator.StringToHash("IsIdle");
        private static readonly int IsSitting = Animator.StringToHash("IsSitting");
        private static readonly int IsNormal = Animator.StringToHash("IsNormal");
        private static readonly int IsHappy = Animator.StringToHash("IsHappy");
        private static readonly int IsSad = Animator.StringToHash("IsSad");
        private static readonly int IsTyping = Animator.StringToHash("IsTyping");
        private static readonly int Drink = Animator.StringToHash("Drink");
        private static readonly int ReadBook = Animator.StringToHash("ReadBook");
        private static readonly int Endgame = Animator.StringToHash("Endgame");

        /// <summary>
        /// Mirrors the last setter called; SetState maps each value back to its setter.
        /// </summary>
        public enum PlayerState
        {
            Idle,
            Walking,
            Sitting
        }

        private void Awake()
        {
            // The first instance wins; a later one destroys only this component, not its
            // GameObject.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        private void Start()
        {
            // Both handlers ignore the event's arguments and read happinessAmount directly, so
            // they reflect the value after the change.
            GameManager.instance.OnHappinessChanged += UpdateHappinessStatus;
            GameManager.instance.OnHappinessChanged += UpdateNavmeshSpeed;
        }

        private void OnDestroy()
        {
            GameManager.instance.OnHappinessChanged -= UpdateHappinessStatus;
            GameManager.instance.OnHappinessChanged -= UpdateNavmeshSpeed;
        }

        /// <summary>
        /// The called setter writes playerState again with the same value, so the assignment here
        /// is repeated.
        /// </summary>
        public void SetState(PlayerState stateToSet)
        {
            playerState = stateToSet;

            if (stateToSet == PlayerState.Walking)
            {
                SetWalking();
            }
            else if (stateToSet == PlayerState.Idle)
            {
                SetIdle();
            }
            else if (stateToSet == PlayerState.Sitting)
            {
                SetSitDown();
            }
        }

        public void SetWalking()
        {
            playerState = PlayerState.Walking;
            animator.SetBool(IsIdle, false);
            animator.SetBool(IsWalking, true);

            AudioManager.instance.PlayWalkingSound();
        }

        /// <summary>
        /// Clears sitting as well as walking, so it also ends the seated pose from the work
        /// sequence.
        /// </summary>
        public void SetIdle()
        {
            playerState = PlayerState.Idle;
            animator.SetBool(IsIdle, true);
            animator.SetBool(IsSitting, false);
            animator.SetBool(IsWalking, false);
            
            AudioManager.instance.StopWalkingSound();
        }

        /// <summary>
        /// Leaves IsWalking and the walking sound as they were; in the work sequence it is reached
        /// with the agent off and the player not walking.
        /// </summary>
        public void SetSitDown()
        {
            playerState = PlayerState.Sitting;
            animator.SetBool(IsIdle, false);
            animator.SetBool(IsSitting, true);
        }

        public void ToggleTyping(bool toggle)
        {
            animator.SetBool(IsTyping, toggle);
        }
        

        public void StartDrinking()
        {
            animator.SetTrigger(Drink);
        }

        public void StartReadingBook()
        {
            animator.SetTrigger(ReadBook);
        }

        public void StartEndgame()
        {
            animator.SetTrigger(Endgame);
        }

        private void UpdateHappinessStatus(bool isIncreased, int changeAmount)
        {
            // Exactly one of the three bools is true: happinessAmount 3 sets only IsHappy, 2 only
            // IsNormal, 1 only IsSad.
            animator.SetBool(IsNormal, GameManager.instance.happinessAmount == 2);
            animator.SetBool(IsHappy, GameManager.instance.happinessAmount > 2);
            animator.SetBool(IsSad, GameManager.instance.happinessAmount < 2);
        }

        /// <summary>
        /// At 2 or above the agent speed is 3.5, below 2 it is 1; dropping from 2 to 1 slows walks
        /// from 3.5 to 1 units per second.
        /// </summary>
        private void UpdateNavmeshSpeed(bool isIncreased, int changeAmount)
        {
            if (GameManager.instance.happinessAmount == 2)
            {
                agent.speed = 3.5f;
            }

            if (GameManager.instance.happinessAmount > 2)
            {
                agent.speed = 3.5f;
            }

            if (GameManager.instance.happinessAmount < 2)
            {
                agent.speed = 1f;
            }
        }
    }
}
