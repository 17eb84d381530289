/*
 * Keeps pools of reusable instances keyed by prefab name, with a singleton that is found or
 * created lazily, and spreads spawn and activate work across frames. Spawn takes an instance from
 * the name's Pool2ObjectData, places and activates it, then broadcasts OnSpawned. Despawn
 * broadcasts OnDespawned or OnDespawnedSilent, deactivates the instance and parents it back under
 * the pool. Each Update destroys idle despawned copies, works through queued spawn groups, then
 * queued single spawns, then activate groups in the frame time left. Outside play mode, group
 * calls run at once with plain instantiation.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Utilities
{
    /// <summary>
    /// Arguments of one deferred Spawn call, queued by SpawnOverFrames and replayed in Update.
    /// </summary>
    public class SpawnOverFramesData
    {
        public Transform prefab;
        public Vector3 position;
        public Quaternion rotation;
        public Transform newParent;

        public SpawnOverFramesData(Transform p, Vector3 pos, Quaternion rot, Transform par)
        {
            prefab = p;
            position = pos;
            rotation = rot;
            newParent = par;
        }
    }

    /// <summary>
    /// Instances are filed by name, so Spawn renames each clone to its prefab's name. Renaming a
    /// spawned instance would send its Despawn to another bucket.
    /// </summary>
    public class Pool : MonoBehaviour
    {
        // don't want to check strings everytime we spawn or despawn so caching it
        public const string SPAWNED_MESSAGE_NAME = "OnSpawned";
        public const string DESPAWNED_MESSAGE_NAME = "OnDespawned";
        /// <summary>
        /// Broadcast in place of OnDespawned when Despawn is called with isNormalDespawn false.
        /// </summary>
        const string DESPAWNED_SILENT_MESSAGE_NAME = "OnDespawnedSilent";

        /// <summary>
        /// Set by Initialize. It is the default parent for spawned instances and the parent every
        /// despawned instance returns to.
        /// </summary>
        Transform _myTransform;
        public Transform MyTransform
        {
            get { return _myTransform; }
        }

        //Controls whether messages to objects should be broadcast outside play mode
        public bool BroadcastMessagesOutOfPlayMode = false;

        private static Pool _instance;
        /// <summary>
        /// Returns the pool registered in Awake, else the first Pool found in the scene, else a new
        /// GameObject named Pool with this component. The result is cached until OnDestroy clears
        /// it.
        /// </summary>
        public static Pool Instance
        {
            get
            {
                // Found or created lazily; Initialize also runs in Awake, so an instance
                // registered there already has its MyTransform.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Pool>();
                    if (_instance == null)
                        _instance = new GameObject("Pool").AddComponent<Pool>();
                    _instance.Initialize();
                }

                return _instance;
            }
        }

        /// <summary>
        /// One bucket per prefab name. DataDictionaryKeys repeats the keys in insertion order so
        /// CheckFlush can walk them by index.
        /// </summary>
        private Dictionary<string, Pool2ObjectData> DataDictionary = new Dictionary<string, Pool2ObjectData>();
        private List<string> DataDictionaryKeys = new List<string>();

        /// <summary>
        /// Single spawns queued by the public SpawnOverFrames, drained in Update up to
        /// AllowedSpawnCountPerFrame per frame.
        /// </summary>
        [Header("Spawn Over Frames Properties")]
        Queue<SpawnOverFramesData> _singleObjectSpawnDataList = new Queue<SpawnOverFramesData>();
        /// <summary>
        /// Activate groups waiting their turn; the group in progress is held in
        /// CurrentPoolActivateObjectDataGroup.
        /// </summary>
        public Queue<PoolActivateObjectDataGroup> ActivateGroupQueue = new Queue<PoolActivateObjectDataGroup>();
        public PoolActivateObjectDataGroup CurrentPoolActivateObjectDataGroup;
        /// <summary>
        /// Index of the last handled entry in the current activate group. It starts at -1 because
        /// the loop increments before reading.
        /// </summary>
        public int CurrentActivateGroupObjectDataIndex = -1;
        /// <summary>
        /// Collects the objects handled in the current group, only when the group has a callback,
        /// and is passed to that callback when the group ends.
        /// </summary>
        public PoolActivateResultDataGroup CurrentPoolActivateResultDataGroup;
        /// <summary>
        /// Spawn groups from SpawnGGenGroup, worked through like activate groups with their own
        /// index and result.
        /// </summary>
        public Queue<PoolSpawnObjectDataGroup> GenSpawnGroupQueue = new Queue<PoolSpawnObjectDataGroup>();
        public PoolSpawnObjectDataGroup CurrentPoolSpawnObjectDataGroup;
        public int CurrentSpawnGroupObjectDataIndex = -1;
        public PoolSpawnResultDataGroup CurrentPoolSpawnResultDataGroup;



        /// <summary>
        /// Creates an empty bucket the first time a name is seen, keeping DataDictionary and
        /// DataDictionaryKeys in step. Repeated names are ignored.
        /// </summary>
        public void CheckAddPool2ObjectData(string name)
        {
            if (DataDictionary.ContainsKey(name) == false)
            {
                DataDictionary.Add(name, new Pool2ObjectData());
                DataDictionaryKeys.Add(name);
            }
        }


        /// <summary>
        /// Empties each bucket's collections without destroying the instances in them, then clears
        /// the static reference so Instance looks again.
        /// </summary>
        void OnDestroy()
        {
            foreach (KeyValuePair<string, Pool2ObjectData> entry in DataDictionary)
            {
                entry.Value.Spawned.Clear();
                entry.Value.Despawned.Clear();
            }

            DataDictionary.Clear();
            DataDictionaryKeys.Clear();

            // needed for if the object is not destoryed on load
            _instance = null;
        }

        /// <summary>
        /// Only the first pool to wake becomes the singleton. A later pool still sets its own
        /// transform but is not registered.
        /// </summary>
        void Awake()
        {
            Initialize();
            if (_instance == null)
                _instance = this;
        }

        void Initialize()
        {
            _myTransform = transform;
        }

        /// <summary>
        /// Marks a prefab's bucket as exempt from flushing or open to it, creating the bucket if
        /// needed; flushable false sets IsUnflushable true.
        /// </summary>
        public void SetFlushable(Transform prefab, bool flushable)
        {
            CheckAddPool2ObjectData(prefab.name);
            DataDictionary[prefab.name].IsUnflushable = !flushable;
        }

        /// <summary>
        /// Instantiates outside any bucket, so the copy is never reused. It keeps its world
        /// placement while being parented under parent, or under the pool when parent is null.
        /// </summary>
        public GameObject SpawnUnpooled(GameObject prefab, Transform parent = null)
        {
            GameObject obj = Instantiate(prefab);
            Transform actualParent = parent != null ? parent : MyTransform;
            obj.transform.SetParent(actualParent, true);
            return obj;
        }

        /// <summary>
        /// With isActive false, the prefab is briefly deactivated so the copy starts inactive, then
        /// the prefab's own active state is put back.
        /// </summary>
        public GameObject SpawnUnpooled(GameObject prefab, Vector3 position, Transform parent = null, bool isActive = true)
        {
            GameObject obj;
            if (isActive)
            {
                obj = Instantiate(prefab);
            }
            else
            {
                bool isActiveState = prefab.activeSelf;
                prefab.SetActive(false);
                obj = Instantiate(prefab);
                prefab.SetActive(isActiveState);
            }

            Transform actualParent = parent != null ? parent : MyTransform;
            obj.transform.SetParent(actualParent, true);
            obj.transform.position = position;
            return obj;
        }

        /// <summary>
        /// Adds count inactive copies to the name's despawned queue under the pool without sending
        /// OnSpawned. A count of 0 or less adds none but still creates the bucket.
        /// </summary>
        public void SpawnToDespawned(Transform prefab, int count)
        {
            var name = prefab.name;

            CheckAddPool2ObjectData(name);

            for (int i = 0; i < count; ++i)
            {
                DataDictionary[name].SpawnToDespawned(prefab, MyTransform);
            }
        }

        /// <summary>
        /// Reuses the oldest despawned instance of this prefab name or creates a new one. It then
        /// parents the instance, places it in world space and activates it before broadcasting
        /// OnSpawned.
        /// </summary>
        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform newParent = null)
        {
            var name = prefab.name;
            Transform clone = null;

            CheckAddPool2ObjectData(name);

            clone = DataDictionary[name].Spawn(prefab);

            if (newParent == null)
            {
                newParent = _myTransform;
            }

            clone.SetParent(newParent);

            clone.position = position;
            clone.rotation = rotation;
            // Renaming to the prefab name drops the suffix Instantiate adds, and Despawn relies on
            // this name to find this bucket.
            clone.name = prefab.name;
            clone.gameObject.SetActive(true);

            // Send 'spawned' message (different to awake because we can repeatedly spawn the same instance)
            if (!Application.isPlaying && !BroadcastMessagesOutOfPlayMode)
            {
                Debug.LogWarning("Skipping OnSpawned in edit mode - not playing!");
            }
            else
            {
                clone.BroadcastMessage(SPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
            }

            return clone;
        }

        /// <summary>
        /// Files the instance under its current name and creates a bucket if that name is new, so
        /// an object never spawned through the pool is still accepted.
        /// </summary>
        public void Despawn(Transform instance, bool isNormalDespawn = true)
        {
            var name = instance.name;
            
            CheckAddPool2ObjectData(name);


            // Send a despawned message - need to remove from the spawned list - that way it can be garbage collected
            if (!Application.isPlaying && !BroadcastMessagesOutOfPlayMode)
            {
                Debug.LogWarning("Skipping OnSpawned in edit mode - not playing!");
            }
            else
            {
                if (isNormalDespawn)
                {
                    // The message goes out while the object is still active, before it is
                    // deactivated below.
                    instance.BroadcastMessage(DESPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    instance.BroadcastMessage(DESPAWNED_SILENT_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
                }
            }

            instance.gameObject.SetActive(false);

            DataDictionary[name].Despawn(instance);

            // Reparenting under the pool keeps despawned copies out of their former parent's
            // hierarchy, so destroying that parent leaves them in the queue.
            instance.SetParent(_myTransform);
        }

        #region Enhancements

        /// <summary>
        /// Queues the call for a later Update instead of spawning now, and returns nothing. The
        /// queue used is the singleton's, whichever pool this is called on.
        /// </summary>
        public void SpawnOverFrames(Transform prefab, Vector3 position, Quaternion rotation, Transform newParent = null)
        {
            _instance._singleObjectSpawnDataList.Enqueue(new SpawnOverFramesData(prefab, position, rotation, newParent));
        }

        /// <summary>
        /// Replays a queued call through the normal Spawn.
        /// </summary>
        private void SpawnOverFrames(SpawnOverFramesData data)
        {
            Spawn(data.prefab, data.position, data.rotation, data.newParent);
        }

        /// <summary>
        /// Destroys despawned copies of buckets that are flushable, have nothing spawned and were
        /// last used more than FlushTimeoutSeconds ago, stopping once FlushAllowedDestroyFrameTime
        /// of real time is used. Example: with timeout 5 and Time.time 100, a bucket last used at
        /// 94 is flushed and one last used at 96 is kept. Each call walks the keys from the first,
        /// at most once.
        /// </summary>
        private void CheckFlush()
        {
            if(DataDictionaryKeys.Count == 0)
            {
                return;
            }

            // Check if we should flush every n seconds
            if (Time.timeScale > 0 && PoolSettings.Instance.ShouldTrackFlush)
            {
                // Two clocks are used: destroyEndTime is a real-time deadline for this call, while
                // flushTime is compared with LastUsageTime values taken from Time.time.
                var destroyEndTime = PoolSettings.Instance.FlushAllowedDestroyFrameTime + Time.realtimeSinceStartup;
                var flushTime = Time.time - PoolSettings.Instance.FlushTimeoutSeconds;

                int i = 0;
                var trackedKeys = DataDictionaryKeys;
                var trackedCount = trackedKeys.Count;
                while (destroyEndTime > Time.realtimeSinceStartup)
                {
                    var data = DataDictionary[trackedKeys[i]];
                    if (!data.IsUnflushable &&
                        data.IsSpawnedEmpty &&
                        data.LastUsageTime < flushTime)
                    {
                        // The inner loop shares the deadline, so a large bucket can be left partly
                        // destroyed and is continued on a later frame.
                        while (destroyEndTime > Time.realtimeSinceStartup && data.Despawned.Count > 0)
                        {
                            var instance = data.DequeueDespawned();
                            if (instance != null)
                            {
                                Destroy(instance.gameObject);
                            }
                            else
                            {
                                Debug.LogError("Pool Flush attempted to destroy a null object - destroyed by scene change while flushing.");
                            }
                        }
                    }

                    ++i;
                    if (i >= trackedCount)
                        break;
                }
            }
        }

        /// <summary>
        /// Removes an instance from its bucket's spawned set and destroys it. The instance's name
        /// must already be a key, since the dictionary is indexed directly.
        /// </summary>
        public void DestroyInstance(Transform instance)
        {
            var data = DataDictionary[instance.name];
            data.Spawned.Remove(instance);
            Destroy(instance.gameObject);
        }

        /// <summary>
        /// Frame order is flush, then spawn groups within AllowedFrameTime, then queued single
        /// spawns, then activate groups in whatever part of AllowedFrameTime the spawn steps left.
        /// Example: with a budget of 0.0166 and 0.010 already used, 0.0066 seconds remain for
        /// activation; if nothing remains, the activate loop does no work that frame. Flush time is
        /// not counted, since currentTime is read after CheckFlush.
        /// </summary>
        private void Update()
        {
            CheckFlush();


            
            float currentTime = Time.realtimeSinceStartup;
            SpawnObjectDataGroupOverFrames(currentTime, PoolSettings.Instance.AllowedFrameTime);



            // Spawn Over Frames
            if (_singleObjectSpawnDataList.Count > 0)
            {
                int i = 0;
                // Single spawns are limited by count only, not by time. The loop stops early once
                // the queue is empty, and a limit of 0 or less spawns none.
                while (PoolSettings.Instance.AllowedSpawnCountPerFrame > i)
                {
                    SpawnOverFramesData data = _singleObjectSpawnDataList.Dequeue();
                    SpawnOverFrames(data);

                    ++i;

                    if (_singleObjectSpawnDataList.Count == 0)
                    {
                        break;
                    }
                }
            }

            float endTime = Time.realtimeSinceStartup;
            float remainingTime = PoolSettings.Instance.AllowedFrameTime - (endTime - currentTime);
            ChangeActiveObjectDataGroupOverFrames(endTime, remainingTime);
        }





        #region GGen

        /// <summary>
        /// Works through the current activate group one entry per step, up to
        /// AllowedActivateCountPerFrame steps and until allowedTime has passed after startTime,
        /// keeping its place between frames. Reaching the end of a group costs one step: it calls
        /// the group's callback, then takes the next queued group or clears the current state.
        /// Example: a group of 3 entries with room for 10 steps uses 4 steps, and the fourth
        /// finishes it.
        /// </summary>
        void ChangeActiveObjectDataGroupOverFrames(float startTime, float allowedTime)
        {

            if(ActivateGroupQueue.Count > 0 && CurrentPoolActivateObjectDataGroup == null)
            {
                CurrentPoolActivateObjectDataGroup = ActivateGroupQueue.Dequeue();
                CurrentActivateGroupObjectDataIndex = -1;
                CurrentPoolActivateResultDataGroup = new PoolActivateResultDataGroup();
            }

            if (CurrentPoolActivateObjectDataGroup != null)
            {
                int i = 0;
                float maxDurationTime = startTime + allowedTime;
                while (PoolSettings.Instance.AllowedActivateCountPerFrame > i && Time.realtimeSinceStartup < maxDurationTime)
                {
                    // Incrementing before the bounds check is why the index starts at -1, so the
                    // first step reads entry 0.
                    ++CurrentActivateGroupObjectDataIndex;
                    ++i;

                    if(CurrentActivateGroupObjectDataIndex < CurrentPoolActivateObjectDataGroup.ActivateData.Count)
                    {
                        var activateData = CurrentPoolActivateObjectDataGroup.ActivateData[CurrentActivateGroupObjectDataIndex];
                        if(CurrentPoolActivateObjectDataGroup.MyActivateType == ActivateType.Activate)
                        {
                            activateData.Object.SetActive(true);
                        }
                        else if (CurrentPoolActivateObjectDataGroup.MyActivateType == ActivateType.Deactivate)
                        {
                            activateData.Object.SetActive(false);
                        }
                        else if (CurrentPoolActivateObjectDataGroup.MyActivateType == ActivateType.Despawn)
                        {
                            Pool.Instance.Despawn(activateData.Object.transform);
                        }

                        // Objects are recorded only when a callback will read them.
                        if(CurrentPoolActivateObjectDataGroup.Callback != null)
                        {
                            CurrentPoolActivateResultDataGroup.ActivatedObjects.Add(activateData.Object);
                        }
                    }
                    else
                    {
                        if (CurrentPoolActivateObjectDataGroup.Callback != null)
                        {
                            CurrentPoolActivateObjectDataGroup.Callback(CurrentPoolActivateResultDataGroup);
                        }

                        // Increment until there are no more queued - or we've reached our limit
                        if(ActivateGroupQueue.Count == 0)
                        {
                            CurrentPoolActivateObjectDataGroup = null;
                            CurrentActivateGroupObjectDataIndex = -1;
                            CurrentPoolActivateResultDataGroup = null;
                            // With nothing queued, the loop ends here. Otherwise the next group
                            // starts in the same frame if steps and time remain.
                            break;
                        }
                        else
                        {
                            CurrentPoolActivateObjectDataGroup = ActivateGroupQueue.Dequeue();
                            CurrentActivateGroupObjectDataIndex = -1;
                            CurrentPoolActivateResultDataGroup = new PoolActivateResultDataGroup();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the activate pass for spawn groups. Each step spawns one entry through
        /// SpawnGGenRuntime under its custom parent or the group's ParentTransform. A step that
        /// lands past the last entry fires the group's callback with the collected instances.
        /// Progress is kept across frames in CurrentSpawnGroupObjectDataIndex.
        /// </summary>
        void SpawnObjectDataGroupOverFrames(float startTime, float allowedTime)
        {
            if (GenSpawnGroupQueue.Count > 0 && CurrentPoolSpawnObjectDataGroup == null)
            {
                CurrentPoolSpawnObjectDataGroup = GenSpawnGroupQueue.Dequeue();
                CurrentSpawnGroupObjectDataIndex = -1;
                CurrentPoolSpawnResultDataGroup = new PoolSpawnResultDataGroup();
            }

            if (CurrentPoolSpawnObjectDataGroup != null)
            {
                int i = 0;
                float maxDurationTime = startTime + allowedTime;
                while (PoolSettings.Instance.AllowedSpawnCountPerFrame > i && Time.realtimeSinceStartup < maxDurationTime)
                {
                    ++CurrentSpawnGroupObjectDataIndex;
                    ++i;

                    if (CurrentSpawnGroupObjectDataIndex < CurrentPoolSpawnObjectDataGroup.SpawnData.Count)
                    {
                        var genData = CurrentPoolSpawnObjectDataGroup.SpawnData[CurrentSpawnGroupObjectDataIndex];
                        var transform = SpawnGGenRuntime(genData.Prefab.transform, 
                                                         genData.Position, 
                                                         genData.Rotation, 
                                                         genData.Scale, 
                                                         genData.UseCustomParent ? genData.CustomParent : CurrentPoolSpawnObjectDataGroup.ParentTransform, 
                                                         CurrentPoolSpawnObjectDataGroup.ShouldSpawnDisabled);

                        if (CurrentPoolSpawnObjectDataGroup.Callback != null)
                        {
                            CurrentPoolSpawnResultDataGroup.Instances.Add(transform.gameObject);
                        }
                    }
                    else
                    {
                        if(CurrentPoolSpawnObjectDataGroup.Callback != null)
                        {
                            CurrentPoolSpawnObjectDataGroup.Callback(CurrentPoolSpawnResultDataGroup);
                        }

                        // Increment until there are no more queued - or we've reached our limit
                        if(GenSpawnGroupQueue.Count == 0)
                        {
                            CurrentPoolSpawnObjectDataGroup = null;
                            CurrentSpawnGroupObjectDataIndex = -1;
                            CurrentPoolSpawnResultDataGroup = null;
                            break;
                        }
                        else
                        {
                            CurrentPoolSpawnObjectDataGroup = GenSpawnGroupQueue.Dequeue();
                            CurrentSpawnGroupObjectDataIndex = -1;
                            CurrentPoolSpawnResultDataGroup = new PoolSpawnResultDataGroup();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In play mode, only queues the group for Update. Outside play mode, applies every entry
        /// at once and calls the callback immediately; Despawn becomes plain deactivation there, so
        /// no edit-time objects enter the pool. The local result is only used on the edit-time
        /// path.
        /// </summary>
        public static void ChangeActiveGGenGroup(PoolActivateObjectDataGroup group)
        {
            PoolActivateResultDataGroup result = new PoolActivateResultDataGroup();
            if (result.ActivatedObjects == null)
            {
                result.ActivatedObjects = new List<GameObject>();
            }

            if (Application.isPlaying == false)
            {
                if(group.MyActivateType == ActivateType.Despawn)
                {
                    Debug.LogWarning("Attempted to use Despawn in edit time - will deactivate object to prevent filling pool with data in edit time");
                }

                for (int i = 0; i < group.ActivateData.Count; ++i)
                {
                    var activateData = group.ActivateData[i];
                    if (group.MyActivateType == ActivateType.Activate)
                    {
                        activateData.Object.SetActive(true);
                    }
                    else if (group.MyActivateType == ActivateType.Deactivate)
                    {
                        activateData.Object.SetActive(false);
                    }
                    else if (group.MyActivateType == ActivateType.Despawn)
                    {
                        activateData.Object.SetActive(false);
                    }

                    if (group.Callback != null)
                    {
                        result.ActivatedObjects.Add(activateData.Object);
                    }
                }

                if (group.Callback != null)
                {
                    group.Callback(result);
                }
            }
            else
            {
                 Instance.ActivateGroupQueue.Enqueue(group);
            }
        }

        /// <summary>
        /// Outside play mode, instantiates each entry right away with SpawnGGenEditTime, bypassing
        /// the pool, then calls the callback. In play mode, queues the group so Update spawns it
        /// from the pool over frames.
        /// </summary>
        public static void SpawnGGenGroup(PoolSpawnObjectDataGroup group)
        {
            PoolSpawnResultDataGroup result = new PoolSpawnResultDataGroup();
            if (result.Instances == null)
            {
                result.Instances = new List<GameObject>();
            }

            if(Application.isPlaying == false)
            {
                for (int i = 0; i < group.SpawnData.Count; ++i)
                {
                    var genData = group.SpawnData[i];
                    var transform = SpawnGGenEditTime(genData.Prefab.transform, 
                                                      genData.Position, 
                                                      genData.Rotation, 
                                                      genData.Scale, 
                                                      genData.UseCustomParent ? genData.CustomParent : group.ParentTransform);

                    if(group.Callback != null)
                    {
                        result.Instances.Add(transform.gameObject);
                    }
                }

                if (group.Callback != null)
                {
                    group.Callback(result);
                }
            }
            else
            {
                Instance.GenSpawnGroupQueue.Enqueue(group);
            }
        }

        /// <summary>
        /// Pooled spawn that also sets local scale and, with spawnDisabled true, leaves the clone
        /// inactive; OnSpawned is broadcast either way. It goes through the singleton, so static
        /// callers can use it.
        /// </summary>
        public static Transform SpawnGGenRuntime(Transform prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform newParent = null, bool spawnDisabled = false)
        {
            var name = prefab.name;
            Transform clone = null;

            Instance.CheckAddPool2ObjectData(name);

            clone = Instance.DataDictionary[name].Spawn(prefab);

            if (newParent == null)
            {
                newParent = Instance.MyTransform;
            }

            clone.SetParent(newParent);

            clone.position = position;
            clone.rotation = rotation;
            // Scale is local, so it combines with the new parent's scale.
            clone.localScale = scale;
            clone.name = prefab.name;

            if(spawnDisabled == false)
            {
                clone.gameObject.SetActive(true);
            }


            // Send 'spawned' message (different to awake because we can repeatedly spawn the same instance)
            if (!Application.isPlaying && !Instance.BroadcastMessagesOutOfPlayMode)
            {
                Debug.LogWarning("Skipping OnSpawned in edit mode - not playing!");
            }
            else
            {
                clone.BroadcastMessage(SPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
            }

            return clone;
        }

        /// <summary>
        /// Plain instantiation for edit time. The copy is not filed in any bucket and gets no
        /// OnSpawned, and with no parent given it stays at the scene root.
        /// </summary>
        public static Transform SpawnGGenEditTime(Transform prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform newParent = null)
        {
            Transform clone = GameObject.Instantiate(prefab);

            clone.SetParent(newParent);

            clone.position = position;
            clone.rotation = rotation;
            clone.localScale = scale;
            clone.name = prefab.name;

            return clone;
        }
        #endregion


        #endregion
    }
}
