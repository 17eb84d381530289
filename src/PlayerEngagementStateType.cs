/// <summary>
/// Player engagement phases: exploration, engaged, and post-engagement.
/// </summary>
public enum PlayerEngagementStateType { Exploration, Engaged, PostEngaged, }
