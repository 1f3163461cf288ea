using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Runs the first game's tutorial: each step shows its hint and launches one firework straight up,
/// lets a tap through as it nears the top, and launches it again if it falls back untapped.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance;

    [Header("Steps")]
    public string[] hints;
    public Text hintText;

    [Header("Tap")]
    public float tapSpeed = 3f;

    internal bool waitForTap;
    bool stepDone;
    bool running;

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

    private void Update()
    {
        if (GameManager.Instance.currentState == GameState.Tutorial && !running)
        {
            StartCoroutine(TutorialRoutine());
        }
    }

    IEnumerator TutorialRoutine()
    {
        running = true;

        for (int i = 0; i < hints.Length; i++)
        {
            hintText.text = hints[i];
            hintText.DOFade(1, 0.2f);
            stepDone = false;

            while (!stepDone)
            {
                GameObject firework = FireworksManager.Instance.SpawnSingleFirework(FireworkType.Normal);
                Rigidbody2D body = firework.GetComponent<Rigidbody2D>();

                while (body.bodyType != RigidbodyType2D.Dynamic || body.velocity.y > tapSpeed)
                    yield return null;

                waitForTap = true;

                while (!stepDone && firework.transform.position.y > -17f)
                    yield return null;

                waitForTap = false;

                // Missed: it goes back to its pool and the step launches another.
                if (!stepDone)
                    StartCoroutine(firework.GetComponent<Firework>().ReturnFirework(0f));
            }

            hintText.DOFade(0, 0.2f);
        }

        PlayerPrefs.SetInt("tutorial_done", 1);
        UIManager.Instance.FadeInPauseButton();
        GameManager.Instance.SetCurrentGameState(GameState.Playing);
        running = false;
    }

    internal void InputGiven()
    {
        stepDone = true;
        waitForTap = false;
    }
}
