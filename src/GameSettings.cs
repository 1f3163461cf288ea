using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class DifficultyLevel
{
    [HideInInspector] //hide in inspector, update each validation
    public string name;

    public int perfectThreshold;
    public CustomizedFireworkPattern[] patterns;

    /// <summary>
    /// Normalises inspector data: rebuilds the name, guarantees at least one pattern, and keeps
    /// perfectThreshold at 1 or more.
    /// </summary>
    internal void Validate (int index)
    {
        //update difficulty name
        name = "Level "+index+" | " + perfectThreshold;

        // An empty array gets one default pattern so GetRandomPattern always has something to
        // pick.
        if (patterns.Length == 0)
        {
            patterns = new CustomizedFireworkPattern[]
            {
                new CustomizedFireworkPattern ()
            };
        }

        for (int i = 0; i < patterns.Length; i++)
        {
            //go deeper and validate patterns each
            patterns[i].Validate ();
        }

        if (perfectThreshold <= 0)
        {
            perfectThreshold = 1;
        }
    }

    internal CustomizedFireworkPattern GetRandomPattern ()
    {
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
        // chosen.
        return patterns[Random.Range(0, patterns.Length)];
    }
}

[System.Serializable]
public class CustomizedFireworkPattern
{
    [HideInInspector] //hide in inspector, update each validation
    public string name;

    public FireworkPattern pattern;
    public int numberOfFireworks;

    public List<FireworkType> fireworkOrder = new List<FireworkType>();

    /// <summary>
    /// Keeps fireworkOrder exactly numberOfFireworks long, e.g. 3 fireworks with order N gives
    /// N,N,N; order N,B,N,B with 2 gives N,B.
    /// </summary>
    internal void Validate ()
    {
        //if customized fireworkpattern not valid, revert to default values!
        if (pattern == FireworkPattern.None || numberOfFireworks <= 0 || fireworkOrder.Count == 0)
        {
            // An invalid pattern collapses to a single firework, keeping the first listed type, or
            // Normal if the list is empty.
            numberOfFireworks = 1;

            if (fireworkOrder.Count > 0)
            {
                fireworkOrder = new List<FireworkType> ()
                {
                    fireworkOrder[0]
                };
            }
            else
            {
                fireworkOrder = new List<FireworkType> ()
                {
                    FireworkType.Normal
                };
            }
        }
        else
        {
            //fill up firework order in case it contains lesser entries than demanded in numberOfFireworks
            while (fireworkOrder.Count < numberOfFireworks)
            {
                fireworkOrder.Add (FireworkType.Normal);
            }

            //strip fireworkOrder in case it contains more entries than demanded in numberOfFireworks
            for (int i = 0; i < fireworkOrder.Count; i++)
            {
                if (i > (numberOfFireworks-1))
                {
                    // Removal shifts later entries down, so i is stepped back to look at the same
                    // index again.
                    fireworkOrder.RemoveAt (i);

                    i--;
                }
            }
        }

        string firstChars = " | ";

        for (int i = 0; i < fireworkOrder.Count; i++)
        {
            //if we got any coins, turn into normal fireworks so that the list is purely filled with fireworks
            if (fireworkOrder[i] == FireworkType.Coin)
            {
                fireworkOrder[i] = FireworkType.Normal;
            }

            if (i != (fireworkOrder.Count - 1))
            {
                // The name suffix uses the first letter of each type, e.g. Normal then Bomb gives
                // " | N-B".
                firstChars += fireworkOrder[i].ToString()[0]+"-";
            }
            else
            {
                firstChars += fireworkOrder[i].ToString()[0];
            }
        }

        //update description/name of this customized firework pattern
        name = pattern.ToString () + " (" + fireworkOrder.Count + ")" + firstChars;
    }
}
