/*
 * Holds the character, trial and powerup lists set in the inspector, plus per-run counters in a
 * GameRunInfo struct and tutorial and shop-location flags. Awake sorts the screen once into a
 * static asset size and aspect ratio readable without an instance. The static Instance is set not
 * in Awake but when LoadPromise starts its coroutine, and the promise resolves one frame later, so
 * callers wait on it before using Instance.
 */
using Rowan.MapGeneration;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uPromise;

public class GameDataManager : MonoBehaviour
{
    #region Enums

    public enum ScreenAspectRatio
    {
        Widescreen,
        Rectangle
    }

    public enum AssetSize
    {
        X4,
        X2,
        X1
    }

    #endregion // Enums

    #region Structs

    /// <summary>
    /// As a struct, calls on the currentRunData field change it in place, while a copy taken into a
    /// local changes only that copy.
    /// </summary>
    public struct GameRunInfo
    {
        public int areasCompleted;
        public int slicesCompleted;
        public int continuesUsed;
        public int stuntsPerformed;
        public int powerUpsUsed;
        public int snapshotsTaken;
        public int coinsPickedUp;
        public float startTime;
        public FailureReason currentFailureReason;

        public FailureReason currentTutorialFailureReason;
        public int tutorialDuration;

        public int areaSlicesCompleted;
        public int areaCoinsPickedUp;
        public int areaStartDistance;
        public float areaStartDuration;
        public int areaStartScore;

        public int sliceCoinsPickedUp;
        public int sliceStartDistance;
        public float sliceStartDuration;
        public int sliceStartScore;

        /// <summary>
        /// Zeroes the counters and sets the reason to Default; currentTutorialFailureReason and
        /// tutorialDuration keep their values.
        /// </summary>
        public void Reset()
        {
            areasCompleted = 0;
            slicesCompleted = 0;
            continuesUsed = 0;
            stuntsPerformed = 0;
            powerUpsUsed = 0;
            snapshotsTaken = 0;
            coinsPickedUp = 0;
            startTime = 0;
            currentFailureReason = FailureReason.Default;
            areaSlicesCompleted = 0;
            areaCoinsPickedUp = 0;
            areaStartDistance = 0;
            areaStartDuration = 0;
            areaStartScore = 0;
            sliceCoinsPickedUp = 0;
            sliceStartDistance = 0;
            sliceStartDuration = 0;
            sliceStartScore = 0;
        }

        public void SetFailureReasonFromObstacleType(ObstacleType obstacleType)
        {
            // Obstacle types without a case here leave currentFailureReason unchanged.
            switch (obstacleType)
            {
                case ObstacleType.Moving:
                    currentFailureReason = FailureReason.MovingObstacle;
                    break;
                case ObstacleType.Stationary:
                    currentFailureReason = FailureReason.StationaryObstacle;
                    break;
                case ObstacleType.Land:
                    currentFailureReason = FailureReason.RiverEdge;
                    break;
                case ObstacleType.Chaser:
                    currentFailureReason = FailureReason.Chaser;
                    break;
                case ObstacleType.Projectile:
                    currentFailureReason = FailureReason.Projectile;
                    break;
            }
        }

        public void UpdateTutorialValues()
        {
            // Copies the reason current at the call, so call it after the run's failure reason has
            // been set.
            currentTutorialFailureReason = currentFailureReason;
            tutorialDuration = RMAnalyticsHelper.GetDuration(startTime);
        }
    }

    #endregion // Structs

    #region Constants

    public const float DEFAULT_FULL_TURN_CENTIMETERS = 4.0f;
    public const float MAX_FULL_TURN_CENTIMETERS = 5.0f;
    public const float MIN_FULL_TURN_CENTIMETERS = 3.0f;
    /// <summary>
    /// Equals MAX minus MIN, 5 - 3.
    /// </summary>
    public const float MIN_TO_MAX_FULL_TURN_CENTIMETERS = 2.0f;
    public const float SENSITIVITY_MAX_VALUE = 100.0f;

    #endregion // Constants

    #region Static Fields

    static GameDataManager _instance = null;

    /// <summary>
    /// Static, so the last computed values remain readable between Awake calls, and each Awake
    /// recomputes them.
    /// </summary>
    static ScreenAspectRatio _aspectRatio = default(ScreenAspectRatio);
    static AssetSize _assetSizeSuffix = default(AssetSize);

    #endregion // Static Fields

    #region Serialized Inspector Fields

    [SerializeField]
    CharacterList _characterList = default(CharacterList);
    [SerializeField]
    TrialCharacterList _trialCharacters = default(TrialCharacterList);
    [SerializeField]
    CharacterStuntPowerupList _powerupList = default(CharacterStuntPowerupList);

    #endregion // Serialized Inspector Fields

    public string currentSliceID;
    public string currentAreaID;

    public float tutorialStartTime = 0;

    bool _shouldShowRivrTutorial = false;

    public string currentTutorialActive = string.Empty;

    public bool didWatchAdsOnPostGame = false;
    public ShopItemPurchaseLocation shopAccessLocation = ShopItemPurchaseLocation.QuickShop;
    public GachaponPurchaseLocation gachaAccessLocation = GachaponPurchaseLocation.CharacterSelection;

    /// <summary>
    /// Until Reset or assignment, default leaves every counter zero and both failure reasons at the
    /// enum's zero value.
    /// </summary>
    public GameRunInfo currentRunData = default(GameRunInfo);

    #region Static Properties

    /// <summary>
    /// Null until LoadInitialServices has started running.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            return _instance;
        }
    }
    public static ScreenAspectRatio AspectRatio
    {
        get
        {
            return _aspectRatio;
        }
    }
    public static AssetSize AssetSizeSuffix
    {
        get
        {
            return _assetSizeSuffix;
        }
    }
    public CharacterList CharacterList
    {
        get
        {
            return _characterList;
        }
    }
    public TrialCharacterList TrialCharacters
    {
        get
        {
            return _trialCharacters;
        }
    }
    public CharacterStuntPowerupList PowerupList
    {
        get
        {
            return _powerupList;
        }
    }

    #endregion // Static Properties

    #region Public Properties

    public string ServiceName
    {
        get
        {
            return "GameDataManager";
        }
    }
    public string GameVersion
    {
        get
        {
            return string.Format("Game Version: {0}", Application.version);
        }
    }
    public string RawGameVersion
    {
        get
        {
            return Application.version;
        }
    }
    public bool ShouldShowRivrTutorial
    {
        get { return _shouldShowRivrTutorial; }
    }

    /// <summary>
    /// True until the player data records the TUT_INITIAL key.
    /// </summary>
    public bool IsInitialTutorialActive
    {
        get
        {
            return !(PlayerDataManager.Instance.IsTutorialKeyAdded("TUT_INITIAL"));
        }
    }

    #endregion // Public Properties

    void Awake()
    {
        CalculateAssetSize();
        CalculateAspectRatio();
    }

    /// <summary>
    /// Buckets by the longer side: 1920x1080 gives X4, 1024x768 gives X2 because 1024 is at least
    /// 920, and 800x480 gives X1.
    /// </summary>
    private void CalculateAssetSize()
    {
        float maxDimension = Mathf.Max(Screen.width, Screen.height);

        if (maxDimension >= 1300)
        {
            _assetSizeSuffix = AssetSize.X4;
        }
        else if (maxDimension >= 920)
        {
            _assetSizeSuffix = AssetSize.X2;
        }
        else
        {
            _assetSizeSuffix = AssetSize.X1;
        }
    }

    /// <summary>
    /// Picks the nearer reference ratio: 1920x1080 gives 1.778, matching 16:9 for Widescreen;
    /// 1024x768 gives 1.333 for Rectangle; an exact tie falls to Rectangle. Dividing longer by
    /// shorter makes portrait and landscape equal.
    /// </summary>
    private void CalculateAspectRatio()
    {
        float maxDimension = Mathf.Max(Screen.width, Screen.height);
        float minDimension = Mathf.Min(Screen.width, Screen.height);

        float ratio = maxDimension / minDimension;

        float wideScreenDifference = Mathf.Abs(ratio - (16f / 9f));
        float rectangleDifference = Mathf.Abs(ratio - 1.33333f);

        if (wideScreenDifference < rectangleDifference)
        {
            _aspectRatio = ScreenAspectRatio.Widescreen;
        }
        else
        {
            _aspectRatio = ScreenAspectRatio.Rectangle;
        }
    }

    /// <summary>
    /// StartCoroutine runs LoadInitialServices up to its first yield at once, so Instance is
    /// already set when this returns; the promise resolves on the next frame.
    /// </summary>
    public uPromise.Promise LoadPromise()
    {
        Deferred deferred = new Deferred();

        StartCoroutine(LoadInitialServices(deferred));

        return deferred.Promise;
    }

    /// <summary>
    /// Called with no argument it turns the flag on.
    /// </summary>
    public void UpdateShouldShowRivrTutorial(bool value = true)
    {
        _shouldShowRivrTutorial = value;
    }

    private IEnumerator LoadInitialServices(Deferred deferred)
    {
        _instance = this;

        yield return null;

        deferred.Resolve();
    }
}
