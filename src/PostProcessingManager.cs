/*
 * Tweens the colour-grading saturation of a post-process volume whenever the game manager reports
 * a happiness change. The handler is subscribed in Start. It ignores the change arguments and
 * reads the current happiness level, maps levels 0 to 4 to a saturation target, and animates
 * toward that target over ppvChangingDuration.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingManager : MonoBehaviour
{
    [Header("Assign")]
    [SerializeField] private PostProcessVolume ppv;

    [SerializeField] private float ppvChangingDuration;
    /// <summary>
    /// Holds the last chosen target. If happiness is outside 0 to 4, no branch matches and the
    /// previous target is reused, which is 0 before any match.
    /// </summary>
    private float currentSaturationValue;
    

    private void Start()
    {
        GameManager.instance.OnHappinessChanged += UpdatePPV;
    }

    private void UpdatePPV(bool isIncreased, int changeAmount)
    {
        ppv.profile.TryGetSettings(out ColorGrading colorGrading);

        //decide the saturation value according to the happiness level.
        if (GameManager.instance.happinessAmount==0)
        {
            // Example: happiness 1 gives -15, halfway between level 0 at -30 and the neutral level
            // 2 at 0.
            currentSaturationValue = -30;
        }
        else if (GameManager.instance.happinessAmount == 1)
        {
            currentSaturationValue = -15;
        }
        else if (GameManager.instance.happinessAmount == 2)
        {
            currentSaturationValue = 0;
        }
        else if (GameManager.instance.happinessAmount == 3)
        {
            currentSaturationValue = 20;
        }
        else if (GameManager.instance.happinessAmount == 4)
        {
            currentSaturationValue = 40;
        }

        //change the saturation value of the colorgrading effect.
        DOTween.To(() => colorGrading.saturation.value, value => colorGrading.saturation.value = value, currentSaturationValue, ppvChangingDuration);

    }

    

}
