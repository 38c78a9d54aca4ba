/*
 * Holds one AudioSource per game sound and plays each one either on a direct call from another
 * script or in response to GameManager events. Awake keeps the first instance as the static
 * singleton. Start subscribes the day, happiness and money handlers, and OnDestroy unsubscribes
 * them, so GameManager.instance must be set whenever either of them runs.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Sources")]
    [SerializeField] private AudioSource walkingSource;
    [SerializeField] private AudioSource workingSource;
    [SerializeField] private AudioSource dayStartSource;
    [SerializeField] private AudioSource dayEndSource;
    [SerializeField] private AudioSource happinessUpSource;
    [SerializeField] private AudioSource happinessDownSource;
    [SerializeField] private AudioSource moneyUpSource;
    [SerializeField] private AudioSource moneyDownSource;
    [SerializeField] private AudioSource laughterSource;

    public static AudioManager instance;

    private void Awake()
    {
        // A second copy destroys only this component and leaves the first instance as the one
        // reached through the static field.
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    private void Start()
    {
        // This runs in Start, which Unity calls after every Awake in the scene, so GameManager's
        // Awake has already assigned its instance.
        GameManager.instance.OnNextDay += PlayDayStartSound;
        GameManager.instance.OnHappinessChanged += PlayHappinessSound;
        GameManager.instance.OnMoneyChanged += PlayMoneySound;
    }

    private void OnDestroy()
    {
        GameManager.instance.OnNextDay -= PlayDayStartSound;
        GameManager.instance.OnHappinessChanged -= PlayHappinessSound;
        GameManager.instance.OnMoneyChanged -= PlayMoneySound;
    }

    public void PlayWalkingSound()
    {
        walkingSource.Play();
    }

    public void StopWalkingSound()
    {
        walkingSource.Stop();
    }

    public void PlayWorkingSound()
    {
        workingSource.Play();
    }

    private void PlayDayStartSound()
    {
        dayStartSource.Play();
    }

    public void PlayDayEndSound()
    {
        dayEndSource.Play();
    }

    /// <summary>
    /// The change amount is ignored and only the direction picks the clip, so a drop of 1 sounds
    /// the same as a drop of 3.
    /// </summary>
    private void PlayHappinessSound(bool isIncreasing, int changeAmount)
    {
        if (isIncreasing)
            happinessUpSource.Play();
        else
            happinessDownSource.Play();
    }

    private void PlayMoneySound(bool isIncreasing, int changeAmount)
    {
        if (isIncreasing)
            moneyUpSource.Play();
        else
            moneyDownSource.Play();
    }

    public void PlayLaughterSound()
    {
        laughterSource.Play();
    }
}
