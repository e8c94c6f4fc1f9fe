/*
 * Trial-offer screen: ShowTrialCharacter looks up the offered character, spawns its shop model
 * under spawnRoot with the chosen skin, applies legendary-rarity background and particles, and
 * starts a spin coroutine. Accepting starts the trial in player data, reloads the game's character
 * and plays the intro; closing records a decline and hides the frame. The model and particle from
 * an earlier showing are destroyed or despawned before new ones are made.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Recycler;
using Characters;
using Lanretor.Ads;
using EnhancedUI.EnhancedScroller;
using System.Collections;
using Lanretor.Util;
using RowanMcpaddles;

public class TrialFrame : ScalingFrame
{
    /// <summary>
    /// Multiplies the character's positionOffsetSelected to get the model's local position in this
    /// frame.
    /// </summary>
    private const float CSF_TO_TF_MAGIC_NUMBER = 0.004285714f;

    [SerializeField] private Text trialName;
    [SerializeField] private Image backgroundGradient;

    public CharacterList characterList;
    public Transform spawnRoot;

    private CharacterData data;
    private GameObject characterModel;
    private CharacterSkinItem selectedCharacter;
    [SerializeField] protected RarityList rarityList;
    private RarityData rarityData;
    private GameObject particle;

    private Coroutine rotateRoutine;

    public void ShowCharacterInfo()
    {
        RMFrameManager.Instance.ShowCharacterStats (data);
    }

    public void LoadParticles()
    {
        if (particle != null)
        {
            ObjectRecycler.Instance.Despawn(particle);
        }

        // The particle comes from the recycler pool, so it is despawned back to the pool rather
        // than destroyed.
        string particlePath = rarityData.selectParticleKey;
        particle = ObjectRecycler.Instance.Spawn(particlePath);
        particle.transform.SetParent(transform);
        particle.transform.localPosition = Vector3.up * -165f;
        particle.transform.localScale = Vector3.one * 330f;
        particle.GetComponent<ParticleSystem>().Play();
    }

	public void ShowTrialCharacter(CharacterSkinItem characterItem)
	{
        selectedCharacter = characterItem;

		data = characterList.CharacterDataForKey (characterItem.characterKey);
        // The trial always uses Legendary rarity styling; the character's own rarity is not read.
        rarityData = rarityList.DataForRarity(CharacterRarity.Legendary);

		if (characterModel != null) {
			Destroy (characterModel);
		}

		// Instantiated under the frame and then reparented to spawnRoot; position and scale are
		// set after reparenting, so they are relative to spawnRoot.
		characterModel = Instantiate (data.shopPrefab, transform);
		characterModel.transform.SetParent(spawnRoot);

		characterModel.transform.localPosition = data.positionOffsetSelected * CSF_TO_TF_MAGIC_NUMBER;

		characterModel.transform.localScale = Vector3.one;
		trialName.text = Localizer.GetText(Localizer.GetCharacterTitleKey(data.key + ".default"));
        backgroundGradient.color = rarityData.backgroundColor;

		CharacterSkin skin = data.ShopSkinForKey (characterItem.skinKey);
		CharacterSkinPlacer placer = characterModel.GetComponent<CharacterSkinPlacer> ();
		// Placers are reloaded on the fresh instance before the skin is placed on it.
		placer.ReloadPlacers ();
		placer.PlaceCharacterSkin (skin);
		characterModel.transform.rotation = CharacterData.RotationForCharacterDirection (data.facingDirection);

        LoadParticles();

        placer.SetTint(0f);

        StartRotation();

        RMAnalyticsHelper.OnTrialOfferPrompted(selectedCharacter.characterKey);
    }
	
    public void StartRotation()
    {
        // Stops any earlier spin, so only one coroutine rotates the model.
        if (rotateRoutine != null) { StopCoroutine(rotateRoutine); }
        rotateRoutine = StartCoroutine(RotateModelContinuous());
    }

    IEnumerator RotateModelContinuous()
	{
		while (true) {
			Vector3 rotateVector = new Vector3 (0, 90, 0);
			// Turns 90 degrees per second around Y regardless of frame rate; the loop runs until
			// the coroutine is stopped or the object is disabled.
			characterModel.transform.Rotate (rotateVector * Time.deltaTime);
			yield return null;
		}
	}

    public void DidStartTrial() 
    {
        // Nothing happens unless ShowTrialCharacter has set a character.
        if (selectedCharacter != null) {
            PlayerDataManager.Instance.ResetTrialCounter(true);
            PlayerDataManager.Instance.StartTrialCharacter(selectedCharacter);
            RMAnalyticsHelper.OnCharacterSelected(selectedCharacter.characterKey, CharacterOrSkinSelectLocation.TrialOffer);

            ((ChaserGameManager)GameManager.Instance).ReloadCharacter();
            RMAnalyticsHelper.OnTrialOfferAccepted(selectedCharacter.characterKey);

            RMFrameManager.Instance.HideAll(true);
            GameManager.Instance.PlayIntro();
        }
    }

    public void DidPressClose()
    {
        // A decline resets the trial counter with false, where acceptance passes true.
        PlayerDataManager.Instance.ResetTrialCounter(false);
        RMAnalyticsHelper.OnTrialOfferDeclined(selectedCharacter.characterKey);
        RMFrameManager.Instance.HideCurrent(true);
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

}
