/*
 * Sizes a background image to fit its TextMeshPro text plus padding, using the serialized text at
 * Start.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

public class TextBubble : MonoBehaviour
{
    
    [SerializeField] private TextMeshProUGUI tmp;
    [SerializeField] Image image;
    [SerializeField] Vector2 padding = new Vector2(2, 1);

    [SerializeField] string _text;

    private void Start()
    {
        SetupText(_text);
    }

    private void SetupText(string text)
    {
        tmp.SetText(text);
        // Rebuilds the text mesh immediately so GetRenderedValues measures the new text and not
        // the previous layout.
        tmp.ForceMeshUpdate();
        var bounds = tmp.GetRenderedValues();

        // Example: a rendered size of 40×12 with padding (2,1) gives an image size of 42×13.
        image.rectTransform.sizeDelta=bounds+padding;

    }
}
