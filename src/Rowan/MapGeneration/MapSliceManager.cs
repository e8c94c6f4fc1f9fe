/*
 * Streams map slices along +z ahead of the boat and removes them behind it. A pattern chosen by
 * key from the PatternList feeds an area queue that opens with the pattern's transition; each area
 * contributes sliceCount slices, and its last one is flagged as the area end. UpdateSlices, given
 * the boat's z, spawns one slice per call near the front edge, reports slice and area progress to
 * GameDataManager and analytics, recycles the oldest slice, and passes z to the curve animator. A
 * pattern must be set, which runs ResetValues, before UpdateSlices.
 */
using System.Collections.Generic;
using UnityEngine;
using Tutorial;
using Lanretor.Events;
using Lanretor.Util;

namespace Rowan.MapGeneration
{
    public class MapSliceManager : MonoBehaviour

    {
        [SerializeField]
        [Header("Slice Data")]
        private PatternList _masterList;

        [SerializeField]
        private string _defaultPatternKey;

        [SerializeField]
        [Header("Spawn Patterns")]
        private float _spawnAheadDistance;

        [SerializeField]
        private float _rearCullDelta;

        [SerializeField]
        [Header("Curved World")]
        private MapCurveAnimator _animator;

        /// <summary>
        /// Ordered back to front: index 0 is the oldest live slice.
        /// </summary>
        [SerializeField]
        private List<MapSlice> _activeSlices;

        [SerializeField]
        private List<AreaData> _areaQueue;

        private AreaPattern _areaPattern;
        private AreaData _currentArea;

        private int _areasShown;

        private int _lastAreaListed;
        private int _remainingSlices;

        private float _frontDistance;
        private float _backDistance;

        private string _lastKey;

        private float _triggerSpawnNextSlice;
        private float _triggerOnNextSlice;
        private float _triggerOnNextArea;
        private float _triggerRecycleOldSlice;

        //outside interface

        public string CurrentAreaID
        {
            get
            {
                // This is the area being spawned, which runs ahead of the area holding the boat
                // (kept in GameDataManager.currentAreaID).
                return _currentArea.name;
            }
        }

        void OnEnable()
        {
            SingletonBehaviour<EventManager>.Instance.AddListener<Tutorial.TutorialActionEvent>(this.LoadActionEvent);
        }

        void OnDisable ()
        {

            EventManager em = SingletonBehaviour<EventManager>.Instance;

            if (em != null)
            {
                em.RemoveListener<Tutorial.TutorialActionEvent>(this.LoadActionEvent);
            }

        }
        
        private void LoadActionEvent (TutorialActionEvent actionEvent)
        {
            if (actionEvent.eventKey == "SLICE_PATTERN")
            {
                if (actionEvent.table.ContainsKey("patternKey"))
                {
                    SetAreaPattern((string)actionEvent.table["patternKey"]);
                }
            }
        }

        //hooks
        void Awake()
        {
            _activeSlices = new List<MapSlice>();
            
            _frontDistance = 0;
            _backDistance = -50;

            _triggerSpawnNextSlice = 0;
            _triggerOnNextSlice = 0;
            _triggerRecycleOldSlice = 0;

            _areaQueue = new List<AreaData>();

            _lastKey = null;
        }
        
        public AreaPattern PatternForKey(string key)
        {
            return _masterList.PatternForKey(key);
        }

        public void SetDefaultPattern(string areaPatternKey)
        {
            this._defaultPatternKey = areaPatternKey;
        }

        public void LoadDefaultPattern()
        {
            SetAreaPattern(_defaultPatternKey);
        }

        public void SetAreaPattern(string areaPatternKey)
        {
            //ignore pattern if key match 
            if(_areaPattern && _areaPattern.key == areaPatternKey)
            {
                // Asking for the active pattern again keeps the current run. Any other key, even
                // one that falls back to the same default, rebuilds everything through
                // ResetValues.
                return;
            }

            AreaPattern pattern = PatternForKey(areaPatternKey);

            if(!pattern)
            {
                // ResetValues needs a pattern, so the default key must exist in the master list.
                pattern = PatternForKey(_defaultPatternKey);
            }

            _areaPattern = pattern;
            ResetValues();
        }

        public void UpdateSlices (float boatZPosition)
        {
            //spawnChecks
            if(boatZPosition >= _triggerSpawnNextSlice)
            {
                SpawnNextSlice();
            }

            // This check comes before the recycle check, so when both fire in one call, index 0 is
            // still the slice just left. That holds while _rearCullDelta is at least 0 and below
            // the next slice's length.
            if(boatZPosition >= _triggerOnNextSlice)
            {
                // The boat has moved from index 0 into index 1, whose far end becomes the next
                // trigger; this needs at least two live slices.
                _triggerOnNextSlice = _activeSlices[1].transform.position.z + _activeSlices[1].sliceLength;

                GameDataManager.Instance.currentRunData.slicesCompleted++;
                GameDataManager.Instance.currentRunData.areaSlicesCompleted++;
                RMAnalyticsHelper.OnSliceCompleted(GameDataManager.Instance.currentRunData);

                // The flag on an area's last slice marks the boundary, so the area completes and
                // the boat's area ID moves to the next slice's area.
                if(_activeSlices[0].lastSliceInArea)
                {
                    GameDataManager.Instance.currentRunData.areasCompleted++;
                    RMAnalyticsHelper.OnAreaCompleted(GameDataManager.Instance.currentRunData);

                    GameDataManager.Instance.currentAreaID = _activeSlices[1].areaID;
                    RMAnalyticsHelper.OnAreaEntered(Mathf.FloorToInt(SingletonBehaviour<GameManager>.Instance.CurrentDistance));
                }

                GameDataManager.Instance.currentSliceID = _activeSlices[1].sliceID;
                RMAnalyticsHelper.OnSliceEntered(Mathf.FloorToInt(SingletonBehaviour<GameManager>.Instance.CurrentDistance));
            }
            
            //despawnChecks
            if(boatZPosition >= _triggerRecycleOldSlice)
            {
                ReturnPreviousSlice();
                // The trigger moves to the new oldest slice: one at z 20 with length 20 and a
                // delta of 10 is culled once the boat reaches 50.
                _triggerRecycleOldSlice = _activeSlices[0].transform.position.z + _activeSlices[0].sliceLength + _rearCullDelta;
            }

            //curved world stuff
            _animator.SetPosition(boatZPosition);
        }

        public void ResetValues()
        {
            int slices = _activeSlices.Count;
            _areasShown = 0;
            for(int i = 0; i < slices; i++)
            {
                ReturnPreviousSlice();
            }

            _frontDistance = _backDistance = 0;
            _lastAreaListed = _remainingSlices = 0;

            _areaQueue.Clear();
            // The queue always opens with the transition area. Because _remainingSlices is 0,
            // SpawnNextSlice takes it off the queue as the first area.
            _areaQueue.Add(_areaPattern.transition);
            PopulateAreaQueue();
            _currentArea = _areaQueue[0];

            // Only one slice is spawned here; the rest follow from UpdateSlices, one per call,
            // while the spawn trigger lags the front edge.
            SpawnNextSlice();

            _triggerOnNextSlice = _activeSlices[0].transform.position.z + _activeSlices[0].sliceLength;
            _triggerRecycleOldSlice = _triggerOnNextSlice + _rearCullDelta;

            GameDataManager.Instance.currentSliceID = _activeSlices[0].sliceID;
            GameDataManager.Instance.currentAreaID = _activeSlices[0].areaID;

            _animator.ResetValues();
        }

        public void QuickResetValues()
        {
            int slices = _activeSlices.Count;
            _areasShown = 0;
            for(int i = 0; i < slices; i++)
            {
                ReturnPreviousSlice();
            }

            // The discarded slices are credited back to the current area's budget and the queue is
            // kept. The run then resumes its pattern after a transition slice that counts against
            // no area.
            _remainingSlices += slices;

            _frontDistance = _backDistance = 0;

            _animator.ResetValues();
            GenerateSlice(_areaPattern.transition, false);
            SpawnNextSlice();

            _triggerOnNextSlice = _activeSlices[0].transform.position.z + _activeSlices[0].sliceLength;
            _triggerRecycleOldSlice = _triggerOnNextSlice + _rearCullDelta;

            GameDataManager.Instance.currentSliceID = _activeSlices[0].sliceID;
            GameDataManager.Instance.currentAreaID  = _activeSlices[0].areaID;
        }

        //internal
        private void SpawnNextSlice()
        {
            if (_remainingSlices <= 0)
            {
                GetNextArea();
                _triggerOnNextArea = _frontDistance;
            }

            // This flags an area's last slice: with sliceCount 3 the budget goes 3, 2, 1, and the
            // third spawn asks for the last tile. A null pick still uses up one count.
            GenerateSlice(_currentArea, _remainingSlices == 1);
            // With a front edge at 200 and a spawn-ahead of 100, the next slice spawns once the
            // boat reaches z 100.
            _triggerSpawnNextSlice = _frontDistance - _spawnAheadDistance;
            _remainingSlices--;
        }

        private void GetNextArea()
        {
            _currentArea = _areaQueue[0];
            _areaQueue.RemoveAt(0);

            // Refilling below 8 keeps at least 10 entries queued, or 11 when the last area added
            // brings its transition with it.
            if(_areaQueue.Count < 8)
            {
                PopulateAreaQueue();
            }

            _remainingSlices = _currentArea.sliceCount;
        }

        private void PopulateAreaQueue()
        {
            while(_areaQueue.Count < 10)
            {
                AreaData data = _areaPattern.AreaDataForIndex(_lastAreaListed++);
                _areaQueue.Add(data);
                if(data.useTransitionSliceAfter)
                    _areaQueue.Add(_areaPattern.transition);
            }
        }

        private void GenerateSlice(AreaData area, bool useLastTile)
        {
            AreaSlice slice;
            if(useLastTile && area.HasLastTile())
            {
                slice = area.lastTile;
            }
            else
            {
                slice = area.GetRandomSlice(_lastKey);
            }

            if(slice != null)
            {
                _lastKey = slice.key;

                GameObject instance = Instantiate(slice.prefab);
                instance.transform.position = new Vector3(0, 0, _frontDistance);
                instance.transform.SetParent(this.transform);

                MapSlice sliceController = instance.GetComponent<MapSlice>();
                // The flag follows the request even when the area has no last tile and a random
                // slice was used instead, so area boundaries still register.
                sliceController.lastSliceInArea = useLastTile;

                sliceController.sliceID = slice.key;
                sliceController.areaID = area.name;

                _frontDistance += sliceController.sliceLength;
                _activeSlices.Add(sliceController);
            }
        }

        private void ReturnPreviousSlice()
        {
            if(_activeSlices.Count > 0)
            {
                MapSlice slice = _activeSlices[0];

                _backDistance += slice.sliceLength;

                _activeSlices.Remove(slice);
                // Recycle runs before Destroy so child placers return their objects while the
                // slice still exists.
                slice.Recycle();
                Destroy(slice.gameObject);
            }
        }
    }
}
