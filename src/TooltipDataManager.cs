/*
 * Serves tooltip strings from a ScriptableObject loaded out of Resources, turning a configurable
 * token into line breaks.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/TooltipDataManager", fileName = "TooltipDataManager")]
public class TooltipDataManager : ScriptableObject
{
	//Static
	private static TooltipDataManager _instance;
	public static string ResourcePath = "TooltipDataManager";
	public static TooltipDataManager Instance {
		get {
			if (_instance == null) {
				LoadInstance();
			}

			if (_instance == null) {
				Debug.LogWarning("Instance is null");
			}

			return _instance;
		}
	}
	private static void LoadInstance()
	{
		_instance = (TooltipDataManager)Resources.Load(ResourcePath);
	}

	//Content
	public string NewlineToken = "#newline#";
	public List<string> TooltipLines = new List<string>();

	/// <summary>
	/// For example, "a#newline#b" becomes "a", a newline, then "b". An index outside TooltipLines
	/// throws.
	/// </summary>
	public string GetTooltipAtIndex(int index)
	{
		return TooltipLines[index].Replace(NewlineToken, System.Environment.NewLine);
	}
}
