/*
 * Tweens the colour of the first child Image toward opaque black or fully transparent over
 * fadeDuration seconds, and is reached through a static singleton. Start must have found the Image
 * before either fade is called.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeManager : MonoBehaviour
{
    public float fadeDuration = 2f;

    private Image image;

    public static FadeManager instance;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    private void Start()
    {
        image = GetComponentInChildren<Image>();
    }

    public void DissolveFade()
    {
        Color targetColor = new Color(0, 0, 0, 0);
        DOVirtual.Color(image.color, targetColor, fadeDuration, value => image.color = value);
    }

    public void FadeToBlack()
    {
        Color targetColor = Color.black;
        DOVirtual.Color(image.color, targetColor, fadeDuration, value => image.color = value);        
    }
}
