/*
 * Boss controller that, when the boss entity dies, fires the death trigger on every listed
 * Energion, Sniper and Turret, so the listed entities die with the boss.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;
using System.Collections.Generic;

public class BlueBoss_BossStateController : BossStateController
{
    [Header("Boss Entities")]
    public List<EnemyInterface> Energions = new List<EnemyInterface>();
    public List<EnemyInterface> Snipers = new List<EnemyInterface>();
    public List<EnemyInterface> Turrets = new List<EnemyInterface>();

    protected override void Awake()
    {
        base.Awake();

        BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

    protected override void BossEnemyEntityOnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        base.BossEnemyEntityOnDiedListener(destroyableStatEntity);

        // Each entry is cast to Component and the first OnDieTrigger among its children is fired,
        // so every entry must be a Component that carries such a trigger.
        foreach (var item in Energions) {
            ((Component)item).GetComponentInChildren<OnDieTrigger>().Trigger();
        }
        foreach (var item in Snipers) {
            ((Component)item).GetComponentInChildren<OnDieTrigger>().Trigger();
        }
        foreach (var item in Turrets) {
            ((Component)item).GetComponentInChildren<OnDieTrigger>().Trigger();
        }
    }
}
