/*
 * Test harness for the color data. Context menu entries read a color into TestResultColor, and
 * Update pushes any change of that field into ColorThemeDataManager for TestThemeID and
 * TestColorID. Keys 1 to 4 set preset colors, which are pushed on the next frame's comparison.
 */
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	public class TestColorThemeData : MonoBehaviour
	{
		[Header("To Test, rclick->Execute Test")]
		public string TestThemeID = "TestTheme";
		public string TestColorID = "Test";
		public Color TestResultColor = Color.black;

		private Color _lastColor;

		private void Start()
		{
			// Seeds the last-seen color so the starting value is not pushed as a change.
			_lastColor = TestResultColor;
		}

		[ContextMenu("Execute Test ColorID")]
		public void ExecuteTestColorID()
		{
			TestResultColor = ColorThemeDataManager.Instance.GetColorByID(TestColorID);
			Debug.LogWarning(TestResultColor.ToString());
		}

		[ContextMenu("Execute Test Theme and Color ID")]
		public void ExecuteTestTHemeandColorID()
		{
			TestResultColor = ColorThemeDataManager.Instance.GetColorByThemeAndColorID(TestThemeID, TestColorID);
			Debug.LogWarning(TestResultColor.ToString());
		}

		private void Update()
		{
			if(_lastColor != TestResultColor)
			{
				_lastColor = TestResultColor;
				// Writes to TestThemeID even when the value came from an all-themes lookup.
				ColorThemeDataManager.Instance.ChangeColorInData(TestThemeID, TestColorID, TestResultColor);
			}


			if(Input.GetKeyDown(KeyCode.Alpha1))
			{
				TestResultColor = Color.white;
			}
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				TestResultColor = Color.red;
			}
			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				TestResultColor = Color.blue;
			}
			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				TestResultColor = Color.yellow;
			}
		}
	}
}
