/*
 * Player interaction callbacks, each given the PlayerInterface: focus gained, focus lost, single
 * and continuous interaction.
 */
using UnityEngine;

public interface IInteractable {
	void OnInteract(PlayerInterface playerInterface);
	void OnFocused(PlayerInterface playerInterface);
	void OnLoseFocus(PlayerInterface playerInterface);
	void OnInteractContinuous(PlayerInterface playerInterface);
}
