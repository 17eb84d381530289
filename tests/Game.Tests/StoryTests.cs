/*
 * These tests run the first single-player start from the menu, frame by frame: the starting
 * cinematic (movie, subtitles, sound, mixer snapshot, fades), the lobby-enter story dialog, and
 * the lobby. RunUntil steps one frame at a time until a condition holds or a frame limit runs out,
 * and the timings are checked as frame counts at 60 frames per second. The last test drives a
 * standalone SubtitlePlayer built in code.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first single-player start: the starting cinematic with its subtitles, then the lobby-enter story dialog.</summary>
    public class StoryTests : World
    {
        /// <summary>
        /// Two accepts at frames 30 and 40 take the menu on to loading, and from there to the
        /// cinematic.
        /// </summary>
        private const string ToLoading = "Return@30,Return@40";

        private static GlobalProgressionManager.GlobalProgressionData Progression { get { return AccountReferenceManager.Instance.GlobalProgressionManager.Data; } }

        private static AudioMixer Mixer { get { return AudioMixerDataManager.Instance.MasterAudioMixer; } }

        /// <summary>
        /// The condition is checked before each frame, so an already-true condition runs no frames.
        /// Keys use absolute frame numbers, which lets the same script be passed on every one-frame
        /// Run.
        /// </summary>
        private void RunUntil(Func<bool> done, int maxFrames, string keys = null)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Run(1, keys);
            Assert.True(done(), "not reached within " + maxFrames + " frames");
        }

        private void RunUntilState<T>(int maxFrames, string keys = null) { RunUntil(() => GameLogic.Instance.CurrentState is T, maxFrames, keys); }

        [Fact]
        public void TheFirstStartPlaysTheCinematicWithSubtitlesThenTheLobbyDialogTypedAndAdvancedByAccept()
        {
            Start();
            RunUntilState<GameStateCinematic>(120, ToLoading);
            // The cinematic freezes time and records that the starting cinematic was shown.
            GameStateCinematic cinematic = GameLogic.Instance.GetState<GameStateCinematic>();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Progression.DidShowStartingCinematic);
            Text subtitle = cinematic.SubtitlePlayerManager.SubtitleText;

            // Waiting for the first subtitle text proves the movie is playing. It checks the 4 s
            // movie, the first line, the cinematic sound and the Cinematic snapshot.
            RunUntil(() => subtitle.text.Length > 0, 60);
            MovieTexture movie = ((StandaloneMoviePlayer)cinematic.MoviePlayerManager).MovieTexture;
            Assert.True(movie.isPlaying);
            Assert.Equal(4f, movie.duration);
            Assert.Equal("Long ago, a fleet left home.", subtitle.text);
            Assert.Equal("Cinematic", cinematic.AudioSource.OneShotsPlayed[0].name);
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Cinematic"), Mixer.LastSnapshot);
            int start = Time.frameCount;
            RunUntil(() => subtitle.text.StartsWith("It never"), 120);
            Assert.InRange(Time.frameCount - start, 100, 110); // 2.25 s after the 0.5 s line began

            // Once the movie ends, the story dialog takes over, and the dialog ID is already
            // recorded as seen.
            RunUntilState<GameStateStoryDialog>(200);
            Assert.InRange(Time.frameCount - start, 230, 300); // the 4 s movie ran out
            Assert.False(movie.isPlaying);
            Assert.Contains("LobbyWelcome", Progression.SeenDialogIDs);
            GameStateStoryDialog story = GameLogic.Instance.GetState<GameStateStoryDialog>();
            StoryDialogRuntimeManager dialog = story.DialogManager;
            // In ShowText, time is still frozen, the ribbon has tweened to its end, the first
            // speaker's portrait is fully shown, and the Dialog snapshot is active.
            RunUntil(() => dialog.CurrentState == StoryDialogState.ShowText, 60);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(story.RibbonTweens[0].EndValue, story.RibbonTweens[0].Position);
            Assert.Equal("Daniel", dialog.SpeakerManager.SpeakerNameText.text);
            Assert.Equal(1f, dialog.SpeakerManager.SpeakerPortraitUIList[0].CG.alpha);
            Assert.Same(AudioMixerDataManager.Instance.GetAudioMixerSnapshotByID("Dialog"), Mixer.LastSnapshot);
            Run(10);
            Assert.Matches("^Wel\\w+<color=#FFFFFF00>\\w.*</color>$", dialog.Writer.DialogText.text); // partly typed, the rest hidden

            // f is the next frame, so this Return lands in the one-frame Run. It finishes the
            // typing and the state becomes WaitForNext.
            int f = Time.frameCount + 1;
            Run(1, "Return@" + f);
            Assert.Equal(StoryDialogState.WaitForNext, dialog.CurrentState);
            Assert.Equal("Welcome aboard, pilot.", dialog.Writer.DialogText.text);
            // Return at f + 3 advances to the second speaker, whose portrait is mirrored (x scale
            // −1).
            Run(30, "Return@" + (f + 3));
            Assert.Equal("Pilot", dialog.SpeakerManager.SpeakerNameText.text);
            Assert.Equal(-1f, dialog.SpeakerManager.SpeakerPortraitUIList[1].SpeakerImageRectTransform.localScale.x);
            RunUntil(() => dialog.CurrentState == StoryDialogState.WaitForNext, 60);
            Assert.Equal("Ready when you are!", dialog.Writer.DialogText.text);

            // Accepting the last line ends the dialog. Time resumes, the dialog object is hidden,
            // and the lobby has no more story data to enter with.
            RunUntilState<GameStateLobby>(120, "Return@" + (Time.frameCount + 1));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(story.ActiveObject.activeSelf);
            Assert.Null(StoryDirectorRuntimeManager.Instance.GetStoryDataForLobbyEnter());
        }

        [Fact]
        public void WithTheDefaultFadeTimesTheMovieStopsBehindACoveredScreenAndTheStateWaitsForTheFadeOut()
        {
            Start();
            RunUntilState<GameStateCinematic>(120, ToLoading);
            GameStateCinematic cinematic = GameLogic.Instance.GetState<GameStateCinematic>();
            // Setting both overrides to −1 leaves the cinematic on its default fade times.
            cinematic.OverrideTimeEndFadeIn = cinematic.OverrideTimeEndFadeOut = -1f;
            RunUntil(() => cinematic.ActiveObject.activeSelf, 60);

            RunUntil(() => !cinematic.ActiveObject.activeSelf, 300); // the media stopped
            Assert.True(ScreenFadeManager.Instance.CanvasGroup.alpha > 0.9f);
            int stopped = Time.frameCount;
            RunUntilState<GameStateStoryDialog>(100);
            Assert.InRange(Time.frameCount - stopped, 30, 40); // the default 0.5 s fade out
        }

        [Fact]
        public void HoldingAcceptSkipsTheCinematicAndCancelSkipsTheDialog()
        {
            Start();
            RunUntilState<GameStateCinematic>(120, ToLoading);
            // Return is held for 150 frames from the first frame after the cinematic began.
            int f = Time.frameCount + 1;
            RunUntilState<GameStateStoryDialog>(200, "Return@" + f + "-" + (f + 150));
            Assert.InRange(Time.frameCount - f, 100, 150); // 1.5 s held after the movie started, then the fades

            // Escape 40 frames into the dialog skips it. The lobby scene loads and the dialog
            // still counts as seen.
            RunUntilState<GameStateLobby>(150, "Escape@" + (Time.frameCount + 40));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(SceneDataManager.Instance.LobbySceneName, SceneManager.GetActiveScene().name);
            Assert.Contains("LobbyWelcome", Progression.SeenDialogIDs);
        }

        [Fact]
        public void ALineShorterThanAFrameIsPassedAndTheNextSubtitleShows()
        {
            Start();
            SubtitlePlayer player = new GameObject("Subtitles", typeof(Canvas)).AddComponent<SubtitlePlayer>();
            player.SubtitleCanvas = player.GetComponent<Canvas>();
            player.SubtitleText = player.gameObject.AddComponent<Text>();
            // The test builds the player and its canvas by hand and keeps it across the scene
            // loads that Start causes.
            UnityEngine.Object.DontDestroyOnLoad(player.gameObject);
            SubtitleData data = ScriptableObject.CreateInstance<SubtitleData>();
            data.Lines.Add(new SubtitleLineData { StartTime = 0f, EndTime = 0.5f, Text = "One" });
            // "Two" lasts 0.01 s, shorter than one 60 fps frame (about 0.0167 s). After 60 frames
            // (1 s), "Three" (0.75–2 s) must show with the canvas enabled.
            data.Lines.Add(new SubtitleLineData { StartTime = 0.5f, EndTime = 0.51f, Text = "Two" });
            data.Lines.Add(new SubtitleLineData { StartTime = 0.75f, EndTime = 2f, Text = "Three" });
            player.Play(data);
            Run(60);
            Assert.Equal("Three", player.SubtitleText.text);
            Assert.True(player.SubtitleCanvas.enabled);
        }
    }
}
