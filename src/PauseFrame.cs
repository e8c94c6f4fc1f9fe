/*
 * Mirrors the saved player settings into the pause menu and writes any change back. Start reads
 * the music and sound effect flags, drag sensitivity and control scheme from PlayerDataManager and
 * shows them on the toggles, slider and labels. The button handlers then send changes to
 * AudioManager or PlayerDataManager. Closing through back, resume or Android back also unpauses
 * the game through GameManager. The main menu button opens one of two confirmation panels, and
 * each panel's buttons either leave for the main menu or close the panel.
 */
using UnityEngine;
using Common.Audio;
using UnityEngine.UI;
using Lanretor.UI;
using Lanretor.Util;

public class PauseFrame : ScalingFrame {

    [SerializeField]
    Animator m_panelAnimator;

    [SerializeField]
    Animator m_confirmPanelAnimator;

    [SerializeField]
    GameObject endTrialConfirmation;

    [SerializeField]
    AnimatedToggle bgmToggle;

    [SerializeField]
    AnimatedToggle sfxToggle;

    [SerializeField]
    Text controlSensitivityValue;

    [SerializeField]
    Slider sensitivitySlider;

    [SerializeField]
    Text controlSchemeValue;

    void Start()
    {
        m_panelAnimator.SetTrigger("Pop");

        endTrialConfirmation.SetActive(false);

        bgmToggle.SetToggled(SingletonBehaviour<PlayerDataManager>.Instance.IsBGMOn());
        sfxToggle.SetToggled(SingletonBehaviour<PlayerDataManager>.Instance.IsSFXOn());

        float controlSensitivity = SingletonBehaviour<PlayerDataManager>.Instance.GetDragSensitivity();
        // Sensitivity is stored as a fraction. The label scales it by SENSITIVITY_MAX_VALUE and
        // floors it, and the slider scales it by its own maxValue. For example, a stored 0.5 with
        // a maximum of 10 shows "5" and puts a slider with maxValue 100 at 50.
        controlSensitivityValue.text = Mathf.FloorToInt(controlSensitivity * GameDataManager.SENSITIVITY_MAX_VALUE).ToString();
        sensitivitySlider.value = controlSensitivity * sensitivitySlider.maxValue;

        SetDisplayedControlScheme(SingletonBehaviour<PlayerDataManager>.Instance.GetActionControlScheme());
    }

    /// <summary>
    /// The base close runs first, then the game is unpaused. Resume and Android back both end up
    /// here, so every way out of this frame unpauses the game.
    /// </summary>
    public override void DidPressBack()
    {
        base.DidPressBack();

        SingletonBehaviour<GameManager>.Instance.PauseGame(false);
    }

    public void DidPressResume()
    {
        DidPressBack();
    }

    public void DidPressMainMenu()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.MenuOpen);

        // While a trial is running, the end-trial confirmation is shown instead of the plain exit
        // confirmation.
        if(SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial())
        {
            endTrialConfirmation.SetActive(true);
        }
        else
        {
            // The panel is activated before the trigger is set, so its Animator is running when
            // "Pop" fires.
            m_confirmPanelAnimator.gameObject.SetActive(true);
            m_confirmPanelAnimator.SetTrigger("Pop");
        }
    }

    public void DidPressExitToHome()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.MenuClose);
        SingletonBehaviour<GameManager>.Instance.ExitToMainMenu();
    }

    public void DidPressEndTrial()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.MenuClose);
        // The trial is ended before leaving, so the main menu opens with the trial already closed.
        SingletonBehaviour<PlayerDataManager>.Instance.EndTrial();
        SingletonBehaviour<GameManager>.Instance.ExitToMainMenu();
    }

    public void DidPressCancelExit()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.MenuClose);
        m_confirmPanelAnimator.gameObject.SetActive(false);
    }

    public void DidPressKeepPlaying()
    {
        endTrialConfirmation.SetActive(false);
    }

    /// <summary>
    /// Each toggle change is applied and saved at once, so the pause menu does not need to save
    /// when it closes.
    /// </summary>
    public void ToggleBGM(bool isOn)
    {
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

    public void DidAdjustSensitivity(float displayedValue)
    {
        // Converts the slider position to the display scale, then divides by SENSITIVITY_MAX_VALUE
        // to store a fraction. The stored value therefore works out to displayedValue / slider
        // maxValue, the inverse of Start's mapping. For example, 50 on a slider with maxValue 100
        // stores 0.5.
        float trueSensitivity = displayedValue * (GameDataManager.SENSITIVITY_MAX_VALUE / this.sensitivitySlider.maxValue);

        this.controlSensitivityValue.text = Mathf.FloorToInt(trueSensitivity).ToString();
        SingletonBehaviour<PlayerDataManager>.Instance.SetDragSensitivity(trueSensitivity / GameDataManager.SENSITIVITY_MAX_VALUE);
    }

    public void DidPressChangeControlScheme()
    {
        // Each press cycles Tap → SwipeUp → Button → Tap. Tap is also the result when the current
        // scheme matches none of the cases.
        ActionControlScheme nextControlScheme = ActionControlScheme.Tap;
        switch (SingletonBehaviour<PlayerDataManager>.Instance.GetActionControlScheme())
        {
            case ActionControlScheme.Tap:
                nextControlScheme = ActionControlScheme.SwipeUp;
                break;
            case ActionControlScheme.SwipeUp:
                nextControlScheme = ActionControlScheme.Button;
                break;
            case ActionControlScheme.Button:
                nextControlScheme = ActionControlScheme.Tap;
                break;
        }

        SingletonBehaviour<PlayerDataManager>.Instance.SetActionControlScheme(nextControlScheme);
        this.SetDisplayedControlScheme(nextControlScheme);
    }

    public override void DidPressAndroidBack() {
        // Does nothing unless isFocused is set. Otherwise it runs the base handling and then the
        // resume path, which unpauses the game.
        if (isFocused) {
            base.DidPressAndroidBack();

            DidPressResume();
        }
    }

    private void SetDisplayedControlScheme(ActionControlScheme actionControlScheme)
    {
        // The label shows the enum name. Any value outside these three cases leaves the label
        // unchanged.
        switch (actionControlScheme)
        {
            case ActionControlScheme.Tap:
                this.controlSchemeValue.text = ActionControlScheme.Tap.ToString();
                break;
            case ActionControlScheme.SwipeUp:
                this.controlSchemeValue.text = ActionControlScheme.SwipeUp.ToString();
                break;
            case ActionControlScheme.Button:
                this.controlSchemeValue.text = ActionControlScheme.Button.ToString();
                break;
        }
    }
}
