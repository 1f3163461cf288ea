/*
 * Singleton holding the current firework palette, which hands out a random palette colour with a
 * chosen alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    public static ColorManager Instance;

    // The selected skyline's colours, handed over by ShopManager.
    internal List<Color> fireworkColors;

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
    }

    internal Color GetRandomColor(float a)
    {
        // Integer Random.Range excludes its maximum, so every index drawn is valid. The list must
        // be set and not empty first.
        Color color = fireworkColors[Random.Range(0, fireworkColors.Count)];
        color.a = a;
        return color;
    }
}
