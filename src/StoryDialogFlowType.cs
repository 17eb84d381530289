/// <summary>
/// How a story dialog takes over the game when it is shown.
/// </summary>
public enum StoryDialogFlowType
{
	InterruptAndStay
}
