/*
 * Animates a folding background with DOTween. FoldOut slides each layer to its targetY, moves the
 * mask container and background, and fades the overlay in. RevertToDefault tweens the layers back
 * to the heights recorded in Start and fades the overlay out. Both tag their tweens with string
 * ids and kill both ids first, so a call made mid-animation takes over instead of competing with
 * running tweens.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

[System.Serializable]
public class ParallaxLayer
{
	public RectTransform rect;
	public float targetY;
}

public class BackgroundParallax : MonoBehaviour 
{
	[Header ("Objects")]
	public ParallaxLayer[] layersToMove;
	/// <summary>
	/// Layer heights recorded in Start, matched by index to layersToMove; RevertToDefault relies on
	/// Start having run.
	/// </summary>
	private float[] startPositions;

	public RectTransform maskContainer;
	public RectTransform background;
	public Image overlay;

	[Header ("Tweening")]
	public float foldInOutDuration;
	public Ease easeEffectFoldIn;
	public Ease easeEffectFoldOut;

	//---------//

	void Start ()
	{
		startPositions = new float[layersToMove.Length];

		for (int i = 0; i < layersToMove.Length; i++) 
		{
			startPositions[i] = layersToMove[i].rect.anchoredPosition.y;
		}
	}

	internal bool foldedOut = false;

	internal void RevertToDefault (bool instant)
	{
		DOTween.Kill("RevertToDefault", false);
		DOTween.Kill("FoldOut", false);

		foldedOut = false;

		float duration = foldInOutDuration;
		// With instant true the tweens get zero duration and snap to their end values.
		if (instant == true) duration = 0f;

		overlay.DOFade (0f, duration).SetId("RevertToDefault");

		if (maskContainer != null)
		{
			maskContainer.DOAnchorPosY (-131f, duration).SetEase (easeEffectFoldIn).SetId("RevertToDefault");
		}

		for (int i = 0; i < layersToMove.Length; i++) 
		{
			if (i <= startPositions.Length)
			{
				layersToMove[i].rect.DOAnchorPosY(startPositions[i], duration).SetEase(easeEffectFoldIn).SetId("RevertToDefault");
			}
		}
	}

	internal void FoldOut ()
	{
		//already folded out
		if (foldedOut == true) return;

		DOTween.Kill("RevertToDefault", false);
		DOTween.Kill("FoldOut", false);

		overlay.DOFade (0.8f, foldInOutDuration).SetId("FoldOut");

		background.DOAnchorPosY (0f, foldInOutDuration).SetEase (easeEffectFoldOut).SetId("FoldOut");
		// foldedOut only turns true when this tween completes, so a FoldOut called during the
		// animation is not skipped and restarts it.
		maskContainer.DOAnchorPosY (-323f, foldInOutDuration).SetEase (easeEffectFoldOut).OnComplete(()=>
			{
				foldedOut = true;
			}).SetId("FoldOut");

		for (int i = 0; i < layersToMove.Length; i++) 
		{
			layersToMove[i].rect.DOAnchorPosY(layersToMove[i].targetY, foldInOutDuration).SetEase (easeEffectFoldOut).SetId("FoldOut");
		}
	}

	internal void DelayedFoldOut (float delay)
	{
		StartCoroutine (DelayedFoldOutRoutine(delay));
	}

	internal void LightUpOverlay (float a)
	{
		// Kills every tween on the overlay, including the fold fades, then flashes it to alpha a
		// and eases back to 0.8.
		DOTween.Kill(overlay, false);

		overlay.color = new Color(1f, 1f, 1f, a);
		overlay.DOFade (0.8f, 0.25f).SetEase(Ease.OutCirc);
	}

	IEnumerator DelayedFoldOutRoutine (float delay)
	{
		yield return new WaitForSeconds (delay);

		FoldOut ();
	}
}
