/*
 * Instantiates a themed panel and checks that its image and label take colour, sprite and font
 * from the Default theme data when enabled. Changing that data reaches the image colour, sprite
 * and font at once. The label colour changes only after the label is disabled and enabled again. A
 * theme spawner then spawns the GameObject swapped into the data.
 */
using Belvaren.Data.ColorTheme;
using Belvaren.Data.FontTheme;
using Belvaren.Data.GameObjectTheme;
using Belvaren.Data.SpriteTheme;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The theme controls of a placed prefab take their theme data when enabled; live changes reach the ones that register.</summary>
    public class ThemeTests : World
    {
        [Fact]
        public void ControlsApplyTheirThemesOnEnableAndRegisteredOnesFollowLiveChanges()
        {
            Start();
            Run(5);
            GameObject panel = Object.Instantiate(Resources.Load<GameObject>("Themes/ThemedPanel"));
            Image image = panel.GetComponent<Image>();
            Text label = panel.transform.Find("Label").GetComponent<Text>();
            Assert.Equal(new Color(0.9f, 0.3f, 0.1f, 1f), image.color);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1f), label.color);
            Assert.Equal("Panel", image.sprite.name);
            Assert.Equal("Body", label.font.name);

            // The image follows UI-Main at once, while the label's UI-Text colour shows only after
            // the label is enabled again.
            ColorThemeDataManager.Instance.ChangeColorInData("Default", "UI-Main", Color.blue);
            ColorThemeDataManager.Instance.ChangeColorInData("Default", "UI-Text", Color.red);
            Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            SpriteThemeDataManager.Instance.ChangeSpriteInData("Default", "Panel", sprite);
            Font font = new Font();
            FontThemeDataManager.Instance.ChangeFontInData("Default", "Body", font);
            Assert.Equal(Color.blue, image.color);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1f), label.color); // not registered: keeps its colour until enabled again
            Assert.Same(sprite, image.sprite);
            Assert.Same(font, label.font);
            // Toggling the label's GameObject runs its on-enable theme step again, which picks up
            // the red set above.
            label.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            Assert.Equal(Color.red, label.color);

            GameObjectThemeSpawner spawner = panel.GetComponentInChildren<GameObjectThemeSpawner>();
            GameObject other = new GameObject("Other");
            GameObjectThemeDataManager.Instance.ChangeGameObjectInData("Default", "Marker", other);
            Transform spawned = null;
            // The spawner instantiates the GameObject now stored under Marker, and StartsWith
            // allows a suffix after its name; the spawned object lands at (3, 2, 0).
            spawner.Spawn(t => spawned = t);
            Assert.StartsWith("Other", spawned.name);
            Assert.Equal(new Vector3(3, 2, 0), spawned.position);
        }
    }
}
