using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run's audio: the biome's music tracks by combat, the playing and paused snapshots, ambience and environment zones.</summary>
    public class MusicTests : CombatWorld
    {
        private static float[] Volumes { get { return GalaxyMusicRuntimeManager.Instance.AudioSources.Select(s => s.volume).ToArray(); } }

        [Fact]
        public void TheBiomesTracksFollowCombatAndPlayingAndPausedTakeTheirSnapshots()
        {
            PlayerInterface player = StartRun();
            GalaxyMusicRuntimeManager music = GalaxyMusicRuntimeManager.Instance;
            Assert.Equal(new[] { "BiomeBase", "BiomeExplore", "BiomeEngage" }, music.AudioSources.Select(s => s.clip.name));
            Assert.All(music.AudioSources, s => Assert.True(s.isPlaying && s.loop));
            Assert.Equal(new[] { 0.6f, 0.8f, 0f }, Volumes);
            UnityEngine.Audio.AudioMixer mixer = AudioMixerDataManager.Instance.MasterAudioMixer;
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Gameplay"), mixer.LastSnapshot);

            // Four drones' threat reaches the biome's threshold: engaged, the engage track fades in after its delay.
            player.PlayerEntity.IsInvulnerableOverride = true;
            for (int i = 0; i < 4; i++) Place("Enemies/Drone", (Vector2)player.Position + new Vector2(8, 2 * i - 3));
            Run(20);
            Assert.Equal(PlayerEngagementStateType.Engaged, PlayerEngagementRuntimeManager.Instance.CurrentState);
            Assert.Equal(new[] { 0.6f, 0.8f, 0f }, Volumes);
            Run(60);
            Assert.InRange(Volumes[2], 0.3f, 0.7f);
            Run(40);
            Assert.Equal(new[] { 0.6f, 0f, 1f }, Volumes);

            // All dead: post-engaged, the engage track fades out; after the biome's hold time, exploring again.
            foreach (EnemyInterface drone in Object.FindObjectsOfType<EnemyInterface>()) drone.DestroyableStatEntity.Kill();
            Run(190);
            Assert.Equal(PlayerEngagementStateType.PostEngaged, PlayerEngagementRuntimeManager.Instance.CurrentState);
            Assert.Equal(new[] { 0.6f, 0.8f, 0f }, Volumes);
            Run(60);
            Assert.Equal(PlayerEngagementStateType.Exploration, PlayerEngagementRuntimeManager.Instance.CurrentState);

            Run(5, "Escape@491");
            Assert.IsType<GameStatePaused>(GameLogic.Instance.CurrentState);
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Paused"), mixer.LastSnapshot);
            Run(5, "Return@497");
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Gameplay"), mixer.LastSnapshot);
        }

        [Fact]
        public void ZonesPlayTheirSoundsWhileThePlayerOrTheCameraIsInside()
        {
            PlayerInterface player = StartRun();
            Place("Audio/AmbienceManager", Vector2.zero);
            AudioAmbienceZone wind = Place("Audio/Zones/Ambience", new Vector2(4, 11)).GetComponent<AudioAmbienceZone>();
            AudioSource windSource = wind.RuntimeAudioSourcePlayDataPackList[0].AudioSource;
            Place("Audio/Zones/Healing", new Vector2(10, 2));
            AudioSource heal = AudioEnvironmentZoneManager.Instance.GetZone(AudioEnvironmentZoneManager.ZoneType.HealingZone, null).ZoneAudioSource;

            // The ship flies into the healing zone: its loop plays, louder towards the centre; flying out pauses it.
            const string keys = "D@121-160,A@161-200,W@201-280,S@281-360";
            Run(40, keys);
            Assert.True(heal.isPlaying && heal.clip.name == "ZoneHum");
            Assert.Equal(1f - Vector2.Distance(player.Position, new Vector2(10, 2)) / 4f, heal.volume, 1);
            Run(40, keys);
            Assert.False(heal.isPlaying);

            // The camera enters the ambience zone: the wind rises at the zone's speed; it stops past the exit ring.
            Assert.False(windSource.isPlaying);
            Run(80, keys);
            Assert.True(windSource.isPlaying);
            Assert.Equal(1f, wind.TargetVolume);
            Assert.InRange(wind.CurrentVolume, 0.3f, 0.5f);
            Assert.Equal(wind.CurrentVolume * 0.5f, windSource.volume, 3);
            Run(80, keys);
            Assert.False(windSource.isPlaying);
        }
    }
}
