/*
 * Moves one pooled firework from launch to explosion or loss. Fire resets its visuals, then after
 * an optional delay makes the Rigidbody2D Dynamic with a start velocity. While the body is
 * Dynamic, Update scores the shot by its vertical speed, fades the indicator and perfect-hit
 * marker near the apex, and turns the sprite along its velocity. Explode turns those points into
 * score, coins, progression or a bomb penalty, spawns a label and particles, and schedules
 * ReturnFirework, which hands the object back to FireworksManager. The removed flag keeps a flight
 * from being returned twice.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

[RequireComponent (typeof(Rigidbody2D))]
public class Firework : MonoBehaviour 
{
	/// <summary>
	/// Cast to int to index bulletColors, bulletGradients, perfectHitSprites and textColors in
	/// FireworksManager, so those arrays follow the enum order.
	/// </summary>
	public FireworkType type;

	private Rigidbody2D myRigidbody;
	private CircleCollider2D myCircleCollider2D;
	private SpriteRenderer mySpriteRenderer;

    /// <summary>
    /// True from InitFirework until Update first sees a negative y velocity; the life penalty
    /// applies only once it is false.
    /// </summary>
    bool movingUp;

	private float yVelocity;
	[Range (-1f, 1f)]
	private float xDirection;

	public int maxPoints;
	private float points;

    bool reducedPoints;

	//---visuals---//

	internal Image myIndicator;

    [Header ("Perfect hit container")]
    public SpriteRenderer perfectHitSpriteRenderer;
    public GameObject perfectHitContainer;

	[Header ("Particles")]
    public GameObject fireworks;
    public GameObject fireworksFail;

    public ParticleSystem flash;
    public ParticleSystem shockwave;
    public ParticleSystem shockwave_in;
    public ParticleSystem smoke;

    public ParticleSystem expl1;
    public ParticleSystem expl2;
    public ParticleSystem expl3;

    public ParticleSystem trailParticles;

    public TrailRenderer trail;

	//---------//

	void Awake ()
	{
		myRigidbody = GetComponent<Rigidbody2D> ();
		// Kinematic keeps it still until FireRoutine makes it Dynamic; Update's scoring and
		// visuals run only while it is Dynamic.
		myRigidbody.bodyType = RigidbodyType2D.Kinematic;

		myCircleCollider2D = GetComponent<CircleCollider2D>();

		mySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	/// <summary>
	/// Set once a return is scheduled, so Update and Explode start ReturnFirework only once per
	/// flight.
	/// </summary>
	internal bool removed;

	void OnEnable ()
	{
		removed = false;
	}

	void InitFirework ()
	{
		myCircleCollider2D.radius = type != FireworkType.Bomb ? 1.3f : 1.15f;

		var main = trailParticles.main;

		main.startColor = FireworksManager.Instance.bulletColors[(int)type];
		mySpriteRenderer.color = FireworksManager.Instance.bulletColors[(int)type];

		if (type == FireworkType.Normal || type == FireworkType.Coin)
		{
			perfectHitSpriteRenderer.sprite = FireworksManager.Instance.perfectHitSprites[(int)type];
		}

		trail.colorGradient = FireworksManager.Instance.bulletGradients[(int)type];

		trailParticles.Clear (true);
		trailParticles.Play ();

		removed = false;
        reducedPoints = false;

        movingUp = true;
	}

    void Update ()
    {
        //visuals
        if (myRigidbody.bodyType == RigidbodyType2D.Dynamic)
        {
            Vector2 velocity = myRigidbody.velocity;

            float speed = velocity.y;

            float minSpeed = 10f;
            float minSpeedDown = 2f;

            if (velocity.y < 0f)
            {
                movingUp = false;
            }
            
            if (myIndicator != null && type != FireworkType.Bomb)
            {
                float minSpeedToShow = minSpeed;

                // While falling the smaller threshold applies: at speed -1, p = (2 - 1) / 2 = 0.5,
                // while at -3 p is negative and clamps to 0, so the indicator fades out as the
                // firework speeds downward.
                if (speed < 0f)
                {
                    minSpeedToShow = minSpeedDown;
                }

                if (speed < minSpeedToShow)
                {
                    // Rising at speed 4, p = (10 - 4) / 10 = 0.6, so the indicator shrinks to
                    // scale 0.4 and both it and the perfect-hit marker show at alpha 0.6.
                    float p = (minSpeedToShow - Mathf.Abs(speed))/minSpeedToShow;
                    p = Mathf.Clamp (p, 0f, 1f);

                    if (minSpeedToShow == minSpeed)
                    {
                        float s = Mathf.Clamp (1f-p, 0f, 1f);
                        myIndicator.transform.localScale = new Vector3 (s, s, 1f);
                    }

					// From 0.8 upward the marker is no longer updated and keeps its last size and
					// alpha below 0.8.
					if (p < 0.8f)
                    {
                        perfectHitContainer.transform.localScale = new Vector3(p, p, 1f);
                        perfectHitSpriteRenderer.color = new Color (1f, 1f, 1f, p);
                    }

                    myIndicator.color = new Color (1f, 1f, 1f, p);
                }

                myIndicator.transform.position = this.transform.position;
            }
            
            // Points fall as vertical speed grows. With maxPoints 10, |speed| 0.5 gives 15,
            // clamped to 10; 1.2 gives 8; 1.5 gives 5, the floor of half; only near the apex does
            // a hit score maxPoints.
            points = maxPoints * Mathf.Clamp (2f - Mathf.Abs(speed), 0f, 2f);
            points = Mathf.Round (points);
            points = Mathf.Clamp (points, maxPoints/2f, maxPoints);

            // In demo mode every non-bomb, and in any mode a LevelUp firework, explodes by itself
            // on the first frame it reaches full points.
            if ((points == maxPoints && GameManager.Instance.demoMode == true  && type != FireworkType.Bomb) || (type == FireworkType.LevelUp && points == maxPoints))
            {
                Explode ();
            }

            // speed is the signed y velocity, so the trail stops near the apex and for any falling
            // firework.
            if (speed < 1.2f)
            {
                trail.emitting = false;
                trailParticles.Stop ();
            }
            else
            {
                trail.emitting = true;
                trailParticles.Play ();
            }

            float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
            this.transform.rotation = Quaternion.AngleAxis(angle - 90f, Vector3.forward);
        }
        
        // The life penalty and the fall-out return below apply only in the Playing state.
        if (GameManager.Instance.currentState != GameState.Playing)
        {     
           return;
        }

        // A non-bomb that has come back down past -16.5 without being hit costs one life; bombs
        // never cost a life here.
        if (transform.position.y < -16.5f && type != FireworkType.Bomb && reducedPoints == false && removed == false && movingUp == false)
        {
            UIManager.Instance.DecreaseIncreaseLifes (-1);
            reducedPoints = true;
        }

        if(transform.position.y  < -17f && removed == false)
        {   
            // ReturnFirework sets removed at once, so this starts only one coroutine even though
            // Update keeps running during the 3 second wait.
            StartCoroutine (ReturnFirework (3f));
        }
    }

    //----//

    internal void Fire (float xDir = 0f, float yVel = 0f, float delay = 0f)
    {
        InitFirework ();

        StartCoroutine (FireRoutine (xDir, yVel, delay));
    }

    IEnumerator FireRoutine (float xDir, float yVel, float delay)
	{
		yield return new WaitForSeconds (delay);

		this.removed = false;

		// reset particles
		fireworks.SetActive(false);
		fireworksFail.SetActive(false);
		trail.Clear();
		// fire!
		if (xDir != 0f || yVel != 0f)
		{
			this.xDirection = xDir;
			this.yVelocity = yVel;
		}
		else
		{
			this.xDirection = Random.Range (-2.8f, 2.8f);
			this.yVelocity = Random.Range (15f, 19f);			
		}

		myRigidbody.bodyType = RigidbodyType2D.Dynamic;
		myRigidbody.velocity = new Vector2 (xDirection, yVelocity);
		myCircleCollider2D.enabled = true;
		mySpriteRenderer.enabled = true;

		trail.gameObject.SetActive(true);
	}

	internal void Explode ()
	{
        //inform tutorial about firework hitting explosion. might skip to next tutorial in case of 'hit a firework'-tutorial
        if (TutorialManager.Instance != null && GameManager.Instance.currentState == GameState.Tutorial && TutorialManager.Instance.waitForTap)
        {
            TutorialManager.Instance.InputGiven ();
        }

		// Clearing first makes the body Kinematic, so Update stops scoring and cannot call Explode
		// again; points keeps its last value for the label and rewards below.
		ClearFirework ();
		// Multiplies by diffLevel + 1, matching what GameManager adds to the score: 8 points at
		// diffLevel 2 show +24.
		string text = "+" + (points*(FireworksManager.Instance.diffLevel+1));
		this.ActivateFireworkParticle ();
		
		// Once Update has run, points lies between half and all of maxPoints, so this ratio runs
		// from 0.5 to 1.
		float pointsPercentage = points/maxPoints;
		
		if (pointsPercentage == 1f && type != FireworkType.Bomb && type != FireworkType.LevelUp)
		{
            UIManager.Instance.LightUpSkyline (0.25f);
            UIManager.Instance.WhiteOverlay (0.05f);

			text += "\n PERFECT!";
            FireworksManager.Instance.PerfectHit ();

            GameManager.Instance.IncreaseDecreaseProgression (1f);
		}
		else if (type != FireworkType.Bomb)
		{
			text = text + "\n " + FireworksManager.Instance.GetRandomRewardingWord ();
            UIManager.Instance.LightUpSkyline (0.5f);

            GameManager.Instance.IncreaseDecreaseProgression (pointsPercentage);
		}

        switch (type)
        {
            case FireworkType.Normal:         
                VibrationsManager.Instance.Vibrate (MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                UIManager.Instance.ShakeSkyline (0.06f, 10, 10);

                GameManager.Instance.IncreaseDecreaseScore ((int)points);
                    
                break;

            case FireworkType.Coin:

                // Coins pay 20, or 23 once diffLevel has reached the number of defined levels; the
                // coin text replaces the points text.
                int amount = 20+((FireworksManager.Instance.diffLevel >= FireworksManager.Instance.levels.Length) ? 3 : 0);
                text = "+"+amount+"\n COINS";

                VibrationsManager.Instance.Vibrate (MoreMountains.NiceVibrations.HapticTypes.LightImpact);
                UIManager.Instance.ShakeSkyline (0.06f, 10, 10);

                GameManager.Instance.IncreaseDecreaseCoins (amount);

                break;

            case FireworkType.Bomb:

                text = "OOPS!";

                VibrationsManager.Instance.Vibrate (MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
                UIManager.Instance.ShakeSkyline (0.12f, 20, 10);

                GameManager.Instance.BombHit ();

                break;

            case FireworkType.LevelUp:

                text = string.Empty;
                FireworksManager.Instance.LevelUpFireworkExploded ();
                UIManager.Instance.ShowLevelUpText ();

                VibrationsManager.Instance.Vibrate (MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);

                break;
        }

        SoundManager.Instance.PlaySFX ("firework_"+Random.Range(1,4), true);

        Color textColor = FireworksManager.Instance.textColors[(int)type];
        FireworksManager.Instance.SpawnLabel (text, transform.position, textColor, false);

		if (removed == false)
		{
            StartCoroutine (ReturnFirework (3f));
		}
	}

    internal IEnumerator ReturnFirework (float delay)
    {
        removed = true;

        yield return new WaitForSeconds (delay);

        ClearFirework ();
        // Hands both this object and its indicator back to FireworksManager; ClearFirework runs
        // again because this path is also reached without an explosion.
        FireworksManager.Instance.ReturnFireWork (this.gameObject, myIndicator.gameObject, 0f);
    }

    /// <summary>
    /// Hides and stops the firework without deactivating its object, so its coroutines keep
    /// running; the Kinematic body also halts the Dynamic-only part of Update.
    /// </summary>
    void ClearFirework ()
    {
        perfectHitContainer.transform.localScale = Vector3.zero;
        perfectHitSpriteRenderer.color = new Color (1f, 1f, 1f, 0f);

        myRigidbody.bodyType = RigidbodyType2D.Kinematic;
        myRigidbody.velocity = Vector2.zero;

        trailParticles.Stop ();
        trailParticles.Clear ();

        myCircleCollider2D.enabled = false;
        mySpriteRenderer.enabled = false;

        myIndicator.gameObject.SetActive (false);
        myIndicator.color = Color.clear;

        trail.Clear();
        trail.gameObject.SetActive(false);

        Debug.Log ("ClearFirework");

        transform.localScale = Vector3.one;
    }
    
	void ActivateFireworkParticle ()
	{	
        var flashMain = flash.main;

        var expl1Main = expl1.main;
        var expl2Main = expl2.main;
        var expl3Main = expl3.main;

		// modify the firework particles
		if (type == FireworkType.Normal || type == FireworkType.Coin)
		{
			float pointsPercentage = points/maxPoints;

			// This clamp lasts only below 0.8, giving scale 0.66 for ratios up to 0.66 and the
			// ratio itself up to 0.8; stronger hits get a random scale instead.
			flash.transform.localScale = Vector3.one*(Mathf.Clamp (pointsPercentage, 0.66f, 0.9f));

            if (pointsPercentage < 0.8f)
            {
                flashMain.startSize = 0f;

                shockwave.gameObject.SetActive(false);
                shockwave_in.gameObject.SetActive(false);

                expl2.gameObject.SetActive (false);
                expl3.gameObject.SetActive (false);
            }
            else
            {
                flash.transform.localScale = Vector3.one*Random.Range(0.9f, 1.25f);
                flashMain.startSize = 1f;

                shockwave.gameObject.SetActive(true);
                shockwave_in.gameObject.SetActive(true);

                expl2.gameObject.SetActive(true);
                expl3.gameObject.SetActive(true);
            }

			flashMain.startColor = ColorManager.Instance.GetRandomColor (pointsPercentage);

			// Particle speed grows with the ratio: a half-points hit gives 5 for expl1, 2 for
			// expl2 and 3 for expl3.
			float startSpeed = 10f*pointsPercentage;

			expl1Main.startSpeed = startSpeed;
			expl2Main.startSpeed = startSpeed-3f;
			expl3Main.startSpeed = startSpeed-2f;

            fireworks.SetActive (true);
		}
        else if (type == FireworkType.LevelUp)
        {
            flash.transform.localScale = Vector3.one*Random.Range(1.5f, 1.75f);
            flashMain.startSize = 2;

            shockwave.gameObject.SetActive(true);
            shockwave_in.gameObject.SetActive(true);

            expl2.gameObject.SetActive(true);
            expl3.gameObject.SetActive(true);

            flashMain.startColor = ColorManager.Instance.GetRandomColor (1f);

            float startSpeed = 10f;

            expl1Main.startSpeed = startSpeed;
            expl2Main.startSpeed = startSpeed-3f;
            expl3Main.startSpeed = startSpeed-2f;

            fireworks.SetActive (true);
        }
		else
		{
			fireworksFail.SetActive (true);
		}
	}
}
