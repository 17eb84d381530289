using System;
using Steamworks;
using UnityEngine;

public abstract class AbstractAchievementManager : MonoBehaviour {
	/// <summary>
	/// Initialize provider, setting achievement callbacks and such
	/// </summary>
	public abstract void Initialize(Action callback);
	/// <summary>
	/// Unlock an achievement
	/// </summary>
	/// <param name="achievementAPIName"></param>
	public abstract void UnlockAchievement(string achievementAPIName);
	
	/// <summary>
	/// Gets an achievement's current unlock state
	/// </summary>
	/// <param name="achievementAPIName"></param>
	/// <returns>Whether the achievement is unlocked</returns>
	public abstract bool IsAchievementUnlocked(string achievementAPIName);

	/// <summary>
	/// Reset all achievements and sets back to locked
	/// </summary>
	public abstract void ResetAllAchievements();
}
