/*
 * Serializable shop entry for a skyline: sprites, parallax background, lock flag and firework
 * colors. The internal id is not serialized by Unity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SkylineShopItem
{
    public string name;
    internal int id;   
    public Sprite thumbnail;
    public BackgroundParallax parallax;
    public Sprite logoReplacement;
    public bool isLocked;
    public List<Color> fireworkColors;
}
