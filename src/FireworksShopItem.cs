/*
 * Serializable shop entry holding a firework's name, sprite, color and lock flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class FireworksShopItem
{
    public string name;
    public Sprite thumbnail;
    public Color fireworkColor;
    public bool isLocked;
}
