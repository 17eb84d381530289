/*
 * Covers co-op revival with StartRun(2), which gives three players: two pads at indices 0 and 1
 * and the keyboard player at 2. A ship is downed by ChangeHealth(-1000). The reviver's inputs are
 * scripted at absolute frames, so one key string serves every Run call. State is read from each
 * PlayerData's SessionData, revive progress from the wreck's RevivalInteractable and its UI, and
 * counts from the current run's statistics. The second test turns on the revival override so a
 * lone player goes down first and then dies when its time runs out.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Co-op with two stand-in pads (and the keyboard player): down, revive by holding interact, death past the revival time, all dead.</summary>
    public class ReviveTests : CombatWorld
    {
        [Fact]
        public void ADownedPlayerIsRevivedByAnotherHoldingInteractDiesPastItsTimeAndAllDeadShowTheDeathScreen()
        {
            StartRun(2);
            PlayerReferenceManager players = PlayerReferenceManager.Instance;
            // Index 2 is the keyboard player, which the next line tells apart from the two pads.
            PlayerData a = players.GetPlayer(0), b = players.GetPlayer(1), keyboard = players.GetPlayer(2);
            Assert.False(a.SessionData.IsKeyboardPlayer || b.SessionData.IsKeyboardPlayer);
            PlayerInterface downed = a.SessionData.Interface, reviver = b.SessionData.Interface;
            // The -1000 is far beyond the ship's health; while another player can revive it, the
            // ship goes Down, not Dead.
            downed.PlayerEntity.ChangeHealth(-1000);
            // One frame lets the state change and show the revival interactable.
            Run(1);
            Assert.Equal(PlayerData.PlayerState.Down, a.SessionData.State);
            Assert.True(downed.RevivalInteractable.gameObject.activeInHierarchy);
            PlayerUIReviveManager reviveUI = downed.RevivalInteractable.GetComponent<PlayerUIReviveManager>();
            Assert.False(reviveUI.RevivingGameObject.activeSelf);

            // The second pad flies over to the wreck, then holds A (interact) on it.
            const string keys = "Pad2.LeftStickX=-1@122-146,Pad2.A@152-221";
            Run(30, keys);
            Assert.True(reviver.Position.x < 6.5f);
            Run(30, keys);
            Assert.Equal(PlayerData.PlayerState.Down, a.SessionData.State);
            // A is already held, but the revive has not finished: the player is still Down with
            // time left.
            Assert.True(downed.RevivalInteractable.CurrentTimeToRevive > 0.3f);
            // The wreck's ring shows the revive's progress while it is held.
            Assert.True(reviveUI.RevivingGameObject.activeSelf);
            Assert.InRange(reviveUI.RadialFillImage.fillAmount, 0.3f, 0.99f);
            Run(40, keys);
            Assert.Equal(PlayerData.PlayerState.Alive, a.SessionData.State);
            // The revived ship comes back with the reviver's health value.
            Assert.Equal(reviver.PlayerEntity.Health, downed.PlayerEntity.Health);
            Assert.InRange(reviver.Position.x, 4f, 6.5f);
            RunStatistics run = StatisticsTrackingManager.Instance.CurrentRun;
            Assert.Equal(1f, run.GetPlayerStatistics(0).ValueMap[(int)PlayerRunStatisticType.WasRevivedCount]);
            Assert.Equal(1f, run.GetPlayerStatistics(1).ValueMap[(int)PlayerRunStatisticType.DidReviveCount]);
            // The downing counts as a death even though it ended in a revive.
            Assert.Equal(1f, run.GetPlayerStatistics(0).ValueMap[(int)PlayerRunStatisticType.DeathCount]);

            // Down again, its revival time is the next, shorter one, and nobody revives it.
            downed.PlayerEntity.ChangeHealth(-1000);
            // A is released at frame 221 during this call, so nobody is reviving from here on.
            Run(30, keys);
            Assert.Equal(PlayerData.PlayerState.Down, a.SessionData.State);
            Run(40, keys);
            Assert.Equal(PlayerData.PlayerState.Dead, a.SessionData.State);

            // With the keyboard player still alive, the reviver goes Down, not Dead.
            reviver.PlayerEntity.ChangeHealth(-1000);
            Run(1);
            Assert.Equal(PlayerData.PlayerState.Down, b.SessionData.State);
            // Downing the last ship leaves nobody to revive; within one frame all three players
            // are Dead, including the one that was Down.
            keyboard.SessionData.Interface.PlayerEntity.ChangeHealth(-1000);
            Run(1);
            Assert.All(new[] { a, b, keyboard }, p => Assert.Equal(PlayerData.PlayerState.Dead, p.SessionData.State));
            Assert.IsType<GameStateAllPlayersDead>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void WithOnePlayerReviveALonePlayerDownPastItsTimeDiesAndTheDeathScreenShows()
        {
            PlayerInterface ship = StartRun();
            // Set after the run starts and before the damage, so the lone ship goes Down instead
            // of dying at once.
            Belvaren.Data.Revival.RevivalDataManager.Instance.OverrideLetOnePlayerRevive = true;
            PlayerData player = PlayerReferenceManager.Instance.GetPlayer(0);
            ship.PlayerEntity.ChangeHealth(-1000);
            Run(1);
            Assert.Equal(PlayerData.PlayerState.Down, player.SessionData.State);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);

            // The one-player revival time (50 s) runs out with nobody to revive it.
            Run(3010);
            Assert.Equal(PlayerData.PlayerState.Dead, player.SessionData.State);
            Assert.IsType<GameStateAllPlayersDead>(GameLogic.Instance.CurrentState);
        }
    }
}
