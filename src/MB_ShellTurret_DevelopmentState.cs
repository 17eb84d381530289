/*
 * Attack state for the shell turret. On enter, and again every TriangleActivationInterval seconds,
 * each triangle the controller owns is sent to a new random radius around the boss: it shows its
 * warning effect, its collider is enabled, and once it arrives it spins and fires. After
 * StateDuration the state hands over to NextState. On exit every triangle stops spinning and
 * releases its trigger.
 */
using UnityEngine;

public class MB_ShellTurret_DevelopmentState : BossState
{
    public float StateDuration = 5f;
    public float TriangleActivationInterval = 1.5f;
    public float TrianglePositionTime = 3f;
    public Vector2 RadiusExtremeValues;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;
    [SerializeField] private float _triangleActivationStopwatch;

    private MB_ShellTurret_BossStateController _mb_ShellTurret_BossStateController;

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        // The state expects an MB_ShellTurret_BossStateController. Under any other controller
        // type, this cast gives null.
        _mb_ShellTurret_BossStateController = bossStateController as MB_ShellTurret_BossStateController;
        _stateStopwatch = 0f;
        _triangleActivationStopwatch = 0f;

        ActivateBulletTraingles();
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        _stateStopwatch += Time.deltaTime;
        _triangleActivationStopwatch += Time.deltaTime;

        // With the defaults of 1.5 s and 5 s, moves are issued at 0, 1.5, 3.0 and 4.5 s. Because
        // TrianglePositionTime is 3 s, a new glide can start while the previous one is still
        // running.
        if(_triangleActivationStopwatch >= TriangleActivationInterval)
        {
            _triangleActivationStopwatch = 0f;
            ActivateBulletTraingles();
        }

        if (_stateStopwatch >= StateDuration)
        {
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();

        foreach (BulletTriangleController btc in _mb_ShellTurret_BossStateController.BulletTriangleControllers)
            btc.ToggleState(false);
    }

    private void ActivateBulletTraingles()
    {
        // The count is held as a float so the division by 360 below is done in floating point.
        float fragments = _mb_ShellTurret_BossStateController.BulletTriangleControllers.Count;
        float spawnAngle = 360f / fragments;

        for (int i = 0; i < fragments; i++)
        {
            float currentAngle = i * spawnAngle * Mathf.Deg2Rad;
            // RadiusExtremeValues.x and .y are the bounds of the random radius, and the float
            // Random.Range can return either end.
            float newRadius = Random.Range(RadiusExtremeValues.x, RadiusExtremeValues.y);

            Vector3 spawnPos = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle)) * newRadius;
            spawnPos += _BossStateController.BossEnemyEntity.transform.position;

            _mb_ShellTurret_BossStateController.BulletTriangleControllers[i].ActivateAtPosition(spawnPos, TrianglePositionTime);

            _mb_ShellTurret_BossStateController.BulletTriangleControllers[i].ActivateDamageWarningVFX();

            _mb_ShellTurret_BossStateController.BulletTriangleControllers[i].GetComponentInChildren<Collider2D>().enabled = true;
        }
    }
}
