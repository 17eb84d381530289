/*
 * Laser state for the white boss. On first entry it creates one indicator and one laser weapon per
 * active player and reuses them afterwards. A looping coroutine marks each living player's
 * position, merges marks that are close in angle as seen from this object, waits LaserDelay, aims
 * a laser at each remaining mark and fires it for LaserDuration, then rests for LaserInterval.
 * After StateDuration it moves to NextState. Exit or boss death stops the lasers, and exit also
 * stops the loop and hides the marks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WhiteBoss_TwistState : BossState
{
    public GameObject LaserIndicatorPrefab;
    public SelfFireComponentWeaponSystem LaserWeaponSystemPrefab;
    public float StateDuration = 15f;
    public float FusionAngle = 45f;
    public float LaserDelay = 1f;
    public float LaserDuration = 2f;
    public float LaserInterval = 2f;

    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;
    [SerializeField] private List<GameObject> _laserIndicators = new List<GameObject>();
    [SerializeField] private List<SelfFireComponentWeaponSystem> _laserWeaponSystems = new List<SelfFireComponentWeaponSystem>();

    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);

        if (_laserWeaponSystems.Count == 0)
        {
            // Indicators and lasers are parented to this object, keeping their local placement.
            // Their count is set by the player count at first entry.
            for (int i = 0; i < PlayerReferenceManager.Instance.ActivePlayerCount; i++)
            {
                var ind = Instantiate(LaserIndicatorPrefab, transform, false);
                ind.SetActive(false);
                _laserIndicators.Add(ind);

                var laser = Instantiate(LaserWeaponSystemPrefab, transform, false);
                _laserWeaponSystems.Add(laser);
            }
        }

        // A new loop starts on each entry, and StateExit ends it through StopAllCoroutines.
        StartCoroutine(ShootLasers());

        if (!bossStateController.BossEnemyEntity.OnDied.HasListener(BossEnemyEntityOnDiedListener))
            bossStateController.BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        _stateStopwatch += Time.deltaTime;

        if (_stateStopwatch >= StateDuration)
        {
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();

        StopAllCoroutines();

        foreach (var weaponsystem in _laserWeaponSystems)
            weaponsystem.StopShooting();
        foreach (var indicator in _laserIndicators)
            indicator.SetActive(false);
    }

    private IEnumerator ShootLasers()
    {
        while (true)
        {
            for (int i = 0; i < PlayerReferenceManager.Instance.ActivePlayerCount; i++)
            {
                var player = PlayerReferenceManager.Instance.GetPlayer(i);
                // A player who is not alive gets no mark this round, because every fired mark was
                // already hidden in the previous round.
                if (player.SessionData.State == PlayerData.PlayerState.Alive)
                {
                    _laserIndicators[i].transform.position = player.SessionData.Interface.PlayerEntity.transform.position;
                    _laserIndicators[i].SetActive(true);
                }
            }

            // Active marks within half of FusionAngle as seen from the boss merge into the later
            // mark at their midpoint. For example, 45 merges marks up to 22.5 degrees apart.
            for (int i = 0; i < _laserIndicators.Count - 1; i++)
            {
                var direction = _laserIndicators[i].transform.position - transform.position;

                for (int t = i + 1; t < _laserIndicators.Count; t++)
                {
                    var nextDirection = _laserIndicators[t].transform.position - transform.position;
                    var angle = Vector3.Angle(direction, nextDirection);

                    // An inactive mark, left by a player not in game, takes no part in the merge.
                    if (angle <= FusionAngle * 0.5f && _laserIndicators[i].activeSelf && _laserIndicators[t].activeSelf)
                    {
                        var avrPosition = (_laserIndicators[i].transform.position + _laserIndicators[t].transform.position) * 0.5f;
                        // The later mark moves to the midpoint and the earlier one is hidden. The
                        // break goes on to the next i, so a mark merges at most once as the
                        // earlier partner, but a merged mark can merge again further along the
                        // list.
                        _laserIndicators[t].transform.position = avrPosition;
                        _laserIndicators[i].SetActive(false);
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(LaserDelay);

            for(int i = 0; i < _laserIndicators.Count; i++)
            {
                if (_laserIndicators[i].activeSelf)
                {
                    _laserIndicators[i].SetActive(false);

                    // Each laser aims from its own position toward its mark. Laser i fires only if
                    // mark i survived the merge, so players whose marks merged share one beam.
                    var aimDirection = _laserIndicators[i].transform.position - _laserWeaponSystems[i].transform.position;
                    var aimAngle = Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg;
                    _laserWeaponSystems[i].transform.rotation = Quaternion.AngleAxis(aimAngle, Vector3.forward);

                    _laserWeaponSystems[i].StartShooting();
                }
            }

            yield return new WaitForSeconds(LaserDuration);

            // All lasers stop together after LaserDuration, whether or not they fired this round.
            foreach (var weaponsystem in _laserWeaponSystems)
                weaponsystem.StopShooting();

            yield return new WaitForSeconds(LaserInterval);
        }
    }

    private void BossEnemyEntityOnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        // Stops any firing lasers at the moment of death. The loop itself is only stopped in
        // StateExit.
        foreach (var weaponsystem in _laserWeaponSystems)
            weaponsystem.StopShooting();
    }
}
