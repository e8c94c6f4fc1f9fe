/*
 * Settings screen: Start reads stored player, audio and game values into the widgets and
 * subscribes to the three Facebook login events, which OnDestroy unsubscribes. Button and slider
 * handlers write changes back through the player-data and audio managers and refresh the displayed
 * text. Login and logout events send analytics and fire a game-data reload; a login error shows a
 * message that depends on connectivity and restores the login button. Back plays an exit animation
 * and hands off to the base back after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using Characters;
using Lanretor.Ads;
using Lanretor.PlayFab;
using Lanretor.Events;
using Common.Audio;
using STILL_FIGHTING_JUSTIN;
using RowanMcpaddles;
using Lanretor.Social;
using Lanretor.Monetization;

public class SettingsFrame : ScalingFrame
{
    [SerializeField] private Dropdown languageDropdown;

    [SerializeField] private Text playFabText;
    [SerializeField] private Text gameVersionText;
    [SerializeField] private Text controlSensitivityValue;
    [SerializeField] private AnimatedToggle bgmToggle;
    [SerializeField] private AnimatedToggle sfxToggle;
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Text controlSchemeValue;

    /// <summary>
    /// Only one language is offered; the dropdown index picks from this array.
    /// </summary>
    private string[] languages = new string[] { "English" };
    private string languageSelected;
    private int languageIndexSelected;

    public Button facebookButton;
    public Text facebookButtonText;

    public GameObject restorePurchaseObject;

    private Animator _animator;

    private void Start()
    {
        // fb button
        EventManager.Instance.AddListener<FBLoggedIn>(FBLoggedIn);
        EventManager.Instance.AddListener<FBLoggedOut>(FBLoggedOut);
        EventManager.Instance.AddListener<FBLoggedInError>(FBLoggedInError);

        // The label is set once here from the current login state; the error handler later resets
        // it to the login text.
        if (FacebookManager.Instance.IsLoggedIn)
        {
            facebookButtonText.text = Localizer.GetText("social.fb.logout");
        }
        else
        {
            facebookButtonText.text = Localizer.GetText("social.fb.login");
        }

        // language
        var options = new System.Collections.Generic.List<Dropdown.OptionData>();
        foreach (var lang in languages)
        {
            options.Add(new Dropdown.OptionData(lang));
        }
        languageDropdown.options = options;
        SetLanguageShown();

        // sounds
        bgmToggle.SetToggled(PlayerDataManager.Instance.IsBGMOn());
        sfxToggle.SetToggled(PlayerDataManager.Instance.IsSFXOn());

        // game & user data
        gameVersionText.text = Localizer.GetFormattedText("loading.version", GameDataManager.Instance.RawGameVersion);
        playFabText.text = PlayFabManager.Instance.PlayFabId;

        // sensitivity and control scheme
        _animator = GetComponent<Animator>();
        float currDragSensitivity = PlayerDataManager.Instance.GetDragSensitivity();
        // The stored sensitivity is scaled by SENSITIVITY_MAX_VALUE and floored for the label, and
        // by the slider's maxValue for the slider position; DidAdjustSensitivity undoes the slider
        // scaling when the player drags.
        controlSensitivityValue.text = Mathf.FloorToInt(currDragSensitivity * GameDataManager.SENSITIVITY_MAX_VALUE).ToString();
        sensitivitySlider.value = currDragSensitivity * sensitivitySlider.maxValue;
        SetDisplayedControlScheme(PlayerDataManager.Instance.GetActionControlScheme());
    }

    private void SetLanguageShown()
    {
        languageDropdown.value = languageIndexSelected;
    }

    private void SetDisplayedControlScheme(ActionControlScheme actionControlScheme)
    {
        // A scheme not listed here leaves the label unchanged.
        switch (actionControlScheme)
        {
            case ActionControlScheme.Tap:
                controlSchemeValue.text = ActionControlScheme.Tap.ToString();
                break;
            case ActionControlScheme.SwipeUp:
                controlSchemeValue.text = ActionControlScheme.SwipeUp.ToString();
                break;
            case ActionControlScheme.Button:
                controlSchemeValue.text = ActionControlScheme.Button.ToString();
                break;
        }
    }

    public void ToggleDropDown()
    {
        languageDropdown.Show();
    }

    public void DidPressPrivacyPolicy()
    {
        Application.OpenURL("https://lanretor.com/privacy-policy/rowan-mcpaddles/");
    }

    public void DidPressTermsAndConditions()
    {
        Application.OpenURL("https://lanretor.com/terms-conditions/rowan-mcpaddles/");
    }

    public void DidPressMoreGames()
    {
        RMFrameManager.Instance.ShowMoreGames();
    }

    public void DidAdjustSensitivity(float displayedValue)
    {
        // Converts slider units to the sensitivity scale, then stores that divided by the maximum,
        // which equals displayedValue divided by the slider's maxValue. Example: slider max 100,
        // displayed 40 and SENSITIVITY_MAX_VALUE 10 give 4 on the label and 0.4 stored.
        float normalizedValue = displayedValue * (GameDataManager.SENSITIVITY_MAX_VALUE / sensitivitySlider.maxValue);
        controlSensitivityValue.text = Mathf.FloorToInt(normalizedValue).ToString();
        PlayerDataManager.Instance.SetDragSensitivity(normalizedValue / GameDataManager.SENSITIVITY_MAX_VALUE);
    }

    public void DidPressChangeControlScheme()
    {
        // Cycles Tap to SwipeUp to Button and back to Tap; an unlisted current scheme falls to the
        // Tap default.
        ActionControlScheme newControlScheme = ActionControlScheme.Tap;
        switch (PlayerDataManager.Instance.GetActionControlScheme())
        {
            case ActionControlScheme.Tap:
                newControlScheme = ActionControlScheme.SwipeUp;
                break;
            case ActionControlScheme.SwipeUp:
                newControlScheme = ActionControlScheme.Button;
                break;
            case ActionControlScheme.Button:
                newControlScheme = ActionControlScheme.Tap;
                break;
        }

        PlayerDataManager.Instance.SetActionControlScheme(newControlScheme);
        SetDisplayedControlScheme(newControlScheme);
    }

    public override void DidPressBack()
    {
        // The base back is deferred 0.25 seconds so the Exit animation can play; Invoke finds
        // BaseBack by its name string, so renaming that method breaks this.
        _animator.SetTrigger("Exit");
        Invoke("BaseBack", 0.25f);
    }

    public override void DidPressAndroidBack()
    {
        // Only the focused frame handles the hardware back; it runs the base handler and then this
        // class's animated back.
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    private void BaseBack()
    {
        // Calls the base implementation directly, bypassing this class's override, so the exit
        // animation is not triggered again.
        base.DidPressBack();
    }

    public void LanguageSelectionChanged(int index)
    {
        // The index must lie within languages; an out-of-range index throws.
        languageSelected = languages[index];
        languageIndexSelected = index;
        SetLanguageShown(); // fix a bug in dropdown
    }

    public void ResetData()
    {
        RMFrameManager.Instance.ShowResetDataModal();
    }

    public void SaveData()
    {
        PlayerDataManager.Instance.Save();
    }

    public void ToggleBGM(bool isOn)
    {
        // Each audio toggle plays a click, applies the new state and saves the audio settings at
        // once.
        AudioManager.Instance.PlaySFX(AudioId.ButtonClick);
        AudioManager.Instance.ToggleBGM(isOn);
        AudioManager.Instance.SaveAudioSettings();
    }

    public void ToggleSFX(bool isOn)
    {
        AudioManager.Instance.PlaySFX(AudioId.ButtonClick);
        AudioManager.Instance.ToggleSFX(isOn);
        AudioManager.Instance.SaveAudioSettings();
    }

    public void OnDestroy()
    {
        EventManager evtMgr = EventManager.Instance;
        // Listeners are removed only while the event manager instance still exists.
        if (evtMgr != null)
        {
            evtMgr.RemoveListener<FBLoggedIn>(FBLoggedIn);
            evtMgr.RemoveListener<FBLoggedOut>(FBLoggedOut);
            evtMgr.RemoveListener<FBLoggedInError>(FBLoggedInError);
        }
    }

    public void FBLoggedIn(FBLoggedIn evt)
    {
        RMAnalyticsHelper.OnSocialLoginConnected("FB", SocialLoginLocation.Settings);
        // Login and logout both fire a reload so game data is refreshed for the new login state.
        EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameData());
    }

    public void FBLoggedOut(FBLoggedOut evt)
    {
        RMAnalyticsHelper.OnSocialLoginDisconnected("FB", SocialLoginLocation.Settings);
        EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameData());
    }

    public void FBLoggedInError(FBLoggedInError evt)
    {
        // Offline shows the internet prompt, otherwise the Facebook connection prompt; either way
        // the login button hidden by DidPressFacebook is shown again.
        if (!PlayFabSyncManager.Instance.IsOnline())
        {
            RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), Localizer.GetText("button.ok"));
        }
        else
        {
            RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.fb.connection"), Localizer.GetText("button.ok"));
        }

        facebookButton.gameObject.SetActive(true);
        facebookButtonText.text = Localizer.GetText("social.fb.login");
    }

    public void DidPressFacebook()
    {
        // Being offline blocks both login and logout with a prompt.
        if (!PlayFabSyncManager.Instance.IsOnline())
        {
            RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), Localizer.GetText("button.ok"));
            return;
        }

        if (FacebookManager.Instance.IsLoggedIn)
        {
            RMFBManager.Instance.LogoutFB();
        }
        else
        {
            // The button stays hidden while login is pending; FBLoggedInError shows it again.
            facebookButton.gameObject.SetActive(false);
            RMFBManager.Instance.LoginFB();
        }
    }

    public void DidPressCredits()
    {
        RMFrameManager.Instance.ShowCredits();
    }

    public void DidPressRestorePurchases()
    {
        // The initial-restoring flag is cleared before a manual restore is started behind the
        // loading screen.
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        RMFrameManager.Instance.ShowLoadingScreen();
        PurchaseManager.Instance.RestoreAndroidPurchases();
    }
}
