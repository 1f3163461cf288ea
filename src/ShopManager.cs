using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skyline shop. ShopItem.id indexes the skylines; the items of the scroll list show them.
/// Applies the saved skyline before the menu shuffles it, so it runs before UIManager.
/// </summary>
[DefaultExecutionOrder(-50)]
public class ShopManager : MonoBehaviour
{
    public static ShopManager Instance;

    [Header("Shop")]
    public int price;
    public HorizontalScrollSnap scrollSnap;
    public List<ShopItem> skylineShopItems;

    [Header("Skylines")]
    public List<SkylineShopItem> skylines;
    int selectedSkyline;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        selectedSkyline = PlayerPrefs.GetInt("selectedSkyline", 0);

        for (int i = 0; i < skylines.Count; i++)
        {
            skylines[i].id = i;

            if (PlayerPrefs.GetInt("skyline_unlocked_" + i, 0) == 1)
            {
                skylines[i].isLocked = false;
            }
        }
    }

    private void Start()
    {
        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            ShopItem item = skylineShopItems[i];
            SkylineShopItem skyline = skylines[item.id];

            item.itemName = skyline.name;
            item.price = price;
            item.priceText.text = StringUtils.GetFormattedIntToString(price);
            item.thumbnail.sprite = skyline.thumbnail;
            item.isLocked = skyline.isLocked;
            item.CheckLock();
        }

        SelectSkyline(selectedSkyline);
    }

    /// <summary>
    /// The item on the page the list shows; pages are as wide as the content's first child.
    /// </summary>
    internal ShopItem GetSelectedShopItem()
    {
        RectTransform content = scrollSnap.GetComponent<ScrollRect>().content;
        float pageWidth = content.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        int page = Mathf.RoundToInt(-content.anchoredPosition.x / pageWidth);

        return skylineShopItems[(int)Mathf.Clamp(page, 0, skylineShopItems.Count - 1)];
    }

    internal void UpdateSelected()
    {
        ShopItem selected = GetSelectedShopItem();

        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            if (skylineShopItems[i] == selected)
            {
                skylineShopItems[i].SelectItem();
            }
            else
            {
                skylineShopItems[i].UnSelectItem();
            }
        }

        if (!selected.isLocked && selected.itemName != "COMING SOON")
        {
            SelectSkyline(selected.id);
        }
    }

    void SelectSkyline(int id)
    {
        selectedSkyline = id;
        PlayerPrefs.SetInt("selectedSkyline", id);

        UIManager.Instance.SetParallax(skylines[id].parallax);
        UIManager.Instance.SetLogo(skylines[id].logoReplacement);
        ColorManager.Instance.fireworkColors = skylines[id].fireworkColors;
    }

    internal string GetSelectedSkyline()
    {
        return skylines[selectedSkyline].name;
    }

    /// <summary>
    /// The locked or the unlocked skylines, never "COMING SOON".
    /// </summary>
    List<SkylineShopItem> GetSkylines(bool locked)
    {
        List<SkylineShopItem> found = new List<SkylineShopItem>();
        for (int i = 0; i < skylines.Count; i++)
        {
            if (skylines[i].isLocked == locked && skylines[i].name != "COMING SOON")
            {
                found.Add(skylines[i]);
            }
        }
        return found;
    }

    /// <summary>
    /// Pays the price for one random locked skyline, never "COMING SOON", and moves the list to it.
    /// </summary>
    internal void BuyRandomItem()
    {
        List<SkylineShopItem> locked = GetSkylines(true);

        if (GameManager.Instance.coins < price || locked.Count == 0)
            return;

        SkylineShopItem bought = locked[Random.Range(0, locked.Count)];
        bought.isLocked = false;
        PlayerPrefs.SetInt("skyline_unlocked_" + bought.id, 1);

        ShopItem item = skylineShopItems.Find(s => s.id == bought.id);
        item.isLocked = false;
        item.CheckLock();

        GameManager.Instance.IncreaseDecreaseCoins(-price);
        scrollSnap.MoveToPage(skylineShopItems.IndexOf(item));
        UIManager.Instance.SetBuyButton();
    }

    /// <summary>
    /// Picks a random unlocked skyline, another than the current one where there is a choice.
    /// </summary>
    internal void ShuffleSkyline(BackgroundParallax current)
    {
        List<SkylineShopItem> unlocked = GetSkylines(false);

        if (unlocked.Count > 1)
        {
            unlocked.RemoveAll(s => s.parallax == current);
        }

        SelectSkyline(unlocked[Random.Range(0, unlocked.Count)].id);
    }

    /// <summary>
    /// Unlocked items first, then locked ones, "COMING SOON" last, in the list and in the content.
    /// </summary>
    internal void ReorderSkylineItems()
    {
        skylineShopItems.Sort((a, b) => Rank(a) != Rank(b) ? Rank(a) - Rank(b) : a.id - b.id);

        for (int i = 0; i < skylineShopItems.Count; i++)
        {
            skylineShopItems[i].transform.SetSiblingIndex(i);
        }
    }

    static int Rank(ShopItem item)
    {
        return item.itemName == "COMING SOON" ? 2 : item.isLocked ? 1 : 0;
    }

    internal void UpdateSkylineScrollList()
    {
        scrollSnap.MoveToPage(skylineShopItems.FindIndex(s => s.id == selectedSkyline));
    }
}
