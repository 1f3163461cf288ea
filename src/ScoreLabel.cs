/*
 * Animated floating text. SetText sets the string and color. ShowLabel fades the text and its
 * outline in, fades them out again, and floats the label upward. When the rise ends, it passes the
 * label to an optional callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ScoreLabel : MonoBehaviour
{
    private Text myLabel;
    private Outline myOutline;
    private RectTransform myRect;

    private void Awake()
    {
        myLabel = GetComponent<Text>();
        myRect = GetComponent<RectTransform>();
        // An Outline component is expected on the same object, since ShowLabel fades it too.
        myOutline = GetComponent<Outline>();
    }

    internal void SetText(string text, Color color)
    {
        myLabel.color = color;
        myLabel.text = text;
    }

    internal void ShowLabel(Action<ScoreLabel> callBack = null, bool labelStatic = false)
    {
        myLabel.DOFade(1, 0.2f);
        myOutline.DOFade(1, 0.2f);

        // The fade-out starts at 0.8s and lasts 1.6s, so it ends at 2.4s, together with the rise
        // below.
        myLabel.DOFade(0, 1.6f).SetDelay(0.8f);
        myOutline.DOFade(0, 1.6f).SetDelay(0.8f);

        float heightRandom = UnityEngine.Random.Range(100f, 150f);

        // A static label stays in place but still waits the full 2.4s before the callback runs.
        if (labelStatic)
            heightRandom = 0;

        myRect.DOAnchorPosY(myRect.anchoredPosition.y + heightRandom, 2.4f).SetEase(Ease.OutCirc).OnComplete(() => { if (callBack != null) callBack(this); });
    }
}
