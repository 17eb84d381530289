/*
 * Plays collision sounds for an entity by listening to the EntityCollisionManager found under its
 * interface. Cache stores the interface and must come before OnSetup, which subscribes once. The
 * enter handler plays the entity's own one-shot, a sound for the hit object's material, and
 * optionally starts the stay loop. The stay and exit handlers start or stop that loop based on the
 * entity's velocity.
 */
using StatSystem;
using UnityEngine;

public class EntityCollisionAudioManager : MonoBehaviour, IInterfaceInitializable
{
    private EntityInterface _entityInterface;
    private EntityMovement   _entityMovement;

    public AudioClipPlayData AudioData_O_OnCollisionEnter;

    public bool UseCollisionStay;

    public bool UseHitObjectMaterialCollisionSound = true;
    public bool UseMyCollisionEnterSound = true;

    public float SpeedThreshold = 0.1f;

    public AudioClipPlayData AudioData_L_OnCollisionStay;
    public AudioSource AudioSource_OnCollisionStay;

    public float CollisionEnterTimeout;
    /// <summary>
    /// Compared against Time.realtimeSinceStartup, so the rate limit ignores time scale; starting
    /// at zero lets the first hit play once the timeout has passed since startup.
    /// </summary>
    private float _lastCollisionEnterTime;

    /// <summary>
    /// Never reset, so listeners are added at most once per component, even across repeated OnSetup
    /// calls.
    /// </summary>
    private bool _didSetup;

    private void SetupAudio()
    {
        if(_didSetup)
        { 
            return;
        }
        _didSetup = true;

        _entityMovement = _entityInterface.EntityMovement;

        // This must be the collision manager of the target's body to do OnCollision*
        EntityCollisionManager entityCollisionManager = _entityInterface.GetComponentInChildren<EntityCollisionManager>();
        entityCollisionManager.OnCollisionEnterEvent.AddListener(OnCollisionEnterListener);

        // Stay and exit listeners are only added when UseCollisionStay is set at setup time;
        // turning it on later never makes those handlers run.
        if(UseCollisionStay)
        { 
            entityCollisionManager.OnCollisionStayEvent.AddListener(OnCollisionStayListener);
            entityCollisionManager.OnCollisionExitEvent.AddListener(OnCollisionExitListener);
        }
    }

    private void OnCollisionEnterListener(Collision2D collision)
    {
        if (UseMyCollisionEnterSound && AudioData_O_OnCollisionEnter)
        {
            if(CollisionEnterTimeout > 0f)
            {
                float time = Time.realtimeSinceStartup;
                // Example: with a timeout of 0.2 and the last play at 10.0, a hit at 10.1 is
                // skipped, and one at 10.2 plays and becomes the new reference.
                if(_lastCollisionEnterTime + CollisionEnterTimeout <= time)
                {
                    _lastCollisionEnterTime = time;
                    AudioData_O_OnCollisionEnter.PlayClip(collision.contacts[0].point);
                }
            }
            else
            {
                AudioData_O_OnCollisionEnter.PlayClip(collision.contacts[0].point);
            }
        }

        // Generic
        if(UseHitObjectMaterialCollisionSound)
        {
            // GetComponentInParent searches the collider's own object and its parents for the
            // material ID; without one, only a warning is logged.
            HitReceiver hitReceiver = collision.collider.GetComponentInParent<HitReceiver>();

            if (hitReceiver == null)
            {
                Debug.LogWarning("No hit receiver found on " + collision.collider.name, collision.collider);
            }
            else
            {
                MaterialTypeDataManager.MaterialData materialData = MaterialTypeDataManager.Instance.GetByID(hitReceiver.MaterialID);

                if (materialData.AudioClipPlayDataCollision)
                {
                    materialData.AudioClipPlayDataCollision.PlayClip(collision.contacts[0].point);
                }
            }
        }

        // This should be triggered based on velocity instead of OnCollisionEnter, since Broodwing is constantly roaming around, it'll constantly play
        if(UseCollisionStay && AudioData_L_OnCollisionStay)
        {
            AudioData_L_OnCollisionStay.PlayClip(AudioSource_OnCollisionStay);
        }
    }

    private void OnCollisionStayListener(Collision2D collision)
    {
        if(UseCollisionStay && AudioData_L_OnCollisionStay)
        {
            // Wait until we're moving/trying to move
            if (_entityMovement.Velocity().sqrMagnitude > SpeedThreshold)
            {
                if(!AudioSource_OnCollisionStay.isPlaying)
                {
                    AudioSource_OnCollisionStay.Play();
                }
            }
            else
            {
                if(AudioSource_OnCollisionStay.isPlaying)
                {
                    AudioSource_OnCollisionStay.Stop();
                }
            }
        }
    }

    private void OnCollisionExitListener(Collision2D collision)
    {
        if(UseCollisionStay && AudioData_L_OnCollisionStay)
        {
            AudioSource_OnCollisionStay.Stop();
        }
    }

    #region IInterfaceInitializable

    public void Cache(TargetInterface ownerInterface)
    {
        _entityInterface = ownerInterface.AsEntityInterface;
    }

    public void OnReset()
    {
    }

    public void OnSetup()
    {
        SetupAudio();
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    #endregion
}
