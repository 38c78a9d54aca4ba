/*
 * Drives HUD icons for money, happiness and energy from game manager events. The money and energy
 * rows are scaled up or down one icon at a time, and each step waits for its tween to finish.
 * Happiness flips a single face: its parent rotates 90 degrees, the active face is swapped, and
 * the new face's parent rotates back. The current index fields are shared across calls, so
 * overlapping events step from wherever earlier calls left them. Start subscribes the handlers and
 * OnDestroy removes them.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    [Header("UICamera")]
    public Camera UICamera;

    [Header("Money")]
    [SerializeField] private GameObject[] dollarSigns;
    /// <summary>
    /// Index of the last shown dollar sign. Increasing moves to the next icon before scaling it up.
    /// Decreasing shrinks the current icon and then steps back, so -1 means none are shown.
    /// </summary>
    [SerializeField] private int currentDollarSignIndex;
    [SerializeField] private float dollarSignTweenTime;
    [SerializeField] private Ease dollarSignEase;

    [Header("Happiness")]
    [SerializeField] private GameObject[] faces;
    [SerializeField] private int currentFaceIndex;
    [SerializeField] private float faceTweenTime;
    [SerializeField] private Ease faceEase;

    [Header("Energy")]
    [SerializeField] private GameObject[] lightnings;
    [SerializeField] private int currentLightningIndex;
    [SerializeField] private float energyTweenTime;
    [SerializeField] private Ease energyEase;

    /// <summary>
    /// Full-size scales, read once in Start from the x scale of each row's first icon and then
    /// applied uniformly.
    /// </summary>
    private float dollarSignScale, lightningScale;

    

    


    #region SINGLETON PATTERN
    public static UIManager instance;
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroys only this component, not its GameObject, when an instance already exists.
            Destroy(this);
        }
    }
    #endregion

    private void Start()
    {
        GameManager.instance.OnMoneyChanged += ArrangeDollarSigns;
        GameManager.instance.OnHappinessChanged += ArrangeFaces;
        GameManager.instance.OnEnergyChanged += ArrangeLightnings;
        // A new day refills the energy row instantly instead of stepping through tweens.
        GameManager.instance.OnNextDay += MakeEnergyFull;

        // Both arrays need at least one element here, and these icons should be at full size when
        // Start runs.
        dollarSignScale=dollarSigns[0].transform.localScale.x;
        lightningScale=lightnings[0].transform.localScale.x;

        UICamera.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        GameManager.instance.OnMoneyChanged -= ArrangeDollarSigns;
        GameManager.instance.OnHappinessChanged -= ArrangeFaces;
        GameManager.instance.OnEnergyChanged -= ArrangeLightnings;
        GameManager.instance.OnNextDay -= MakeEnergyFull;

    }

    /// <summary>
    /// Each key changes one stat by exactly 1, which routes through the same events the handlers
    /// below respond to.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            GameManager.instance.IncreaseHappiness(1);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            GameManager.instance.DecreaseHappiness(1);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            GameManager.instance.IncreaseMoney(1);
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            GameManager.instance.DecreaseMoney(1);
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            GameManager.instance.IncreaseEnergy(1);
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            GameManager.instance.DecreaseEnergy(1);
        }
    }

    #region DOLLAR SIGNS
    private async void ArrangeDollarSigns(bool isIncreasing,int changeAmount)
    {
        if (isIncreasing)
        {
            for (int i = 0; i < changeAmount; i++)
            {
                currentDollarSignIndex++;
                dollarSigns[currentDollarSignIndex].transform.DOScale(dollarSignScale, dollarSignTweenTime).SetEase(dollarSignEase);

                // Waiting the tween length makes icons pop in one after another. Example: a
                // changeAmount of 3 with a 0.2 s tween takes about 0.6 s.
                await UniTask.WaitForSeconds(dollarSignTweenTime);
            }

        }
        else
        {
            for (int i = 0; i < changeAmount; i++)
            {
                // This is the reverse of increasing: the current icon shrinks first, then the
                // index steps back to the previous one.
                dollarSigns[currentDollarSignIndex].transform.DOScale(0, dollarSignTweenTime).SetEase(dollarSignEase);
                currentDollarSignIndex--;
                await UniTask.WaitForSeconds(dollarSignTweenTime);
            }

        }
    }
    #endregion

    #region FACES
    private async void ArrangeFaces(bool isIncreasing, int changeAmount)
    {
        // Rotation uses the parent of the currently active face, so each face is expected to sit
        // under a parent that can be flipped.
        Vector3 parentAngles = faces[currentFaceIndex].transform.parent.eulerAngles;
        parentAngles.x += 90;
        faces[currentFaceIndex].transform.parent.DORotate(parentAngles, faceTweenTime).SetEase(faceEase);
        await UniTask.WaitForSeconds(faceTweenTime);
        

        // The swap happens after the first half-turn, at the point where the face has turned 90
        // degrees.
        SwitchFace(isIncreasing);

        // The parent is re-read here because the new face may sit under a different parent than
        // the old one.
        parentAngles = faces[currentFaceIndex].transform.parent.eulerAngles;
        parentAngles.x -= 90;
        faces[currentFaceIndex].transform.parent.DORotate(parentAngles, faceTweenTime).SetEase(faceEase);

    }

    /// <summary>
    /// Steps only one face per call, whatever changeAmount was, and keeps exactly one face active.
    /// </summary>
    private void SwitchFace(bool isIncreasing)
    { 
        faces[currentFaceIndex].gameObject.SetActive(false);

        if (isIncreasing)
        {
            currentFaceIndex++;
        }
        else
        { 
            currentFaceIndex--;
        }

        faces[currentFaceIndex].gameObject.SetActive(true);

    }
    #endregion

    #region LIGHTNINGS
    /// <summary>
    /// Uses the same stepping as ArrangeDollarSigns, with the energy timing and ease.
    /// </summary>
    private async void ArrangeLightnings(bool isIncreasing, int changeAmount)
    {
        if (isIncreasing)
        {
            for (int i = 0; i < changeAmount; i++)
            {
                currentLightningIndex++;
                lightnings[currentLightningIndex].transform.DOScale(lightningScale, energyTweenTime).SetEase(energyEase);

                await UniTask.WaitForSeconds(energyTweenTime);
            }

        }
        else
        {
            for (int i = 0; i < changeAmount; i++)
            {
                lightnings[currentLightningIndex].transform.DOScale(0, energyTweenTime).SetEase(energyEase);
                currentLightningIndex--;
                await UniTask.WaitForSeconds(energyTweenTime);
            }

        }
    }

    /// <summary>
    /// Snaps the first energyCapacity icons to full size and hides the rest, without a tween, and
    /// points the index at the last shown icon. lightnings must hold at least energyCapacity items.
    /// </summary>
    private void MakeEnergyFull()
    { 
        for (int i = 0; i < GameManager.instance.energyCapacity; i++)
        {
            lightnings[i].transform.localScale = new Vector3(lightningScale, lightningScale, lightningScale);
        }
        for (int i = GameManager.instance.energyCapacity; i < lightnings.Length; i++)
            lightnings[i].transform.localScale = Vector3.zero;
        currentLightningIndex = GameManager.instance.energyCapacity - 1;
    }
    #endregion

}
