/*
 * On entering, wakes the boss and each sniper and turret listed by the blue boss controller. Each
 * one gets its behavior tree enabled and its energy regeneration and drain unblocked. The
 * controller is cast to BlueBoss_BossStateController, so this state works only when that
 * controller type owns it.
 */
using UnityEngine;

public class BlueBoss_IntroState : BossState
{
    private BlueBoss_BossStateController _blueBoss_BossStateController;


    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);
        bossStateController.BossEnemyEntity.GetComponentInChildren<EntityBehaviorTree>().EnableBehavior();
        bossStateController.BossEnemyEntity.GetComponentInChildren<EnergyEnemyEntity>().IsEnergyRegAndDrainBlocked = false;

        // The cast gives null for any other controller type, and the loops below then throw on the
        // Snipers access.
        _blueBoss_BossStateController = bossStateController as BlueBoss_BossStateController;

        foreach (var sniper in _blueBoss_BossStateController.Snipers)
        {
            sniper.GetComponentInChildren<EntityBehaviorTree>().EnableBehavior();
            EnergyEnemyEntity energyEnemyEntity = sniper.GetComponentInChildren<EnergyEnemyEntity>();
            energyEnemyEntity.IsEnergyRegAndDrainBlocked = false;
        }

        foreach (var turret in _blueBoss_BossStateController.Turrets)
        {
            turret.GetComponentInChildren<EntityBehaviorTree>().EnableBehavior();
            EnergyEnemyEntity energyEnemyEntity = turret.GetComponentInChildren<EnergyEnemyEntity>();
            energyEnemyEntity.IsEnergyRegAndDrainBlocked = false;
        }
    }
}
