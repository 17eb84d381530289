/*
 * Drives AudioRuntimeManager through the combat world's frame loop and checks what the sources
 * record. Sounds are started through AudioClipPlayData assets loaded from Resources, or by driving
 * the game's own ship, shield, turrets and menu with scripted keys and direct health changes. Each
 * assertion reads back OneShotsPlayed, isPlaying, loop, clip names, volumes or mixer values. Frame
 * numbers in the input scripts count from the start of the run, so each Run call has to follow the
 * ones before it in order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AudioRuntimeManager with the shipped play data: one-shots, shared loops, music, UI sounds, focus muting.</summary>
    public class AudioTests : CombatWorld
    {
        /// <summary>
        /// Loads a play data asset by name from the Audio/PlayData folder of Resources; an unknown
        /// name gives null, so the test fails where the asset is first used.
        /// </summary>
        private static AudioClipPlayData Data(string name) { return Resources.Load<AudioClipPlayData>("Audio/PlayData/" + name); }

        /// <summary>
        /// The source behind the SFX_Group_ToSlider group, looked up again on each read; the
        /// one-shots these tests check are recorded on it.
        /// </summary>
        private static AudioSource Sfx { get { return AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource; } }

        [Fact]
        public void ARepeatedOneShotWithinTheLimitIsDroppedAndSharedLoopsStopWithTheirLastRequest()
        {
            Start();
            Run(5);
            AudioClipPlayData click = Data("ButtonClick");
            Assert.Same(Sfx, click.PlayClip());
            // An immediate repeat is refused with null rather than stacking a second one-shot.
            Assert.Null(click.PlayClip());
            Run(10);
            // Ten frames later the repeat is still inside the limit and still refused; six frames
            // after that (16 in all) it plays, so the limit lies between 10 and 16 frames.
            Assert.Null(click.PlayClip());
            Run(6);
            click.PlayClip();
            // Only the first and the last of the four requests reached the source, so exactly two
            // UIClick one-shots are recorded.
            Assert.Equal(new[] { "UIClick", "UIClick" }, Sfx.OneShotsPlayed.Select(c => c.name));

            AudioClipPlayData engine = Data("EngineLoop");
            AudioSource loop = engine.PlayClip();
            // A second request for a shared loop returns null but still counts as a holder, which
            // raises the shared count to 2 for the single source.
            Assert.Null(engine.PlayClip());
            Assert.True(loop.isPlaying && loop.loop);
            Assert.Equal(2, AudioRuntimeManager.Instance.GetSharedCount(engine));
            // Each StopShared releases one holder; with one holder left, the loop is still playing
            // a frame later.
            engine.StopShared();
            Run(1);
            Assert.True(loop.isPlaying);
            // Releasing the last holder stops the source at once, without waiting a frame.
            engine.StopShared();
            Assert.False(loop.isPlaying);
        }

        [Fact]
        public void ThePlayersShipSoundsItsSpawnDriveCollisionBoostAndDamage()
        {
            // The obstacle stands in the ship's path, so holding D drives the ship into it.
            PlayerInterface player = StartRun(0, ("Props/Obstacle", new Vector2(6.5f, 2)));
            AudioSource drive = player.GetComponentInChildren<EntityMovementAudioManager>().AudioSource_MOV_L_drive;
            Assert.Contains("PlayerSpawn", Sfx.OneShotsPlayed.Select(c => c.name));
            Assert.False(drive.isPlaying);

            // StartRun has already run 120 frames, so D is held over frames 121 to 160, which
            // spans both this call and the next.
            Run(20, "D@121-160");
            Assert.True(drive.isPlaying && drive.loop);
            Assert.Equal("Engine", drive.clip.name);
            // The loop has to be audible while driving, not just started at a low volume.
            Assert.True(drive.volume > 0.2f);
            Run(20, "D@121-160");
            Assert.Contains("ShipCollision", Sfx.OneShotsPlayed.Select(c => c.name));
            // Space on frame 161, the first frame of this call, sets off the boost and its Nitro
            // one-shot.
            Run(40, "Space@161");
            Assert.Contains("Nitro", Sfx.OneShotsPlayed.Select(c => c.name));

            // The shield takes this 30-point hit, which gives only ShieldDamage.
            player.PlayerEntity.ChangeHealth(-30);
            Assert.Contains("ShieldDamage", Sfx.OneShotsPlayed.Select(c => c.name));
            // The next 60 points break the shield and reach health, so both ShieldBreak and
            // PlayerHurt are played.
            player.PlayerEntity.ChangeHealth(-60);
            Assert.Contains("ShieldBreak", Sfx.OneShotsPlayed.Select(c => c.name));
            Assert.Contains("PlayerHurt", Sfx.OneShotsPlayed.Select(c => c.name));
        }

        [Fact]
        public void TheShieldsRechargeLoopPlaysWhileItChargesAndStopsWhenAHitCutsTheChargeShort()
        {
            PlayerInterface player = StartRun();
            AudioSource recharge = player.GetComponentInChildren<PlayerAudioManager>().AudioSource_L_Shield_Recharge;
            player.PlayerEntity.ChangeHealth(-30);
            // 190 frames take the shield past its recharge delay and into charging, but not back
            // to full.
            Run(190);
            Assert.True(recharge.isPlaying && recharge.loop);
            Assert.True(player.PlayerEntity.Shield < player.PlayerEntity.ShieldMax);

            // A hit before the shield is full restarts the recharge delay: the loop stops until charging starts again.
            player.PlayerEntity.ChangeHealth(-5);
            Run(1);
            Assert.False(recharge.isPlaying);
            Run(190);
            Assert.True(recharge.isPlaying);
        }

        [Fact]
        public void BeamsAndLightningSoundTheirHitsWhileTheyTouchTheShip()
        {
            PlayerInterface player = StartRun();
            Place("Enemies/BeamTurret", player.Position + new Vector3(5, 0));
            Place("Enemies/LightningTurret", player.Position + new Vector3(-5, 0));
            Run(100);
            Assert.Contains("BeamHit", Sfx.OneShotsPlayed.Select(c => c.name));
            Assert.Contains("LightningHit", Sfx.OneShotsPlayed.Select(c => c.name));
            // The beam's surface-hit sound must not play when the beam is touching the ship.
            Assert.DoesNotContain("BeamHitSurface", Sfx.OneShotsPlayed.Select(c => c.name));
        }

        [Fact]
        public void MusicCrossfadesFromOneSourceToTheOther()
        {
            Start();
            Run(5);
            AudioMusicManager music = AudioRuntimeManager.Instance.MusicManager;
            Data("MusicA").PlayMusic();
            AudioSource a = music.AudioSources[0], b = music.AudioSources[1];
            Assert.Equal("MusicA", a.clip.name);

            Data("MusicB").CrossFadeMusic(1f);
            // The fade lasts 1 s, and at about 60 fixed steps per second, 30 frames is roughly
            // halfway, so each source sits near 0.5.
            Run(30);
            Assert.True(music.IsCrossfading);
            Assert.InRange(a.volume, 0.4f, 0.6f);
            Assert.InRange(b.volume, 0.4f, 0.6f);
            // 32 more frames (62 in all) take the one-second fade to its end, which leaves A
            // silent, B at full volume and index 1 current.
            Run(32);
            Assert.False(music.IsCrossfading);
            Assert.Equal(0f, a.volume);
            Assert.Equal(1f, b.volume);
            Assert.Equal("MusicB", b.clip.name);
            Assert.True(b.isPlaying && b.loop);
            Assert.Equal(1, music.CurrentPlayingIndex);
        }

        [Fact]
        public void TheMenuTakesItsSnapshotItsButtonsPlayTheUISoundsAndLosingFocusMutesTheMaster()
        {
            Start();
            // Return on frame 30 leaves the splash for the menu, and DownArrow on frame 40 moves
            // the selection, which plays UISelect.
            Run(45, "Return@30,DownArrow@40");
            Assert.Contains("UISelect", Sfx.OneShotsPlayed.Select(c => c.name));
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Menu"), AudioMixerDataManager.Instance.MasterAudioMixer.LastSnapshot);
            // Return on frame 50 presses the selected button, which plays UIClick.
            Run(10, "Return@50");
            Assert.Contains("UIClick", Sfx.OneShotsPlayed.Select(c => c.name));

            float before, master;
            UnityEngine.Audio.AudioMixer mixer = AudioMixerDataManager.Instance.MasterAudioMixer;
            // The master volume is read first so that regaining focus can be checked against it.
            mixer.GetFloat("MasterVolume", out before);
            StandIn.SetFocus(false);
            mixer.GetFloat("MasterVolume", out master);
            // Losing focus sets MasterVolume to -80 at once.
            Assert.Equal(-80f, master);
            StandIn.SetFocus(true);
            mixer.GetFloat("MasterVolume", out master);
            // Regaining focus restores the earlier value, compared to three decimal places.
            Assert.Equal(before, master, 3);
        }
    }
}
