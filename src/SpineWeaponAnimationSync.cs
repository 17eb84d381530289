/*
 * Ties a Spine skeleton's attack animation to a weapon's reload and cancels root-bone motion on
 * the transform. OnStart subscribes once to the owner's weapon manager. Weapon changes move the
 * state listener to the new component weapon. Each reload while shooting restarts the attack loop,
 * with its speed set from ReloadTime. Ending the shot queues the idle loop. Each LateUpdate moves
 * the transform against the root bone's offset from where the current animation started.
 */
using UnityEngine;
using System.Collections;

public class SpineWeaponAnimationSync : MonoBehaviour, IInterfaceInitializable {

    public Spine.Unity.SkeletonAnimation Animation;
    public float TimeToEvent;
    public string AttackAnimationName;
    public string IdleAnimationName;

    public string RootBoneName = "main";
    [Range (-1f, 2f)]
    public float RootMotionDamping = 1f;
	
    private Transform _myTransform;
    private Spine.Bone _rootBone;

    public ComponentWeaponSystem WeaponSystem;
    public EntityWeaponSystemManager WSManager;

    void OnWSEndFiring() {
        // A destroyed Unity object compares equal to null, so late event calls after destruction
        // stop here.
        if (this == null)
            return;

        if (Animation == null) {
            Debug.LogError("Animation is null", gameObject);
            return;
        }
        if (Animation.AnimationState == null) {
            Debug.LogError("Animation.AnimationState is null", gameObject);
            return;
        }
        //Add an idle animation
        Animation.AnimationState.AddAnimation(0, IdleAnimationName, true, 0);
    }

    void OnWSChanged(BaseWeaponSystem arg1, BaseWeaponSystem arg2) {
        //Remove the listener from the former active one
        if (WeaponSystem != null) {
            // The earlier weapon is unhooked before the reference is replaced.
            WeaponSystem.OnStateChanged.RemoveListener(WSStateChangeListener);
        }

        //Set the active one
        if (arg2 != null) {
           WeaponSystem = arg2 as ComponentWeaponSystem;

            //Add the listener if needed
            if (WeaponSystem != null) {
                WeaponSystem.OnStateChanged.AddListener(WSStateChangeListener);
            }
        }
    }

    private void UpdateTrackTime() {
        Spine.TrackEntry trackEntry = Animation.AnimationState.SetAnimation(0, AttackAnimationName, true);

        // The loop is restarted and scaled so that the animation's TimeToEvent mark lands when the
        // reload ends. For example, with TimeToEvent 0.3 and ReloadTime 0.6 the scale is 0.5, and
        // 0.3 animation seconds take 0.6 seconds.
        trackEntry.TimeScale = TimeToEvent / WeaponSystem.ReloadTime;
    }

    private void WSStateChangeListener(ComponentWeaponSystem.WeaponSystemState arg1, ComponentWeaponSystem.WeaponSystemState arg2){
        //Update the TimeScale of the reloading before it finishes reloading and is no longer shooting.

        if (arg2 == ComponentWeaponSystem.WeaponSystemState.Reloading && WeaponSystem.IsShooting) {
            // A reload can arrive before Start has run; until then the animation is retimed
            // through the coroutine below.
            if (_passedStart) {
                UpdateTrackTime();
            }
            else {
                try {
                    StartCoroutine("WaitForStart");
                }
                catch (System.Exception e) {
                    if (this == null) {
                        return;
                    }

                    Debug.LogError("Exception " + e + " caught!");
                }
            }
        }
    }

    IEnumerator WaitForStart() {
        // Polls once per frame until Start has set _passedStart.
        while (!_passedStart) {
            yield return null;
        }

        UpdateTrackTime();
    }


    //Cached Interface
    private EntityInterface _owner;
    public void Cache(TargetInterface ownerInterface) {
        _owner = ownerInterface.AsEntityInterface;
    }

    //Setup
    public void OnSetup() {

    }

    private bool _onStartCalled;
    public void OnStart() {

        // The guard stops repeated OnStart calls from subscribing to the manager more than once.
        if (!_onStartCalled) {
            _onStartCalled = true;

            WSManager = _owner.WeaponSystemManager;

            WSManager.OnActiveWeaponChangedEvent.AddListener(OnWSChanged);

            WSManager.OnEndShooting.AddListener(OnWSEndFiring);

            //Initialize for other case
            if (WSManager.ActiveWeaponSystem != null) {
                // The weapon that is already active gets hooked here, because the change event
                // only reports later switches.
                OnWSChanged(null, WSManager.ActiveWeaponSystem);
            }
        }
    }

    void Awake () {
        _myTransform = transform;

    }

    private Vector3 _initPosition;
    private Vector3 _relativeBonePosition;
    private bool _passedStart;

    void Start() {
        // _passedStart is set before Initialize so waiting reloads can go ahead from the next
        // frame.
        _passedStart = true;
        Initialize();
    }

    void OnAnimationStart(Spine.TrackEntry obj) {
        // Each new animation gets a new reference point, so the bone offset from that animation's
        // start is what LateUpdate cancels.
        _relativeBonePosition = new Vector3(_rootBone.X, _rootBone.Y);
    }

    void Initialize() {
        if (Animation != null && Animation.skeleton != null) {
            _initPosition = _myTransform.localPosition;

            //TimeScale
            Animation.AnimationState.Start += OnAnimationStart;

            // Removing before adding keeps a single rebuild handler even though a rebuild calls
            // Initialize again.
            Animation.OnRebuild -= this.HandleRebuildRenderer;
            Animation.OnRebuild += this.HandleRebuildRenderer;

            // The bone is looked up by RootBoneName, then by "root", then taken as the skeleton's
            // first bone, with an error logged for each fallback.
            _rootBone = Animation.skeleton.FindBone(RootBoneName);
            if (_rootBone == null) {
                _rootBone = Animation.skeleton.FindBone("root");

                Debug.LogError("Did not find bone with the name \"" + RootBoneName + "\", attempting to find \"root\"", gameObject);
            }
            if (_rootBone == null) {
                _rootBone = Animation.skeleton.Bones.Items[0];

                Debug.LogError("Did not find bone with the name \"" + RootBoneName + "\", taking the first bone", gameObject);
            }

            _relativeBonePosition = new Vector3(_rootBone.X, _rootBone.Y);
        }
        else {
            if (Animation == null) {
                Debug.LogError("Animation is null", gameObject);
            }
            else if (Animation.skeleton == null) {
                Debug.LogError("Animation skeleton is null", gameObject);
            }
        }
    }

    void HandleRebuildRenderer(Spine.Unity.SkeletonRenderer skeletonRenderer) {
        Initialize();
    }

    // Update is called once per frame
    void LateUpdate () {
        //Calculate
        Vector3 newRBPosition = new Vector3(_rootBone.X, _rootBone.Y);
        // For example, a bone that moved 0.5 along x since the animation began, with damping 1, no
        // rotation and local scale 2, puts the transform 1 unit back along x from its initial
        // position.
        newRBPosition = RootMotionDamping * (newRBPosition - _relativeBonePosition);
        newRBPosition = _myTransform.localRotation * newRBPosition;

        newRBPosition = Vector3.Scale(newRBPosition, _myTransform.localScale);

        //Assignment
        _myTransform.localPosition = _initPosition - newRBPosition;
    }

    void OnDestroy() {
        // Unity's bool conversion skips a manager that has already been destroyed.
        if (_onStartCalled && WSManager) {
            WSManager.OnActiveWeaponChangedEvent.RemoveListener(OnWSChanged);
            WSManager.OnEndShooting.RemoveListener(OnWSEndFiring);
        }

        //Remove the listener from the former active one
        if (WeaponSystem != null) {
            WeaponSystem.OnStateChanged.RemoveListener(WSStateChangeListener);
        }
    }
    #region Custom Callbacks

    public void OnStop() {

    }

    public void OnReset() {

    }
    #endregion
}
