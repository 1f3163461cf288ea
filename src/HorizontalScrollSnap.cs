/*
 * Snaps a horizontal ScrollRect's content to whole-page offsets using DOTween. Drag callbacks set
 * the dragging, moving and reachedPage flags. Once a drag ends and the scroll velocity falls below
 * velocityThreshold, Update starts a snap tween to the nearest page. MoveToPage jumps to a given
 * page instead. Both tweens share the id "MoveToPage", so a new drag can kill them, and both call
 * ShopManager.Instance.UpdateSelected when they finish.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{ 
    private float pageWidth;
    private int pageCount;
    private RectTransform content;
    private ScrollRect myScrollRect;

    internal bool dragging;
    internal bool moving;
    private bool reachedPage;

    private float step;

    /// <summary>
    /// Velocity threshold below which the list will snap to the closest page
    /// </summary>
    public float velocityThreshold = 10;

    void Start()
    {
        // The ScrollRect must be on this same object.
        myScrollRect = GetComponent<ScrollRect>();

        content = myScrollRect.content;
        pageCount = content.childCount;

        // The page width comes from the first child's width, so every page is assumed to be that
        // wide and content needs at least one child.
        pageWidth = content.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        reachedPage = true;
    }

    void Update()
    {
        // This fires while a drag has ended but no page has been reached yet, so the snap waits
        // for momentum to slow down.
        if (Mathf.Abs(myScrollRect.velocity.x) < velocityThreshold && !dragging && !reachedPage)
        {
            MoveToClosestPage();
        }
    }

    void MoveToClosestPage()
    {
        // The moving flag makes sure the snap tween starts only once, even though Update keeps
        // calling this method every frame.
        if(!moving)
        {
            reachedPage = false;
            moving = true;

            // Example: x = -530 with 300-wide pages gives -1.77, rounded to page -2, target -600.
            float position = content.anchoredPosition.x / pageWidth;
            float closestPageX = Mathf.RoundToInt(position) * pageWidth;       

            // Stopping the ScrollRect's inertia keeps it from fighting the tween for
            // anchoredPosition.
            myScrollRect.StopMovement();
            content.DOAnchorPosX(closestPageX, 0.2f).SetEase(Ease.InOutSine).OnComplete(() => { reachedPage = true; moving = false;ShopManager.Instance.UpdateSelected();}).SetId("MoveToPage");
        }
    }

    internal void MoveToPage(int pageNumber)
    {
        if (pageNumber > pageCount)
            pageNumber = pageCount;

        // Content moves left as the page number grows, so the offset is negated below. For
        // example, page 2 with 300-wide pages tweens to x = -600.
        float horizontalScrollPosition = pageNumber * pageWidth;

        reachedPage = false;
        moving = true;
        myScrollRect.StopMovement();
        content.DOAnchorPosX(-horizontalScrollPosition, 0.2f).SetEase(Ease.InOutSine).OnComplete(() => { reachedPage = true; moving = false; ShopManager.Instance.UpdateSelected(); }).SetId("MoveToPage");
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // Killing any running page tween by its id lets the finger take over at once.
        DOTween.Kill("MoveToPage");
        dragging = true;
        moving = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        moving = false;
        dragging = false;
        // Clearing reachedPage lets Update snap to a page once the velocity drops under the
        // threshold.
        reachedPage = false;
    }
}
