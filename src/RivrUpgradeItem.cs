/*
 * Handles one upgrade row. SetData and SetLevel show the icon, progress, the next rank's title and
 * description and its price, and DidPressBuy spends coins, tells the delegate and animates the
 * progress bar. The animation is a small state machine built in Start and ticked in Update: idle,
 * pre_fill, fill, then post_fill_inc or post_fill_full, and back to idle. PreFillAnimatorDone and
 * PostFillAnimationDone move it on, and the buy button stays disabled from the purchase until idle
 * is entered again.
 */
using Common.Fsm;
using Lanretor.UI;
using Lanretor.UI.Effects;
using Lanretor.Util;
using NorriZo;
using UnityEngine;
using UnityEngine.UI;

public class RivrUpgradeItem : MonoBehaviour
{
    // Delegate
    public IRivrUpgradeSelect itemDelegate;

    // Text
    public Text title;
    public Text description;

    public Image icon;

    public CalvoniaButton buyButton;
    public Button buyButtonMaxed;
    public Text price;

    public RivrUpgradeProgressBar progressBar;

    /// <summary>
    /// Set by SetLevel to the entry for the next purchase, or the last entry once maxed;
    /// DidPressBuy and RefreshForCurrentLevel read its price.
    /// </summary>
    private RivrUpgradeData rivrUpgradeData;
    private RivrUpgradeLevelData levelData;

    // Params
    public string characterKey;
    private int currentLevel;

    // Animation
    [SerializeField]
    private Animator upgradeItemAnimator;
    [SerializeField]
    private GameObject fillProgressShine;
    [SerializeField]
    private GameObject fillBackgroundShine;
    [SerializeField]
    private ParticleSystem fullParticle;

    // Cached stuffs
    public ImageHighlighter buyButtonHighlighter;

    // Fsm
    private Fsm Fsm;

    const string PLAY = "Play";
    const string PREFILL_DONE = "PreFill_Done";
    const string POST_FILL_INC = "PostFill_Incomplete";
    const string POST_FILL_FULL = "PostFill_FULL";
    const string RESET = "Reset";

    void PrepareFsm()
    {
        Fsm = new Fsm("RivrUpgradeItemFsm_" + name);
        FsmState stateIdle = Fsm.AddState("idle");
        FsmState statePreFill = Fsm.AddState("pre_fill");
        FsmState stateFill = Fsm.AddState("fill");
        FsmState statePostFillInc = Fsm.AddState("post_fill_inc");
        FsmState stateFinished = Fsm.AddState("post_fill_full");

        stateIdle.AddAction(new FsmDelegateAction(stateIdle,
            owner =>
            {
                fillProgressShine.SetActive(false);
                fillBackgroundShine.SetActive(false);
                // Re-enables the button that DidPressBuy disabled, ending the repeat-click guard.
                buyButton.enabled = true;
            }));

        statePreFill.AddAction(new FsmDelegateAction(statePreFill,
            owner =>
            {
                fillProgressShine.SetActive(true);
                upgradeItemAnimator.SetTrigger("PreFill");
            }));

        stateFill.AddAction(new FsmDelegateAction(stateFill,
            owner =>
            {
                currentFillTimer = 0;
                // Linear fill over FILL_TIME; e.g. with maxLevel 5, going from level 2 to 3 gives
                // start 0.4 and target 0.6, so after 0.125 s the bar reads 0.5.
                fillDiffValue = fillTargetValue - fillStartingValue;
            },
            owner =>
            {
                currentFillTimer += Time.deltaTime;
                if (currentFillTimer >= FILL_TIME)
                {
                    // A target of 1 means the top level was reached, which takes the full-bar
                    // branch.
                    if (fillTargetValue >= 1)
                    {
                        owner.SendEvent(POST_FILL_FULL);
                    }
                    else
                    {
                        owner.SendEvent(POST_FILL_INC);
                    }
                    // The final tick does not set the bar; SetLevel in the next state sets its
                    // progress from the level.
                    return;
                }
                progressBar.SetProgressBarFill(fillStartingValue + fillDiffValue * currentFillTimer / FILL_TIME);
            }));

        statePostFillInc.AddAction(new FsmDelegateAction(statePostFillInc,
            owner =>
            {
                // Refreshes the texts and price for the new level; this state then waits for
                // PostFillAnimationDone to send RESET.
                SetLevel(currentLevel);
            }));

        stateFinished.AddAction(new FsmDelegateAction(stateFinished,
            owner =>
            {
                // Unlike the incomplete case, this state sends RESET itself, after starting the
                // particle and scheduling the shine half a second later.
                Invoke("ShowShine", 0.5f);
                fullParticle.Play();
                SetLevel(currentLevel);
                owner.SendEvent(RESET);
            }));

        stateIdle.AddTransition(PLAY, statePreFill);
        statePreFill.AddTransition(PREFILL_DONE, stateFill);
        stateFill.AddTransition(POST_FILL_INC, statePostFillInc);
        stateFill.AddTransition(POST_FILL_FULL, stateFinished);
        statePostFillInc.AddTransition(RESET, stateIdle);
        stateFinished.AddTransition(RESET, stateIdle);

        Fsm.Start("idle");
    }

    void ShowShine()
    {
        fillProgressShine.SetActive(true);
        upgradeItemAnimator.SetTrigger("PreFill");
        Invoke("HideShine", 1f);
    }
    
    void HideShine()
    {
        fillProgressShine.SetActive(false);
    }

    // Animation Ended
    public void PreFillAnimatorDone()
    {
        Fsm.SendEvent(PREFILL_DONE);
    }

    /// <summary>
    /// Swaps the progress shine for the background shine and starts the PostFill clip.
    /// </summary>
    public void PostFillAnimationEarlyStart()
    {
        fillProgressShine.SetActive(false);
        fillBackgroundShine.SetActive(true);
        upgradeItemAnimator.SetTrigger("PostFill");
    }

    public void PostFillAnimationDone()
    {
        Fsm.SendEvent(RESET);
    }

    void Start()
    {
        PrepareFsm();
    }

    void Update()
    {
        Fsm.Update();
    }

    public void SetData(RivrUpgradeData data)
    {
        rivrUpgradeData = data;

        icon.sprite = data.icon;
        icon.SetNativeSize();
    }

    public void SetLevel(int upgradeLevel)
    {
        currentLevel = upgradeLevel;

        progressBar.SetProgress(currentLevel, rivrUpgradeData.maxLevel);

        // Rank is the level about to be bought, clamped to 1..maxLevel; with maxLevel 5, level 0
        // gives rank 1, level 2 gives rank 3, and level 5 stays at rank 5.
        string rankKey = rivrUpgradeData.upgradeKey + "." + Mathf.Clamp(currentLevel + 1, 1, rivrUpgradeData.maxLevel);
        if (currentLevel < rivrUpgradeData.maxLevel) 
        {
            // levelData must hold maxLevel entries: index currentLevel below max, and the last
            // index at max, where the buy button is swapped for the maxed one.
            levelData = rivrUpgradeData.levelData[currentLevel];
            buyButton.gameObject.SetActive(true);
            buyButtonMaxed.gameObject.SetActive(false);
        } 
        else 
        {
            levelData = rivrUpgradeData.levelData[currentLevel - 1];
            buyButton.gameObject.SetActive(false);
            buyButtonMaxed.gameObject.SetActive(true);
        }

        title.text = Localizer.GetText(Localizer.GetUpgradesTitleKey(rankKey));
        description.text = Localizer.GetText(Localizer.GetUpgradesDescriptionKey(rankKey));

        price.text = levelData.price.ToString();
    }

    float fillStartingValue;
    float fillTargetValue;
    float fillDiffValue;
    const float FILL_TIME = 0.25f;
    float currentFillTimer;

    public void AnimateToLevel(int upgradeLevel)
    {
        // Both ends are fractions of maxLevel, the start kept at least 0 and the target at most 1;
        // currentLevel advances now, while the texts and levelData wait for SetLevel in a
        // post-fill state.
        fillStartingValue = Mathf.Max(0, currentLevel / (float)rivrUpgradeData.maxLevel);

        fillTargetValue = Mathf.Min(1, upgradeLevel / (float)rivrUpgradeData.maxLevel);

        currentLevel = upgradeLevel;

        Fsm.SendEvent(PLAY);
    }

    public void DidPressBuy()
    {
        // All three must hold: enough coins, the data manager allows the upgrade, and the button
        // is not mid-animation.
        if (levelData.price <= SingletonBehaviour<PlayerDataManager>.Instance.GetCoins()
            && SingletonBehaviour<RivrDataManager>.Instance.CanUpgradeRivrUpgradeWith(characterKey, rivrUpgradeData.upgradeKey)
            && buyButton.enabled)
        {
            // Prevent spam-click
            buyButton.enabled = false;

            SingletonBehaviour<PlayerDataManager>.Instance.ConsumeCoins(levelData.price);

            // The delegate records progress and refreshes highlights before the animation advances
            // currentLevel.
            itemDelegate.DidSelectItem(rivrUpgradeData.upgradeKey);

            // AnimateToLevel raises currentLevel, so the analytics below report the new level, and
            // the coins are read after spending.
            AnimateToLevel(currentLevel + 1);

            // Report to analytics
            RMAnalyticsHelper.OnRivrUpgradePurchased(new RivrUpgradePurchasedData()
            {
                characterID = RMAnalyticsHelper.ParseCharacterID(characterKey),
                upgradeID = rivrUpgradeData.upgradeKey,
                upgradeLevel = currentLevel,
                coinsSpent = levelData.price,
                coins = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetCoins(),
                discounted = false
            });
        }
        else if (levelData.price > SingletonBehaviour<PlayerDataManager>.Instance.GetCoins())
        {
            // Only a lack of coins shows the shop prompt; a press refused for either of the other
            // two reasons does nothing.
            RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.notenoughcoins"), Localizer.GetText("prompts.navigate.shop"), "inapp", "");
        }
    }

    public void RefreshForNextLevel()
    {
        if (buyButtonHighlighter == null) return;

        double coins = SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();
        int nextLevel = (currentLevel + 1);
        // Highlighting looks one level ahead; with maxLevel 5 and currentLevel 3 it checks
        // levelData[4], while at currentLevel 4 no level remains and the highlight is turned off.
        if (nextLevel < rivrUpgradeData.maxLevel)
        {
            RivrUpgradeLevelData nextLevelData = rivrUpgradeData.levelData[nextLevel];
            if (coins < nextLevelData.price)
            {
                buyButtonHighlighter.DisableHighlights();
            } 
            else
            {
                buyButtonHighlighter.EnableHighlights();
            }
        }
        else
        {
            buyButtonHighlighter.DisableHighlights();
        }
    }

    public void RefreshForCurrentLevel()
    {
        if (buyButtonHighlighter == null) return;

        double coins = SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();
        if (coins < levelData.price)
        {
            buyButtonHighlighter.DisableHighlights();
        } 
        else
        {
            buyButtonHighlighter.EnableHighlights();
        }
    }
}
