using StatSystem;
using UnityEngine;

//
// One point of entry was best since each setup would configure volume properly; thus, one setup for each of the two would be ideal
//
public class EntityMovementAudioManager : PoolSpawnedMonoBehaviour, IInterfaceInitializable
{
    public enum MovementTrackingMode
    {
        Movement,
        Rotation
    }

    private TargetInterface _entityInterface;
    private EntityMovement m_entityMovement;

    EntityMovement _entityMovement
    {
        get
        {
            if(m_entityMovement == null)
            {
                m_entityMovement = _entityInterface.GetComponentInChildren<EntityMovement>();
            }

            return m_entityMovement;
        }
    }

    [Header("Movement Loop")]
    public AudioClipPlayData AudioData_MOV_L_drive;
    public AudioSource AudioSource_MOV_L_drive;
    public AudioSourcePitchControl AudioSourceControlPitch_Drive;
    public AudioSourceVolumeControl AudioSourceControlVolume_Drive;

    private float _lastMovementMagnitude;
    private float _movementMagnitude;

    [Header("Tracking Mode")]
    public MovementTrackingMode TrackingMode;
    public float MovementDistanceThreshold = 0.01f;
    public bool UseDeltaPosition;
    private Vector3 _lastPosition = Vector3.zero;
    private Transform _myTransform;
    private float _lastTimeScale = 1f;

    [Header("Preserve Volume")]
    public bool ShouldPreserveClipDataVolume = true;
    public bool ShouldPreserveClipDataPitch = true;

    /// <summary>
    /// The clip data's volume and pitch become the controllers' scale, then the source is zeroed so
    /// the fade controllers raise it from silence.
    /// </summary>
    private void StartAudio()
    {
        AudioData_MOV_L_drive.PlayClip(AudioSource_MOV_L_drive);

        if (ShouldPreserveClipDataVolume)
        { 
            AudioSourceControlVolume_Drive.VolumeScale = AudioSource_MOV_L_drive.volume;
        }

        if (ShouldPreserveClipDataPitch)
        { 
            AudioSourceControlPitch_Drive.PitchScale = AudioSource_MOV_L_drive.pitch;
        }

        // Managed by controller from hereon; fixed to avoid issues when starting playing, if for some reason it had a pitch lower than 1.0f
        AudioSource_MOV_L_drive.volume = 0f;
        AudioSource_MOV_L_drive.pitch = 1f;
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _myTransform = transform;
    }

    /// <summary>
    /// Sound is started only from here, and only in Movement mode; Rotation mode relies on the loop
    /// already playing.
    /// </summary>
    void FixedUpdate()
    {
        _movementMagnitude = 0f;

        // Track Movement via TargetMovementDirectionRead, or the change in delta position
        if(TrackingMode == MovementTrackingMode.Movement)
        {
            // TargetMovementDirectionRead is based on the current frame key pressed to determine the path the user wants to take
            // E.g. WASD
            if(!UseDeltaPosition)
            { 
                // This is a squared magnitude, while the delta-position path uses plain distance,
                // so the same threshold means different things in each mode.
                _movementMagnitude = _entityMovement.TargetMovementDirectionRead.sqrMagnitude;
            }
            else
            {
                // This is based on actual distance traveled
                _movementMagnitude = (_myTransform.position - _lastPosition).magnitude;
            }

            if(_movementMagnitude > MovementDistanceThreshold)
            {
                // Check for turn on
                if (!AudioSource_MOV_L_drive.isPlaying)
                {
                    StartAudio();
                }

                // Once over the threshold, the value is replaced by the distance actually
                // travelled this step, so input without real movement can fall back below the
                // threshold.
                _movementMagnitude = (_myTransform.position - _lastPosition).magnitude;
            }

            _lastPosition = _myTransform.position;
        }
        // Track Rotation via TargetMovementDirectionRead
        else if(TrackingMode == MovementTrackingMode.Rotation)
        {
            _movementMagnitude = _entityMovement.TargetLookDirectionRead.sqrMagnitude;
        }
    }

    /// <summary>
    /// This ensures Fixed Update / Update have already been run
    /// </summary>
    void LateUpdate()
    {
        float timeScale = Time.timeScale;

        // Let's block other processing later if we have just paused the game
        bool paused = false;
        // A pause cuts the sound instantly; a resume restarts it only if the entity is moving.
        // Either case skips the normal edge checks for this frame.
        if(_lastTimeScale != 0 && timeScale == 0)
        {
            paused = true;
            AudioSourceControlVolume_Drive.EndChange(true);
            AudioSourceControlPitch_Drive.EndChange(true);
        }
        else if(timeScale != 0 && _lastTimeScale == 0 && _movementMagnitude > MovementDistanceThreshold)
        {
            paused = true;

            AudioSourceControlVolume_Drive.StartChange();
            AudioSourceControlPitch_Drive.StartChange();
        }
        _lastTimeScale = timeScale;

        // We don't want to parse for delta if this was triggered by a pause / resume game
        if(!paused)
        {
            // Start uses >= and end uses <, so a value exactly at the threshold counts as moving.
            // The start test allows equality while the end test requires strictly greater, so a
            // previous value exactly at the threshold triggers neither.
            if(_lastMovementMagnitude < MovementDistanceThreshold && _movementMagnitude >= MovementDistanceThreshold)
            {
                AudioSourceControlVolume_Drive.StartChange();
                AudioSourceControlPitch_Drive.StartChange();
            }
            else if (_lastMovementMagnitude > MovementDistanceThreshold && _movementMagnitude < MovementDistanceThreshold)
            {
                AudioSourceControlVolume_Drive.EndChange();
                AudioSourceControlPitch_Drive.EndChange();
            }
        }

        _lastMovementMagnitude = _movementMagnitude;
    }

    #region IInterfaceInitializable

    public void Cache(TargetInterface ownerInterface)
    {
        _entityInterface = ownerInterface;
    }

    public void OnReset()
    {
    }

    /// <summary>
    /// Setup, then start
    /// </summary>
    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }
    #endregion
}
