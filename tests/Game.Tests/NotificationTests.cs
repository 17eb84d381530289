/*
 * Drives InfoDisplayManager through single frames with Run and checks the text, position and sound
 * of its notifications and info panel. The first test queues two notifications, then takes the
 * UINotification children under DisplayTransform, less the header, as the notification slot and
 * the panel. It then times the slot's slide up, hold, slide down and swap to the queued text frame
 * by frame before showing the panel. The second test hides the panel during a swap and checks that
 * a later hide still lowers it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>InfoDisplayManager from its Resources prefab: queued notifications one at a time, and the info panel.</summary>
    public class NotificationTests : World
    {
        [Fact]
        public void NotificationsShowOneAtATimeInOrderAndTheInfoPanelSlidesIn()
        {
            Start();
            Run(5);
            InfoDisplayManager info = InfoDisplayManager.Instance;
            // The two 0.5 values show up below as the progress bar's value and the time the
            // notification stays up; "Second" passes neither, and its bar ends up hidden.
            info.DisplayNotification("First", null, 0.5f, 0.5f);
            info.DisplayNotification("Second");
            Run(2);
            // Passing true includes inactive children, so the panel is found before it is ever
            // shown; hierarchy order puts the notification slot first and the panel second.
            UINotification[] shown = info.DisplayTransform.GetComponentsInChildren<UINotification>(true).Where(n => n != info.InfoHeaderDisplay).ToArray();
            UINotification notification = shown[0], panel = shown[1];
            RectTransform rect = (RectTransform)notification.transform;
            Assert.Equal("First", notification.Text.text);
            Assert.Equal(0.5f, notification.ProgressBar.value);
            Run(16);
            Assert.Equal(500f, rect.anchoredPosition.y, 2); // its height plus InfoRectHeightOffset
            Run(28);
            Assert.Equal(500f, rect.anchoredPosition.y, 2); // stays up for its 0.5 s
            float lastY = -1f;
            int frames = 0;
            // Steps one frame at a time while "First" is shown, keeping the last y seen; the cap
            // of 30 frames makes a notification that never leaves fail the range check instead of
            // looping forever.
            for (; notification.Text.text == "First" && frames < 30; frames++) { lastY = rect.anchoredPosition.y; Run(1); }
            Assert.InRange(frames, 12, 20); // slides down, then the next one comes
            Assert.Equal(0f, lastY, 2);
            Assert.Equal("Second", notification.Text.text);
            Assert.False(notification.ProgressBar.gameObject.activeSelf);

            info.DisplayInfoPanel("Press E to interact");
            Run(17);
            Assert.Equal("Press E to interact", panel.Text.text);
            Assert.Equal(500f, ((RectTransform)panel.transform).anchoredPosition.y, 2);
            AudioSource sfx = AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource;
            // UISelect is filtered out because other UI clicks play on the same source; each
            // queued notification sounds once, then the panel.
            Assert.Equal(new[] { "Notification", "Notification", "InfoPanel" }, sfx.OneShotsPlayed.Select(c => c.name).Where(n => n != "UISelect"));
        }

        [Fact]
        public void AnInfoPanelHiddenWhileItSwapsInCanStillBeHidden()
        {
            Start();
            Run(5);
            InfoDisplayManager info = InfoDisplayManager.Instance;
            // After 17 frames the first panel is fully up; the second request then starts a swap,
            // and 5 frames later the first one is still sliding out.
            info.DisplayInfoPanel("Press E to interact");
            Run(17);
            info.DisplayInfoPanel("Press Space to boost");
            Run(5);
            info.HideInfoPanel(); // while the first panel slides out
            Run(40);
            // Last() is the panel, by the same child order as in the first test.
            UINotification panel = info.DisplayTransform.GetComponentsInChildren<UINotification>(true).Where(n => n != info.InfoHeaderDisplay).Last();
            RectTransform rect = (RectTransform)panel.transform;
            Assert.Equal("Press Space to boost", panel.Text.text);
            Assert.Equal(500f, rect.anchoredPosition.y, 2);

            info.HideInfoPanel();
            Run(17);
            Assert.Equal(0f, rect.anchoredPosition.y, 2);
        }
    }
}
