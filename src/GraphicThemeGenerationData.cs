/*
 * Puts a random sprite from a named sprite theme on the sibling Image and can also set a random
 * alpha. Apply runs from OnEnable, from OnSetup when ApplyOnSetup is set, or when called directly.
 * In OnEnable, _didApply together with ApplyOnlyOnce allows one application until OnReset clears
 * the flag. Outside play mode, OnEnable applies only when ExecuteInEditTime is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Belvaren.Data.SpriteTheme;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class GraphicThemeGenerationData : MonoBehaviour, IInterfaceInitializable
{
	protected Image _myImage;
	/// <summary>
	/// Fetches the Image once and reuses it; RequireComponent keeps one on this object.
	/// </summary>
	public Image MyImage
	{
		get
		{
			if (_myImage == null)
			{
				_myImage = GetComponent<Image>();
			}
			return _myImage;
		}
	}

	#region Color

	[Header("Color")]
	public bool UseRandomAlpha = false;
	public Vector2 RandomAlphaRange = new Vector2(0.5f, 1.0f);

	#endregion

	#region Conditional Execution

	private bool _didApply = false;
	public bool ApplyOnSetup = false;
	public bool ExecuteInEditTime = false;
	public bool CanExecute { get { return Application.isPlaying || ExecuteInEditTime; } }

	#endregion

	#region Generic New

	[Header("Generic New")]
	public bool UseCurrentGalaxyData = false;

	#endregion

	#region Sprite Source

	[Header("Sprite Source")]
	public string SpriteThemeID = "Default";

	#endregion

	#region Application

	[Header("Application")]
	public bool ApplyOnlyOnce = true;
	public bool ApplyOnEnable = true;

	#endregion

	private void OnEnable()
	{
		if (ApplyOnEnable && CanExecute)
		{
			// Ignore double enables
			if (ApplyOnlyOnce && _didApply) { return; }

			if (ApplyOnlyOnce) { _didApply = true; }

			Apply();
		}
	}

	public void Apply()
	{
		string spriteThemeID = SpriteThemeID;
		// The galaxy's nebula sprite ID replaces SpriteThemeID only in play mode, and only when
		// the runtime manager instance exists.
		if (UseCurrentGalaxyData && Application.isPlaying && GalaxyProgressRuntimeManager.HasInstance)
		{
			spriteThemeID = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.UIData.UINebulaSpriteID;
		}

		SpriteThemeData themeData = SpriteThemeDataManager.Instance.GetThemeDataByID(spriteThemeID);
		if (themeData != null)
		{
			// The int overload of Random.Range excludes its maximum, so the index stays between 0
			// and Count - 1.
			int randomIndex = Random.Range(0, themeData.SpriteIDPairList.Count);
			Sprite newSprite = themeData.SpriteIDPairList[randomIndex].Sprite;
			MyImage.sprite = newSprite;
		}
		else
		{
			Debug.LogError("Theme id not found: \"" + spriteThemeID + "\" on game object " + gameObject.name, gameObject);
		}

		if (UseRandomAlpha)
		{
			Color tempColor = MyImage.color;
			tempColor.a = RandomAlphaRange.Random();
			MyImage.color = tempColor;
		}
	}

	public void Cache(TargetInterface ownerInterface)
	{

	}

	public void OnSetup()
	{
		if (ApplyOnSetup)
		{
			Apply();
		}
	}

	public void OnStart()
	{

	}

	public void OnStop()
	{

	}

	public void OnReset()
	{
		// Clearing the flag lets the next OnEnable apply a new sprite even when ApplyOnlyOnce is
		// on.
		_didApply = false;
	}
}
