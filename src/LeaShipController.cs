/*
 * Moves the Lea ship on a circle around Center and turns it from corrupted to non-corrupted.
 * CustomAwake caches the components and must run before CustomStart, which takes the radius and
 * start angle from the current offset to Center. While ShouldRotate is set, FixedUpdate then
 * advances the angle by Speed degrees per second. Activate sets the speed, enables the behaviour
 * tree and raises OnActivate. Deactivate stops the orbit and the tree, freezes the body and starts
 * a routine that spawns the decorrupt effect and swaps the sprites after SpriteSwapDelay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class LeaShipController : MonoBehaviour
{
    [Header("Movement Properties")]
    public bool ShouldRotate;
    public Transform Center;
    
    [Header("Conversion")]
    public SpriteRenderer CorruptedRenderer;
    public SpriteRenderer NonCorruptRenderer;
    public Transform DecorruptEffectPrefab;
    public float SpriteSwapDelay;
    
    private Rigidbody2D _rigibody2D;
    private EnemyEntity _enemyEntity;
    private EntityBehaviorTree _entityBehaviorTree;

    private float _radius;
    private float _angle;
    public float Speed = 20f;

    [Header("Events")]
    [SerializeField] private UnityEvent OnActivate = new UnityEvent();
    [SerializeField] private UnityEvent OnDeactivate = new UnityEvent();

    public void CustomAwake()
    {
        _rigibody2D = GetComponentInChildren<Rigidbody2D>(true);
        _enemyEntity = GetComponentInChildren<EnemyEntity>(true);
        _entityBehaviorTree = GetComponentInChildren<EntityBehaviorTree>(true);
        ShouldRotate = false;
    }

    public void CustomStart()
    {
        // The radius uses the rigidbody position and the angle uses the transform position. Adding
        // 360 keeps the angle in degrees positive; for example, -90 becomes 270.
        _radius = Vector3.Distance(Center.position,  _rigibody2D.position);
        float startAngle = Mathf.Atan2(transform.position.y - Center.position.y, transform.position.x - Center.position.x);
        _angle = 360f + startAngle * Mathf.Rad2Deg;
    }
    
    private void FixedUpdate()
    {
        if (ShouldRotate)
        {
            // With Speed 20, the ship moves 20 degrees per second. The angle grows without
            // wrapping, which cos and sin handle.
            _angle += Speed * Time.fixedDeltaTime;
            float angle = _angle * Mathf.Deg2Rad;
		
            Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * _radius;
            // The position is set through the rigidbody, so the orbit runs in the physics step.
            _rigibody2D.MovePosition((Vector2)Center.position + offset);
        }
    }

    public void Activate(float rotationSpeed)
    {
        // ShouldRotate is left as it is, so the orbit starts only if it is already true.
        Speed = rotationSpeed;
        _entityBehaviorTree.EnableBehavior();
        OnActivate.Invoke();
    }

    public void Deactivate()
    {
        ShouldRotate = false;
        _entityBehaviorTree.DisableBehavior();
        OnDeactivate.Invoke();
        // FreezeAll holds the ship's position and rotation while it decorrupts.
        _rigibody2D.constraints = RigidbodyConstraints2D.FreezeAll;
        StartCoroutine(DecorruptionRoutine());
    }

    IEnumerator DecorruptionRoutine()
    {
        //play VFX
        Utilities.Pool.Instance.Spawn(DecorruptEffectPrefab, _rigibody2D.position, Quaternion.identity);
        
        //wait
        yield return new WaitForSeconds(SpriteSwapDelay);
        
        //Disable sprite and blur
        CorruptedRenderer.gameObject.SetActive(false);
        
        //enable orgin sprites
        NonCorruptRenderer.gameObject.SetActive(true);
    }
}
