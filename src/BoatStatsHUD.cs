using UnityEngine;
using UnityEngine.UI;

public class BoatStatsHUD : MonoBehaviour {

	[SerializeField]
	GameObject panel;

	// BOAT SPEED
	[SerializeField]
	[Header("Boat Speed")]
	Text _speedTierIndex;
    [SerializeField]
    Text _velocity;

	// SKIN STATS
	[SerializeField]
	[Header("Skin Stats")]
	Text _skinName;
	[SerializeField]
	Text _speedTiers;

	// SHARK STUFF
	[SerializeField]
	[Header("Shark Stuff")]
	Text _chaseImmunity;
    [SerializeField]
    Text _timeBelowMinimum;
    [SerializeField]
    Text _chaseState;
    [SerializeField]
    Image _chaseProgress;

	// REFERENCE TO BOAT AND SKIN
	Boat boat;
	ChaserGameManager chaserGameManager;

	bool startReading;

	/// <summary>
	/// Starts this instance.
	/// </summary>
	void Start()
    {
		// Logs an error on purpose as a warning if this debug panel is left in a build.
		Debug.LogError("This script should only be loaded in editor mode.");
	}

    /// <summary>
    /// Refreshes the stats, or toggles visibility on key press
    /// </summary>
	void Update() 
	{
		// R refreshes the stats and X shows or hides the panel; R wins if both are pressed in the
		// same frame.
		if(Input.GetKeyDown(KeyCode.R)) 
		{
			Refresh();
		}
		else if(Input.GetKeyDown(KeyCode.X))
		{
			ToggleClose();
		}
	}

    void Refresh(){

    }

	/// <summary>
	/// Toggles the panel visibility.
	/// </summary>
	void ToggleClose() 
	{
		panel.SetActive(!panel.activeSelf);
	}

}
