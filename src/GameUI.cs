using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Events;

/// <summary>
/// The in-game HUD on the game frame: score and coins, the new-best mark, the pause and action
/// buttons, the resume countdown and the death flash.
/// </summary>
public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Raised on a death; the HUD flashes the screen.
    /// </summary>
    public class FlashEvent : GameEvent
    {
    }

    public Button actionButton;
    public Button pauseButton;
    public Text scoreText;
    public Text coinsText;
    public Text countdownText;
    /// <summary>
    /// The new-best mark, shown while GameManager.DisplayNewBest is true.
    /// </summary>
    public Text newBestText;
    public Animator flashAnimator;
    public int countdownSeconds = 3;

    void OnEnable()
    {
        EventManager.Instance.AddListener<FlashEvent>(OnFlash);
    }

    void OnDisable()
    {
        EventManager eventManager = EventManager.Instance;
        if (eventManager != null)
        {
            eventManager.RemoveListener<FlashEvent>(OnFlash);
        }
    }

    void OnFlash(FlashEvent flashEvent)
    {
        flashAnimator.SetTrigger("Flash");
    }

    void Update()
    {
        GameManager manager = GameManager.Instance;
        if (manager == null)
        {
            return;
        }
        scoreText.text = manager.CurrentScore.ToString("n0");
        newBestText.gameObject.SetActive(manager.DisplayNewBest.Value);
        if (manager.InGame)
        {
            coinsText.text = manager.CurrentCoins.ToString("n0");
        }
    }

    public void ShowActionButton(bool isShown)
    {
        actionButton.gameObject.SetActive(isShown);
    }

    public void SetCoins(double coins, bool animate)
    {
        coinsText.text = coins.ToString("n0");
    }

    /// <summary>
    /// Counts down in real time (the game is paused meanwhile), then tells GameManager.
    /// </summary>
    public void StartCountdown()
    {
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        countdownText.gameObject.SetActive(true);
        for (int i = countdownSeconds; i > 0; i--)
        {
            countdownText.text = i.ToString();
            yield return new WaitForSecondsRealtime(1f);
        }
        countdownText.gameObject.SetActive(false);
        GameManager.Instance.DidCountdown();
    }
}
