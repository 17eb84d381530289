using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AchievementDataManager's achievements armed at boot through the Steam stand-in, unlocked by their events in a run.</summary>
    public class AchievementTests : CombatWorld
    {
        [Fact]
        public void EachConditionKindUnlocksItsAchievementWhichSteamStoresAndARestartLeavesDisarmed()
        {
            SteamStandIn.Reset(); // the stand-in Steam client outlives a world; a fresh one has every achievement locked
            List<string> stored = new List<string>();
            Callback<UserAchievementStored_t>.Create(a => stored.Add(a.m_rgchAchievementName));
            PlayerInterface player = StartRun();
            SteamAchievementManager steam = Assert.IsType<SteamAchievementManager>(AchievementsRuntimeManager.Instance.AchievementProvider);

            // Entering Purple from loading already unlocked its enter achievement, not yet the last biome's all-cleared one.
            Assert.True(steam.IsAchievementUnlocked("ACH_ENTER_PURPLE"));
            Assert.False(steam.IsAchievementUnlocked("ACH_CLEAR_GREEN"));
            PlayerReferenceManager prm = PlayerReferenceManager.Instance;
            GlobalProgressionManager progression = AccountReferenceManager.Instance.GlobalProgressionManager;
            GameLogic.Instance.InvokeBroadcastString("SECRET_FOUND");
            prm.SharedPlayerWeaponComponentManager.AddWeaponComponent(WeaponComponentManager.Instance.GetComponentByID("WC_Rapid"));
            player.PlayerWeaponComponentManager.Equip(false, "WC_Rapid", 0);
            prm.SharedPlayerCreditsManager.CurrentCredits = 120;
            prm.SharedPlayerKillManager.CurrentKillCount++;
            prm.SharedPlayerProgressManager.CurrentSkipCount++;
            progression.AcquirePassiveAbility("Regeneration");
            progression.UnlockPilotID("Rookie");
            progression.AddResearchPointsToWeaponPart("WC_Rapid", 10);
            // A drone registered in its sector and killed: no enemy left. What the pre-travel substate does when the portal
            // takes the players on, then the travel to the last biome, Green, with every earlier galaxy cleared.
            GameObject drone = Place("Enemies/Drone", new Vector2(30, 0));
            Run(1);
            drone.GetComponent<EnemyInterface>().DestroyableStatEntity.Kill();
            Run(1);
            progression.FinishGalaxyBiome("Purple");
            prm.TriggerGameplayGalaxyFinished();
            GalaxyProgressRuntimeManager.Instance.AddGalaxyProgressData("Green", 1);
            PortalTransitionManager.Instance.TravelToNextGalaxy();
            Run(150);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            prm.ForceKillPlayer(0);
            Run(5);

            foreach (BaseAchievementData achievement in AchievementDataManager.Instance.AchievementData)
            {
                Assert.True(steam.IsAchievementUnlocked(achievement.ApiID), achievement.ApiID);
                Assert.True(SteamUserStats.GetAchievement(achievement.ApiID, out bool achieved) && achieved, achievement.ApiID);
                Assert.Contains(achievement.ApiID, stored);
            }
            Assert.Equal(AchievementDataManager.Instance.AchievementData.Count, stored.Count);
            StandIn.Quit();

            Start();
            Run(35, "Return@30");
            Assert.True(AchievementsRuntimeManager.Instance.AchievementProvider.IsAchievementUnlocked("ACH_SECRET"));
            Assert.Equal(0, GameLogic.Instance.OnBroadcastEvent.GetListenerCount());
        }
    }
}
