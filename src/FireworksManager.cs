/*
 * Spawns and paces the fireworks the player shoots at, and adjusts difficulty as the match goes
 * on. While the game is in GameState.Playing, Update counts spawnTimer down and spawns a pattern
 * when it runs out. FixedUpdate also spawns early whenever no live non-bomb firework is left.
 * Patterns come from the DifficultyLevel table around the current diffLevel, and each pattern
 * lengthens spawnTimer by its own stagger. LevelUp starts a sequence that holds back new spawns
 * until the screen is clear, plays the level-up effects and raises the difficulty. Fireworks,
 * indicator images and score labels all come from object pools and are handed back to them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class FireworksManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set by the first instance to run Awake; any later instance destroys its
    /// GameObject.
    /// </summary>
    public static FireworksManager Instance;

    [Header("Difficulty Levels")]
    public DifficultyLevel[] levels;
    /// <summary>
    /// Current difficulty, starting at 0. It has no upper bound and can pass levels.Length, where
    /// threshold and pattern rules switch to their past-the-table forms.
    /// </summary>
    internal int diffLevel;
    /// <summary>
    /// Best difficulty ever reached, loaded from and saved to PlayerPrefs under "highestDiffLevel";
    /// Retry does not reset it.
    /// </summary>
    int highestDiffLevel;
    /// <summary>
    /// Best difficulty reached in the current match, reset to 0 by Awake and Retry.
    /// </summary>
    internal int matchHighestDiffLevel;
    /// <summary>
    /// Perfect hits in the current window, raised by PerfectHit and cleared whenever
    /// UpdatePerfectHitTimer resolves the window.
    /// </summary>
    int perfectHitCounter;
    /// <summary>
    /// Cached result of GetPerfectHitThreshold for the current diffLevel; it is recomputed on every
    /// difficulty change.
    /// </summary>
    int perfectHitThreshold;

    /// <summary>
    /// timeBetweenSpawns is the base wait between spawns; each spawn resets spawnTimer to it before
    /// the pattern code adds its own extensions.
    /// </summary>
    [Space]
    [Header("Spawning")]
    public float timeBetweenSpawns;
    /// <summary>
    /// Seconds until the next regular spawn. SpawnFireWorkPattern adds to it per firework, and at
    /// high difficulty it subtracts from it.
    /// </summary>
    float spawnTimer;

    FireworkPattern lastPattern;
    /// <summary>
    /// Pattern kind picked last time; GetPossiblePatterns leaves it out of the next draw so one
    /// kind is not picked twice in a row.
    /// </summary>
    FireworkPattern prevPattern;

    public ParticleSystem levelUpParticleEffect;

    [Header("Colors for fireworks")]
    public Color[] bulletColors;
    public Color[] textColors;
    public Gradient[] bulletGradients;
    public Sprite[] perfectHitSprites;

    /// <summary>
    /// rewardingWords feeds GetRandomRewardingWord and must hold at least one entry.
    /// </summary>
    [Space]
    [Header("Rewarding words for explosions")]
    public List<string> rewardingWords;

    /// <summary>
    /// horizontalSpacing is the half-width of the line rows: fireworks are spread evenly from
    /// -horizontalSpacing to +horizontalSpacing.
    /// </summary>
    [Space]
    [Header("Patterns")]

    [Header("Horizontal Pattern")]
    public float horizontalSpacing;

    /// <summary>
    /// Half-width of the Shape_Wave row, used like horizontalSpacing.
    /// </summary>
    [Header("Wave Pattern")]
    public float waveSpacing;

    /// <summary>
    /// Range of the first Fire argument across a Fan: it runs from -fanSpread to +fanSpread.
    /// </summary>
    [Header("Fan Pattern")]
    public float fanSpread;

    /// <summary>
    /// Each spawned firework takes one object from fireworkPool and one indicator from
    /// indicatorPool; ReturnFireWork gives both back together.
    /// </summary>
    [Header("Object pools")]
    public ObjectPool fireworkPool;
    public ObjectPool indicatorPool;
    public ObjectPool labelPool;

    [Header("Debug")]
    public bool debug;
    public Text debugLabel;
    /// <summary>
    /// Length of the perfect-hit window in seconds; UpdatePerfectHitTimer resets it to 30 after
    /// each resolution.
    /// </summary>
    float perfectHitTimer = 30f;
    /// <summary>
    /// Throttle for the empty-screen spawn in FixedUpdate; UpdateSpawnTimer counts it down and
    /// FixedUpdate sets it to 0.5 s after each such spawn.
    /// </summary>
    float activeFireworkCheckTimer;
    /// <summary>
    /// While true, regular spawns stop and UpdateSpawnTimer runs the level-up sequence instead.
    /// </summary>
    bool levelUp;
    /// <summary>
    /// levelUpTimerBefore is the delay before the level-up effects fire, and levelUpTimerAfter is
    /// the delay before spawning resumes. Both count down together only while no active firework is
    /// left, and are restored to 1.4 and 2.4 when the sequence ends.
    /// </summary>
    float levelUpTimerBefore = 1.4f;
    float levelUpTimerAfter = 2.4f;
    /// <summary>
    /// Guards the level-up effects so they run once per sequence even though the "before" timer
    /// stays at or below zero for several frames.
    /// </summary>
    bool spawnedLevelUpFirework;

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

        // The first spawn waits one full interval after Awake.
        spawnTimer = timeBetweenSpawns;
        highestDiffLevel = PlayerPrefs.GetInt("highestDiffLevel", 0);
        // diffLevel is 0 here, so this reads levels[0].perfectThreshold.
        perfectHitThreshold = GetPerfectHitThreshold(); 
        matchHighestDiffLevel = 0;
    }

    /// <summary>
    /// Resets the per-match state for a new attempt: difficulty, spawn countdown, perfect-hit
    /// counting and any level-up sequence in progress. highestDiffLevel is left alone because it is
    /// the saved all-time best.
    /// </summary>
    internal void Retry()
    {
        diffLevel = 0;
        matchHighestDiffLevel = 0;
        spawnTimer = timeBetweenSpawns;
        perfectHitCounter = 0;
        perfectHitThreshold = GetPerfectHitThreshold();
        levelUp = false;
        spawnedLevelUpFirework = false;
        levelUpTimerBefore = 1.4f;
        levelUpTimerAfter = 2.4f;
    }

    /// <summary>
    /// Editor hook run when inspector values change; each level gets its own index so it can check
    /// itself against its position in the table.
    /// </summary>
    private void OnValidate()
    {
        for(int i = 0; i < levels.Length; i++)
        {
            levels[i].Validate(i);
        }
    }

    private void Update()
    {
        // Spawning and level-up timing are frozen in every state except Playing.
        if (GameManager.Instance.currentState != GameState.Playing)
            return;
        UpdateSpawnTimer();
        
        // Debug overlay, written only when a label is assigned; the timers are rounded to whole
        // seconds for display.
        if (debugLabel != null)
            debugLabel.text = " DiffLevel: " + diffLevel + "\n HighestDiffLevel: " + highestDiffLevel + "\n TimeForNextFirework: " + Mathf.RoundToInt(spawnTimer) + "\n Perfect hit threshold: " + perfectHitThreshold + "\n PerfectHits: " + perfectHitCounter + "\n PerfectHitTimer: " + Mathf.RoundToInt(perfectHitTimer);
    }

    /// <summary>
    /// Resolves a 30-second window of perfect hits. When the window expires, difficulty rises if
    /// the hits exceeded the threshold and falls otherwise. Before it expires, reaching the
    /// threshold raises difficulty at once and starts a fresh window. For example, with a threshold
    /// of 5, the fifth hit inside the window raises it immediately, but a window that ends with
    /// exactly 5 hits counted lowers it.
    /// </summary>
    void UpdatePerfectHitTimer()
    {
        perfectHitTimer -= Time.deltaTime;

        if (perfectHitTimer <= 0f)
        {
            if (perfectHitCounter > perfectHitThreshold)
            {
                IncreaseDifficulty();
            }
            else
            {
                DecreaseDifficulty();
            }
            perfectHitCounter = 0;
            perfectHitTimer = 30f;
        }
        else if(perfectHitCounter >= perfectHitThreshold && perfectHitTimer > 0f)
        {
            IncreaseDifficulty();
            perfectHitCounter = 0;
            perfectHitTimer = 30f;
        }
    } 

    /// <summary>
    /// Number of perfect hits needed to rise from diffLevel. Inside the table it is the level's own
    /// perfectThreshold. Past the table it adds one per level beyond the last entry, and from 50 on
    /// it adds another 2 per level. Example with 10 levels and a last threshold of 8: diffLevel 15
    /// gives 8 + (15 - 9) = 14, and diffLevel 55 gives 8 + 46 + (5 * 2) = 64.
    /// </summary>
    internal int GetPerfectHitThreshold()
    {
        int hits;
        if (diffLevel < levels.Length)
        {
            hits = levels[diffLevel].perfectThreshold;
        }
        else if (diffLevel < 50)
        {
            hits = levels[levels.Length - 1].perfectThreshold + (diffLevel - (levels.Length - 1));
        }
        else
        {
            hits = levels[levels.Length - 1].perfectThreshold + (diffLevel - (levels.Length - 1)) + (diffLevel - 50) * 2;
        }
        return hits;
    }

    /// <summary>
    /// Counts down both spawn timers each frame. When not levelling up, it spawns once spawnTimer
    /// reaches zero. During a level-up it does nothing until CheckActiveFireworks reports the
    /// screen clear, then runs the two level-up timers.
    /// </summary>
    void UpdateSpawnTimer()
    {
        spawnTimer -= Time.deltaTime;
        activeFireworkCheckTimer -= Time.deltaTime;
        if (!levelUp && spawnTimer <= 0f)
        {
            // The timer is reset before SpawnFirework so the pattern's per-firework extensions add
            // to the fresh interval rather than being overwritten.
            spawnTimer = timeBetweenSpawns;
            SpawnFirework();
        }
        else if (levelUp && !CheckActiveFireworks())
        {
            levelUpTimerBefore -= Time.deltaTime;
            levelUpTimerAfter -= Time.deltaTime;
            // After 1.4 s of clear screen: plays the effects, sound and haptics once and raises
            // the difficulty through LevelUpFireworkExploded. The random clip suffix is 1 to 3,
            // since Random.Range with ints excludes the upper bound.
            if(levelUpTimerBefore <= 0f && !spawnedLevelUpFirework)
            {
                levelUpParticleEffect.Play();
                SoundManager.Instance.PlaySFX("firework_" + Random.Range(1,4), true);
                UIManager.Instance.ShowLevelUpText();
                UIManager.Instance.LightUpSkyline(0.1f);
                VibrationsManager.Instance.Vibrate(HapticTypes.HeavyImpact);
                spawnedLevelUpFirework = true;
                LevelUpFireworkExploded();
                UIManager.Instance.ShakeSkyline(0.12f, 30f,10,90);
            }
            // Once 2.4 s have passed on the same clock (about 1 s after the effects), the timers
            // go back to their start values and normal spawning resumes on the next frame.
            if (levelUpTimerAfter <= 0f)
            {
                levelUpTimerAfter = 2.4f;
                levelUpTimerBefore = 1.4f;
                levelUp = false;
                spawnedLevelUpFirework = false;
            }
        }
    }

    /// <summary>
    /// Refills an empty screen without waiting for spawnTimer. When nothing countable is active, it
    /// spawns at most once every 0.5 s and restarts the regular countdown so the two paths do not
    /// spawn back to back.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameManager.Instance.currentState != GameState.Playing)
            return;
        bool activeFireworks = CheckActiveFireworks();
        if (!levelUp && !activeFireworks && activeFireworkCheckTimer <= 0f)
        {
            activeFireworkCheckTimer = 0.5f;
            spawnTimer = timeBetweenSpawns;
            SpawnFirework();
        }
    }

    /// <summary>
    /// Only raises the flag; UpdateSpawnTimer carries out the rest of the sequence over the
    /// following frames.
    /// </summary>
    public void LevelUp()
    {
        Debug.Log("Level up!");
        levelUp = true;
    }
    
    /// <summary>
    /// Raises the difficulty first, so GameManager.SetThreshold runs after diffLevel has already
    /// increased.
    /// </summary>
    internal void LevelUpFireworkExploded()
    {
        IncreaseDifficulty();
        GameManager.Instance.SetThreshold();
    }

    /// <summary>
    /// Increments diffLevel with no cap, refreshes the cached threshold, and updates the match best
    /// and the saved all-time best when they are exceeded. The all-time best is written to
    /// PlayerPrefs on each new record.
    /// </summary>
    public void IncreaseDifficulty()
    {
        diffLevel++;
        perfectHitThreshold = GetPerfectHitThreshold();

        if(diffLevel > matchHighestDiffLevel)
        {
            matchHighestDiffLevel = diffLevel;
        }

        if(diffLevel > highestDiffLevel)
        {
            highestDiffLevel = diffLevel;
            PlayerPrefs.SetInt("highestDiffLevel", highestDiffLevel);
        }
    }

    /// <summary>
    /// Lowers the difficulty by one, stopping at 0, and refreshes the threshold only when it
    /// actually changed.
    /// </summary>
    public void DecreaseDifficulty()
    {
        if(diffLevel > 0)
        {
            diffLevel--;
            perfectHitThreshold = GetPerfectHitThreshold();
        }
    }

    private void SpawnFirework()
    {
        //Set firework pattern here based on difficulty...
        List<CustomizedFireworkPattern> possiblePatterns = GetPossiblePatterns();
        // GetPossiblePatterns returns only entries of one pattern kind, so this draw picks among
        // that kind's firework orders. An entry listed in more than one window level is more
        // likely to be picked.
        int rand = Random.Range(0, possiblePatterns.Count);
        
        CustomizedFireworkPattern pattern = possiblePatterns[rand];

        // A Random kind means a lone firework built from the entry's first type; every other kind
        // launches the whole fireworkOrder as a formation.
        if(pattern.pattern != FireworkPattern.Random)
        {
            SpawnFireWorkPattern(pattern.pattern, pattern.fireworkOrder, 17.5f);
        }
        else
        {
            SpawnSingleFirework(pattern.fireworkOrder[0]);
        }
        
        lastPattern = pattern.pattern;
        
    }

    /// <summary>
    /// Takes a firework and an indicator from the pools and launches them from y = -12 according to
    /// the game state. In Playing, a LevelUp firework goes straight up from the centre at double
    /// scale, and any other firework gets a random x within ±2.5 and random Fire values. In
    /// Tutorial it always launches from the centre with fixed values. In any other state it is
    /// taken from the pool but neither placed nor fired.
    /// </summary>
    internal GameObject SpawnSingleFirework(FireworkType type, float delay = 0f)
    {
        GameObject fireworkObject = fireworkPool.GetObject();
        GameObject indicator = indicatorPool.GetObject();
        Firework f = fireworkObject.GetComponent<Firework>();
        f.myIndicator = indicator.GetComponent<Image>();

        f.type = type;
        if(type == FireworkType.Random)
        {
            // A Random type becomes a Coin when the roll is above 80 (about one in five) and
            // otherwise a Normal firework.
            f.type = Random.Range(0f, 100f) > 80f ? FireworkType.Coin : FireworkType.Normal;
        }
        if (GameManager.Instance.currentState == GameState.Playing)
        {
            if(type == FireworkType.LevelUp)
            {
                f.transform.position = new Vector2(0f, -12f);
                f.Fire(0f, 15.5f, delay);
                f.transform.localScale = Vector3.one * 2f;
            }
            else
            {
                f.transform.position = new Vector2(Random.Range(-2.5f, 2.5f), -12f);
                f.Fire(Random.Range(-1.25f, 1.25f), Random.Range(15f, 18f), delay);
            }
        }
        else if (GameManager.Instance.currentState == GameState.Tutorial)
        {
            f.transform.position = new Vector2(0f, -12f);
            f.Fire(0f, 16.5f, delay);
        }
        return fireworkObject;
    }

    /// <summary>
    /// Launches one firework per entry of toSpawn in the chosen formation. Each branch sets the
    /// start position, the Fire arguments and how much spawnTimer grows, so longer formations delay
    /// the next regular spawn. The fixed-position formations index a table by i, so toSpawn may
    /// hold no more entries than that table.
    /// </summary>
    internal void SpawnFireWorkPattern(FireworkPattern pattern, List<FireworkType> toSpawn, float maxVel = 17.5f)
    {
        // A coin flip: when it lands on 0, delay grows by 0.2 s per firework, but only the Fan
        // branch passes delay on to Fire.
        int rand = Random.Range(0, 2);
        float delay = 0f;

        float randomSpawnDelay = Random.Range(0.15f, 0.4f);
        int count = Random.Range(4, 8);
        if (toSpawn != null)
        {
            count = toSpawn.Count;
        }
        int incr = 0;
        // incr and incr2 drive the Shape_V values. Starting incr2 at -1 for even counts makes the
        // two middle fireworks share the deepest value.
        int incr2 = count % 2 == 0 ? -1 : 0;
        // Small random offset added to most launch speeds so repeated patterns differ slightly;
        // the tutorial turns it off.
        float vel = Random.Range(-0.8f, 0.8f);
        if(GameManager.Instance.currentState == GameState.Tutorial)
        {
            vel = 0f;
        }
        for (int i = 0; i < count; i++)
        {
            GameObject fireworkObject = fireworkPool.GetObject();
            GameObject indicator = indicatorPool.GetObject();
            Firework f = fireworkObject.GetComponent<Firework>();
            f.type = toSpawn[i];
            // A Random type becomes a Coin about 20% of the time and otherwise a Normal firework.
            if(f.type == FireworkType.Random)
            {
                if(Random.Range(0f, 100f) > 80f)
                {
                    f.type = FireworkType.Coin;
                }
                else
                {
                    f.type = FireworkType.Normal;
                }
            }
            if (rand == 0)
            {
                delay = 0.2f * i;
            }
            float xPos = 0f;
            float yPos = -12f;

            if (pattern == FireworkPattern.Shape_A)
            {
                // Even spread across the row: with horizontalSpacing 3 and count 4, x is -3, -1,
                // 1, 3. The second Fire argument peaks in the middle: with count 5 and maxVel 17.5
                // it runs 15.5, 16.5, 17.5, 16.5, 15.5.
                xPos = -horizontalSpacing + i * (horizontalSpacing * 2 / (count - 1));
                f.Fire(0f, maxVel - Mathf.Abs(i - (count - 1) / 2f) + vel, 0f);
                f.transform.position = new Vector2(xPos, yPos);
                // Each firework adds 0.05 * i, so five fireworks add 0.05 * (0+1+2+3+4) = 0.5 s in
                // total.
                spawnTimer += 0.05f * i;
            }
            else if (pattern == FireworkPattern.Shape_V)
            {
                int val;
                // Mirrors Shape_A. With count 5 the first three take val 1, 2, 3 and the last two
                // take 3-1 = 2 and 3-2 = 1, giving values of maxVel minus 1, 2, 3, 2, 1, lowest in
                // the middle. With count 4 (incr2 starting at -1) val runs 1, 2, 2, 1.
                if(i >= Mathf.CeilToInt(count / 2f))
                {
                    val = incr - (incr2 += 1);
                }
                else
                {
                    val = incr += 1;
                }

                xPos = -horizontalSpacing + i * (horizontalSpacing * 2 / (count - 1));
                f.Fire(0f, maxVel - val + vel, 0f);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.05f * i;
            }
            else if (pattern == FireworkPattern.Fan)
            {
                // Every Fan firework starts at the centre and differs in its first Fire argument,
                // spread evenly from -fanSpread to +fanSpread, with the middle ones given the
                // highest second argument.
                float xDir = -fanSpread + i * (fanSpread * 2 / (count - 1));
                f.Fire(xDir, maxVel - Mathf.Abs(i - (count - 1) / 2f) + vel, delay);
                f.transform.position = new Vector2(0f, -12f);
                spawnTimer += 0.11f * i;
            }
            else if (pattern == FireworkPattern.DiagonalLeft)
            {
                xPos = -horizontalSpacing + i * (horizontalSpacing * 2 / (count - 1));
                // The second Fire argument drops by 1 per position, highest at the left end.
                f.Fire(0f, maxVel - i + vel, 0f);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.045f * i;
            }
            else if (pattern == FireworkPattern.DiagonalRight)
            {
                xPos = -horizontalSpacing + i * (horizontalSpacing * 2 / (count - 1));
                // |i - (count - 1)| is count - 1 - i, so the value rises toward the right end,
                // mirroring DiagonalLeft.
                f.Fire(0f, maxVel - Mathf.Abs(i - (count - 1)) + vel, 0f);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.06f * i;
            }
            else if (pattern == FireworkPattern.Horizontal)
            {
                xPos = -horizontalSpacing + i * (horizontalSpacing * 2 / (count - 1));
                f.Fire(0f, 16.5f + vel, 0f);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.07f * i;
            }
            else if (pattern == FireworkPattern.Burst)
            {
                f.transform.position = new Vector2(Random.Range(-2.5f, 2.5f), -12f);
                // Spread over time rather than space: random position and values like
                // SpawnSingleFirework, with each firework 0.2 s after the previous one.
                f.Fire(Random.Range(-1.25f, 1.25f), Random.Range(14f, maxVel), i * 0.2f);
                spawnTimer += 0.2f * i;
            }
            else if(pattern == FireworkPattern.Shape_S)
            {
                // x follows a sine of the index scaled by 8/count; the -8/count shift makes the
                // first firework sample sin(-8/count). Launch values drop by 0.66 per firework and
                // each firework is staggered by 0.15 s.
                xPos = Mathf.Sin((8f / count) * i - 8f / count) * -2f;
                f.Fire(0f, maxVel - (i * 0.66f), 0.15f * i);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.05f * i;
            }
            else if (pattern == FireworkPattern.Shape_Reverse_S)
            {
                // Uses sin(i) directly, without the count scaling used by Shape_S, with the
                // opposite sign.
                xPos = Mathf.Sin(i) * 2f;
                f.Fire(0f,maxVel - (i * 0.66f), 0.15f * i);
                f.transform.position = new Vector2(xPos, yPos);
                spawnTimer += 0.05f * i;
            }
            else if(pattern == FireworkPattern.Shape_Wave)
            {
                xPos = -waveSpacing + i * (waveSpacing * 2 / (count - 1));
                f.Fire(0f, 16.5f + vel, i * 0.05f);
                // Along with the even spread in x, the start height is offset by sin(8/count * i)
                // - 8/count, so the row starts on a curve below y = -12.
                f.transform.position = new Vector2(xPos, yPos + Mathf.Sin(8f / count * i) - (8f / count));
                spawnTimer += 0.065f * i;
            }
            else if (pattern == FireworkPattern.Circle_6)
            {
                // Fixed start points for a six-point ring around (0, -12); every firework gets the
                // same launch value, so the ring keeps its shape as it rises.
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(0f, -10f));
                positions.Add(new Vector2(2f, -11f));
                positions.Add(new Vector2(2f, -13f));
                positions.Add(new Vector2(0f, -14f));
                positions.Add(new Vector2(-2f, -13f));
                positions.Add(new Vector2(-2f, -11f));
                f.Fire(0f, 16.5f + vel, 0f);
                f.transform.position = positions[i];
                spawnTimer += 0.05f * i;
            }
            else if (pattern == FireworkPattern.Circle_8)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(0f, -10f));
                positions.Add(new Vector2(2f, -11f));
                positions.Add(new Vector2(3f, -13f));
                positions.Add(new Vector2(2f, -15f));
                positions.Add(new Vector2(0f, -16f));
                positions.Add(new Vector2(-2f, -15f));
                positions.Add(new Vector2(-3f, -13f));
                positions.Add(new Vector2(-2f, -11f));
                f.Fire(0f, 16.5f + vel, 0f);
                f.transform.position = positions[i];
                spawnTimer += 0.05f * i;
            }
            else if (pattern == FireworkPattern.Spiral_8)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(2f, -12f));
                positions.Add(new Vector2(2f, -14f));
                positions.Add(new Vector2(0f, -15f));
                positions.Add(new Vector2(-3f, -13f));
                positions.Add(new Vector2(-4f, -10f));
                positions.Add(new Vector2(-2f, -7f));
                positions.Add(new Vector2(2f, -6f));
                // Positions wind outward from the bottom; the lower launch value of 14 sets this
                // pattern apart from the ring patterns.
                f.Fire(0f, 14f + vel, 0f);
                f.transform.position = positions[i];
                spawnTimer += 0.05f * i;
            }
            else if(pattern == FireworkPattern.Show_5)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-4f, -14f));
                positions.Add(new Vector2(4f, -14f));
                positions.Add(new Vector2(-2f, -14f));
                positions.Add(new Vector2(2f, -14f));
                positions.Add(new Vector2(0f, -14f));
                // Launched from the bottom row one by one: each firework waits 0.5 s more and gets
                // 0.5 more launch value than the one before. spawnTimer grows by a flat 0.6 per
                // firework, so five fireworks add 3 s.
                f.Fire(0f, 16f + (i * 0.5f) + vel, i * 0.5f);
                f.transform.position = positions[i];
                spawnTimer += 0.6f;
            }
            else if (pattern == FireworkPattern.Show_9)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-3f, -14f));
                positions.Add(new Vector2(0f, -14f));
                positions.Add(new Vector2(3f, -14f));
                positions.Add(new Vector2(-2f, -14f));
                positions.Add(new Vector2(1f, -14f));
                positions.Add(new Vector2(4f, -14f));
                positions.Add(new Vector2(-4f, -14f));
                positions.Add(new Vector2(-1f, -14f));
                positions.Add(new Vector2(2f, -14f));
                // Nine fireworks along one row in an interleaved order, each 0.5 s after the last,
                // with 0.6 s added to spawnTimer per firework (5.4 s for all nine).
                f.Fire(0f, 16f + vel, i * 0.5f);
                f.transform.position = positions[i];
                spawnTimer += 0.6f;
            }
            else if(pattern == FireworkPattern.Lightning_7)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(0f, -9f));
                positions.Add(new Vector2(2f, -11f));
                positions.Add(new Vector2(3f, -13f));
                positions.Add(new Vector2(0f, -13f));
                positions.Add(new Vector2(-3f, -13f));
                positions.Add(new Vector2(-2f, -15f));
                positions.Add(new Vector2(0f, -17f));
                // Unlike most branches, the launch value here takes no random offset.
                f.Fire(0f, 16.5f, i * 0.1f);
                f.transform.position = positions[i];
                spawnTimer += 0.2f * i;
            }
            else if (pattern == FireworkPattern.Diagonal_Flipped_6)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(3f, -11f));
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(-3f, -11f));
                positions.Add(new Vector2(3f, -11f));
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(-3f, -11f));
                // The three columns repeat twice from right to left; each firework gets one less
                // launch value and 0.3 s more delay than the one before.
                f.Fire(0f, 17f - i + vel, i * 0.3f);
                f.transform.position = positions[i];
                spawnTimer += 0.12f * i;
            }
            else if (pattern == FireworkPattern.Diagonal_Flipped_9)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(-3f, -12f));
                f.Fire(0f, 18f - i + vel, i * 0.3f);
                f.transform.position = positions[i];
                spawnTimer += 0.12f * i;
            }
            else if (pattern == FireworkPattern.Diagonal_6)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-3f, -11f));
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(3f, -11f));
                positions.Add(new Vector2(-3f, -11f));
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(3f, -11f));
                // Mirror of Diagonal_Flipped_6: the columns run left to right.
                f.Fire(0f, 17f - i + vel, i * 0.3f);
                f.transform.position = positions[i];
                spawnTimer += 0.12f * i;
            }
            else if (pattern == FireworkPattern.Diagonal_9)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(0f, -12f));
                positions.Add(new Vector2(3f, -12f));
                f.Fire(0f, 18f - i, i * 0.3f);
                f.transform.position = positions[i];
                spawnTimer += 0.12f * i;
            }
            else if (pattern == FireworkPattern.Low_High_6)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-3f, -12f));
                positions.Add(new Vector2(0f, -11f));
                positions.Add(new Vector2(3f, -12f));
                positions.Add(new Vector2(-3f, -13f));
                positions.Add(new Vector2(0f, -13f));
                positions.Add(new Vector2(3f, -13f));

                // The first three fire at once with the higher value; the last three wait 1 s and
                // use a lower one.
                if (i > 2)
                {
                    f.Fire(0f, 15f + vel, 1f);
                }
                else
                {
                    f.Fire(0f, 17f + vel, 0f);
                }

                f.transform.position = positions[i];
                spawnTimer += 0.06f * i;
            }
            else if (pattern == FireworkPattern.Show_Rotated_6)
            {
                List<Vector2> positions = new List<Vector2>();
                positions.Add(new Vector2(-4f, -14f));
                positions.Add(new Vector2(4f, -14f));
                positions.Add(new Vector2(-4f, -14f));
                positions.Add(new Vector2(4f, -14f));
                positions.Add(new Vector2(-4f, -14f));
                positions.Add(new Vector2(4f, -14f));

                // Fireworks alternate between the two sides, and each gets a first Fire argument
                // of the opposite sign to its x position; launch value and delay both grow by 0.5
                // per firework.
                if(positions[i].x > 0)
                {
                    f.Fire(-1.25f, 16f + (i * 0.5f) + vel, i * 0.5f);
                }
                else
                {
                    f.Fire(1.25f, 16f + (i * 0.5f) + vel, i * 0.5f);
                }
                f.transform.position = positions[i];
                spawnTimer += 0.5f;
            }
            f.myIndicator = indicator.GetComponent<Image>();
        }
        // Above difficulty 10 the next spawn comes sooner by 0.05 s per level past the table,
        // capped at 1 s. With 10 levels, diffLevel 14 removes 0.2 s and diffLevel 40 or higher
        // removes 1 s. If the table is longer than diffLevel, the value is negative and the wait
        // grows instead.
        if(diffLevel > 10)
        {
            float val = (diffLevel - levels.Length) * 0.05f;
            if(val > 1f)
            {
                val = 1f;
            }
            spawnTimer -= val;
        }
    }

    /// <summary>
    /// Gathers the distinct pattern kinds from a window of levels: inside the table it uses
    /// diffLevel and the two levels below it (diffLevel 5 uses levels 3 to 5, diffLevel 1 uses 0
    /// and 1); past the table it uses every level. One kind is drawn at random, skipping the
    /// previous kind when more than one exists. The method then returns every entry of that kind
    /// from the same window. At least one pattern must exist in the window.
    /// </summary>
    List<CustomizedFireworkPattern> GetPossiblePatterns()
    {
        List<FireworkPattern> patterns = new List<FireworkPattern>();

        for(int i = 0; i < levels.Length; i++)
        {
            if(diffLevel >= levels.Length || (i <= diffLevel && i >= diffLevel - 2 && diffLevel < levels.Length))
            {
                CustomizedFireworkPattern[] customPattern = levels[i].patterns;
                for(int u = 0; u < customPattern.Length; u++)
                {
                    FireworkPattern p = customPattern[u].pattern;
                    if (!patterns.Contains(p))
                    {
                        patterns.Add(p);
                    }
                }
            }
        }
        // Removing prevPattern only when another kind remains means a single-kind window can still
        // repeat its kind.
        if(patterns.Count > 1)
            patterns.Remove(prevPattern);
        FireworkPattern toTake = patterns[Random.Range(0,patterns.Count)];
        prevPattern = toTake;
        
        List<CustomizedFireworkPattern> toReturn = new List<CustomizedFireworkPattern>();
        // The second pass uses the same window test as the first, so the chosen kind is sure to
        // produce at least one entry.
        for (int i = 0; i < levels.Length; i++)
        {
            if(diffLevel >= levels.Length || (i <= diffLevel && i >= diffLevel - 2 && diffLevel < levels.Length))
            {
                CustomizedFireworkPattern[] customPattern = levels[i].patterns;
                for (int u = 0; u < customPattern.Length; u++)
                {
                    if (customPattern[u].pattern == toTake)
                    {
                        toReturn.Add(customPattern[u]);
                    }
                }
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Returns a firework and its indicator together after returnAfter seconds, using a coroutine
    /// on this manager.
    /// </summary>
    internal void ReturnFireWork(GameObject f, GameObject i, float returnAfter = 0f)
    {
        StartCoroutine(ReturnFireWorkDelayed(f, i, returnAfter));
    }

    /// <summary>
    /// Takes the count before the loop, then starts each active firework's own ReturnFirework
    /// coroutine on this manager with no delay.
    /// </summary>
    internal void ClearAllFireworks()
    {
        int count = fireworkPool.activePool.Count;
        for (int i = 0; i < count; i++)
        {
            StartCoroutine(fireworkPool.activePool[i].GetComponent<Firework>().ReturnFirework(0f));
        }
    }

    /// <summary>
    /// The indicator goes back to its pool first, then the firework.
    /// </summary>
    IEnumerator ReturnFireWorkDelayed(GameObject f, GameObject i, float returnAfter)
    {
        yield return new WaitForSeconds(returnAfter);
        indicatorPool.ReturnToPool(i);
        fireworkPool.ReturnToPool(f);
    }

    /// <summary>
    /// Reports whether any pooled firework is still in the scene, not marked removed and not a
    /// Bomb. Bombs are ignored so they neither block the level-up sequence nor stop FixedUpdate
    /// from refilling the screen.
    /// </summary>
    internal bool CheckActiveFireworks()
    {
        List<GameObject> activePool = fireworkPool.activePool;
        for(int i = activePool.Count - 1; i >= 0; i--)
        {
            Firework f = activePool[i].GetComponent<Firework>();
            if(activePool[i].activeInHierarchy && !f.removed && f.type != FireworkType.Bomb)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks uniformly from rewardingWords; the integer Random.Range excludes Count, so every index
    /// is valid as long as the list is not empty.
    /// </summary>
    internal string GetRandomRewardingWord()
    {
        return rewardingWords[Random.Range(0,rewardingWords.Count)];
    }

    /// <summary>
    /// Only counts the hit; UpdatePerfectHitTimer decides what the count means for difficulty.
    /// </summary>
    internal void PerfectHit()
    {
        perfectHitCounter++;
    }

    /// <summary>
    /// Takes a label from labelPool, places it and sets its text and colour before showing it.
    /// </summary>
    internal void SpawnLabel(string text, Vector3 position, Color color, bool labelStatic = false)
    {
        GameObject scoreLabel = labelPool.GetObject();
        // Scale is reset because the pooled object may come back with whatever scale it had when
        // it was returned.
        scoreLabel.transform.localScale = Vector3.one;
        scoreLabel.transform.position = position;
        scoreLabel.GetComponent<ScoreLabel>().SetText(text+"", color);
        // ReturnLabel is passed as the callback so the label goes back to labelPool when it
        // finishes.
        scoreLabel.GetComponent<ScoreLabel>().ShowLabel(ReturnLabel, labelStatic);
    }

    /// <summary>
    /// Callback given to ShowLabel that hands the finished label's GameObject back to labelPool.
    /// </summary>
    void ReturnLabel(ScoreLabel label)
    {
        labelPool.ReturnToPool(label.gameObject);
    }
}
