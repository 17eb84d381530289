/// <summary>
/// Story dialog phases: inactive, showing speakers, showing text, waiting, hiding all.
/// </summary>
public enum StoryDialogState {
	Inactive,
	ShowSpeakers,
	ShowText,
	WaitForNext,
	HidingAll,
}
