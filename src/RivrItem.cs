using Lanretor.UI;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;

/// <summary>
/// Shows one character row in the Rivr list. RivrFrame assigns the fields, then calls SetLocked,
/// SetFollowerStatus, OnItemLoad and SetCoinTickRate, in that order. OnItemLoad relies on the lock
/// flag set by SetLocked and caches the Text that SetCoinTickRate writes to. Unlocked rows switch
/// between the follower count and the hourly coin rate every four seconds with a vertical flip.
/// Locked rows show a padlock that appears open while the row is held down.
/// </summary>
public class RivrItem : MonoBehaviour
{
    public IRivrItemSelect itemDelegate;
    public Text nameText;
    public Text badgeText;
    public Text followerCountText;
    public Text upDownText;
    public Image itemImage;
    public GameObject badge;
    public GameObject upIcon;
    public GameObject downIcon;
    public GameObject equalIcon;
    public Button itemButton;
    public string key;
    /// <summary>
    /// Both are optional. When present, they are registered under keys built from the row key.
    /// </summary>
    [SerializeField] private CalvoniaItem topRight, botLeft;
    public GameObject lockedIndicator;
    private bool bIsLocked;
    [SerializeField] Image topImage, bottomImage;
    [SerializeField] GameObject coinTickObject;
    /// <summary>
    /// Cached in OnItemLoad. Until then it is null, so OnItemLoad must run before SetCoinTickRate.
    /// </summary>
    Text coinTickText;
    public GameObject padlockClosedImage;
    public GameObject padlockOpenImage;
    public Text followersLabel;

    public void OnItemLoad()
    {
        //register buttons
        CalvoniaButton calvoniaButton = this.GetComponent<CalvoniaButton>();
        ButtonAnimator animator = this.GetComponent<ButtonAnimator>();
        if (topRight != null)
        {
            // For the key "x" this produces "rivr_x_top_right", and "rivr_x_bot_left" below.
            topRight.itemKey = "rivr_" + key + "_top_right";
            topRight.RegisterButton();
        }
        if (botLeft != null)
        {
            botLeft.itemKey = "rivr_" + key + "_bot_left";
            botLeft.RegisterButton();
        }
        coinTickText = coinTickObject.GetComponent<Text>();
        if (calvoniaButton != null)
        {
            calvoniaButton.buttonKey = "rivr_" + key;
            calvoniaButton.RegisterButton();
        }
        if (animator != null)
        {
            // The press and release handlers swap the padlock images, and they only act while the
            // row is locked.
            animator.onDownDelegate = ShowOpenPadlock;
            animator.onUpDelegate = ShowClosedPadlock;
        }

        //Initially display colors of character follower titles
        if (bIsLocked)
        {
            // Locked rows are tinted grey and hide the follower count. They also skip the
            // repeating info toggle below.
            topImage.color = new Color(0.7f, 0.7f, 0.7f);
            bottomImage.color = new Color(0.7f, 0.7f, 0.7f);
            nameText.color = new Color(0.2f, 0.2f, 0.2f);
            followerCountText.gameObject.SetActive(false);
            followersLabel.color = new Color(0.2f, 0.2f, 0.2f);
        }
        else
        {
            bool boosted = SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterBoosted(key);
            if (boosted)
            {
                //boosted color scheme
                topImage.color = new Color(0.97f, 0.73f, 0.51f);
                bottomImage.color = new Color(1f, 0.49f, 0.2f);
                nameText.color = new Color(0.49f, 0.13f, 0);
                followerCountText.gameObject.SetActive(true);   
                followerCountText.color = new Color(0.49f, 0.13f, 0);
                coinTickText.color = followerCountText.color;
                followersLabel.color = new Color(0.4f, 0.27f, 0.06f);
            }
            else
            {
                //unboosted color scheme
                topImage.color = Color.white;
                bottomImage.color = Color.white;
                nameText.color = new Color(0.11f, 0.25f, 0.34f);
                followerCountText.gameObject.SetActive(true);
                followerCountText.color = new Color(0.11f, 0.25f, 0.34f);
                coinTickText.color = followerCountText.color;
                followersLabel.color = new Color(0.25f, 0.45f, 0.58f);
            }
            // The first switch comes after 2 seconds and then repeats every 4 seconds. OnDisable
            // cancels it, and only another OnItemLoad call starts it again.
            InvokeRepeating("ToggleInfoDisplay", 2, 4);
        }
    }

    void ToggleInfoDisplay()
    {
        // Both branches swap the active objects at once, then flip the old display down and the
        // new one up. The label flips too, and its text changes at 0.25 s, the moment it reaches
        // zero height.
        if (coinTickObject.activeSelf == false) //show coin tick rate
        {
            coinTickObject.SetActive(true);
            followerCountText.gameObject.SetActive(false);
            Invoke("ToggleInfoLabel", .25f);
            StartCoroutine(ToggleDisplayCoroutine(coinTickObject.transform, followerCountText.transform));
            StartCoroutine(ToggleDisplayCoroutine(followersLabel.transform, followersLabel.transform));
        }
        else //show followers text instead
        {
            coinTickObject.SetActive(false);
            followerCountText.gameObject.SetActive(true);
            Invoke("ToggleInfoLabel", .25f);
            StartCoroutine(ToggleDisplayCoroutine(followerCountText.transform, coinTickObject.transform));
            StartCoroutine(ToggleDisplayCoroutine(followersLabel.transform, followersLabel.transform));
        }
    }

    void ToggleInfoLabel()
    {
        // "per hour" is shown while the coin rate is visible, and the localized followers label
        // otherwise.
        followersLabel.text = coinTickObject.activeSelf ? "per hour" : Localizer.GetText("rivr.menu.item.followers");
    }

    System.Collections.IEnumerator ToggleDisplayCoroutine(Transform showTransform, Transform hideTransform)
    {
        // yield return on StartCoroutine makes the grow half wait until the shrink half ends, so a
        // full flip takes about 0.5 s.
        yield return StartCoroutine(FlipAnimationCoroutine(hideTransform, true));
        yield return StartCoroutine(FlipAnimationCoroutine(showTransform, false));
        yield return null;
    }

    System.Collections.IEnumerator FlipAnimationCoroutine(Transform flipTarget, bool willScaleDown)
    {
        float seconds = 0f;
        float duration = .25f;
        Vector3 startingScale = flipTarget.localScale;
        // Only the y scale is animated, and x and z keep their starting values. The target is 0 or
        // 1 whatever the starting scale was.
        Vector3 targetScale = willScaleDown ? Vector3.zero : Vector3.one;
        Vector3 currentScale = startingScale;
        while (seconds < duration)
        {
            seconds += Time.deltaTime;
            // Clamping lands the last step exactly on the target. For example, frames of 0.1 s
            // reach 0.3, which is clamped to 0.25 on the third step.
            if (seconds > duration)
            {
                seconds = duration;
            }

            currentScale.y = Mathf.Lerp(startingScale.y, targetScale.y, seconds / duration);
            flipTarget.localScale = currentScale;
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    void OnDisable()
    {
        CancelInvoke("ToggleInfoDisplay");
    }

    void ShowOpenPadlock()
    {
        if (bIsLocked)
        {
            padlockClosedImage.SetActive(false);
            padlockOpenImage.SetActive(true);
        }
    }

    void ShowClosedPadlock()
    {
        if (bIsLocked)
        {
            padlockClosedImage.SetActive(true);
            padlockOpenImage.SetActive(false);
        }
    }

    public void SetLocked(bool locked)
    {
        // Stored for OnItemLoad and the padlock handlers.
        bIsLocked = locked;
        if (locked)
        {
            lockedIndicator.SetActive(true);
            padlockClosedImage.SetActive(true);
            followersLabel.text = Localizer.GetText("rivr.menu.taptounlock");
        }
        else
        {
            lockedIndicator.SetActive(false);
            padlockClosedImage.SetActive(false);
            padlockOpenImage.SetActive(false);
            followersLabel.text = Localizer.GetText("rivr.menu.item.followers");
        }
    }

    public void SetCoinTickRate(float tickRate)
    {
        // Two decimal places, so 60 is shown as "60.00".
        coinTickText.text = tickRate.ToString("F2");
    }

    public void DidPressRivrItem()
    {
        itemDelegate.DidSelectItem(key);
    }

    public void SetNotifBadgeValueTo(int value)
    {
        // Zero or a negative count hides the badge.
        if (value > 0)
        {
            badge.SetActive(true);
            badgeText.text = string.Empty + value;
        }
        else
        {
            badge.SetActive(false);
        }
    }

    public void SetFollowerStatus(FollowersStatus followerStatus)
    {
        if (followerStatus == FollowersStatus.Equal)
        {
            upIcon.SetActive(false);
            downIcon.SetActive(false);
            equalIcon.SetActive(true);
        }
        else if (followerStatus == FollowersStatus.Up)
        {
            upIcon.SetActive(true);
            downIcon.SetActive(false);
            equalIcon.SetActive(false);
        }
        else
        {
            upIcon.SetActive(false);
            downIcon.SetActive(true);
            equalIcon.SetActive(false);
        }

        // Locked rows hide all three icons. This reads lockedIndicator, so SetLocked must have run
        // first.
        if (this.lockedIndicator.activeSelf)
        {
            upIcon.SetActive(false);
            downIcon.SetActive(false);
            equalIcon.SetActive(false);
        }
    }
}
