/*
 * A shop card in the scrolling shop list. Awake and OnValidate sync the locked and unlocked
 * visuals with isLocked. Update scales the card and fades its buy button by horizontal distance
 * from the world origin. Buy goes through ShopManager only for the currently selected card, and
 * the "COMING SOON" name turns off all buy UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    [Header("Shop Item Info")]
    public ItemType type;
    public int id;
    internal int price;
    internal string itemName;
    
    [Header("UI")]
    public Image thumbnail;
    public Image buyButtonImage;
    public Button buyButton;
    public Text priceText;
    public Image priceCoinImage;

    public CanvasGroup buyButtonGroup;

    [Header("Lock")]
    public bool isLocked;
    public GameObject unlockedRect;
    public GameObject lockedRect;

    private void Awake()
    {
        CheckLock();
    }

    private void OnValidate()
    {
        // OnValidate runs in the editor when inspector values change, so the lock visuals follow
        // isLocked without entering play mode.
        CheckLock();
    }

    private void Update()
    {
        //Scale & Transparency effect
        Vector3 direction = Vector3.zero - transform.position;

        // Scale is 1 - 2·|nx|, clamped to 0.8..1, where nx is the normalized x direction to the
        // origin. For example, nx = 0.05 gives 0.9, and nx ≥ 0.1 gives 0.8.
        float scaleValue = Mathf.Clamp(1f - Mathf.Abs(direction.normalized.x) * 2f, 0.8f, 1.0f);
        transform.localScale = new Vector3(scaleValue, scaleValue, 1f);

        // The alpha falls off much more steeply: nx = 0.02 gives 0.5, and nx ≥ 0.04 hides the
        // button, so only the centered card shows it.
        float buyButtonAlpha = Mathf.Clamp(1f - Mathf.Abs(direction.normalized.x * 25f), 0f, 1f);
        buyButtonGroup.alpha = buyButtonAlpha;
    }

    internal void CheckLock()
    {
        if (isLocked)
        {
            unlockedRect.SetActive(false);
            lockedRect.SetActive(true);
            // The buy button is usable only on locked items, since buying is what unlocks them.
            buyButton.interactable = true;
        }
        else
        {
            unlockedRect.SetActive(true);
            lockedRect.SetActive(false);
            buyButton.interactable = false;
        }

        if(itemName == "COMING SOON")
        {
            buyButton.interactable = false;
            buyButtonImage.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            priceCoinImage.gameObject.SetActive(false);
        }
    }

    public void Buy()
    {
        // Only the card ShopManager reports as selected can buy, and the purchase itself is
        // BuyRandomItem.
        if(this == ShopManager.Instance.GetSelectedShopItem() && itemName != "COMING SOON")
        {
            ShopManager.Instance.BuyRandomItem();
        }
    }

    public void SelectItem()
    {
        // "COMING SOON" cards keep their buy UI hidden even when selected.
        if (itemName != "COMING SOON")
        {
            buyButtonImage.gameObject.SetActive(true);
            priceText.gameObject.SetActive(true);
            priceCoinImage.gameObject.SetActive(true);
        }  
    }

    public void UnSelectItem()
    {
        if (itemName != "COMING SOON")
        {
            buyButtonImage.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            priceCoinImage.gameObject.SetActive(false);
        }
    }
}
