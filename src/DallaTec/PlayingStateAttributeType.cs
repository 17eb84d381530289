/*
 * Three attribute states while playing: normal, disabled or hidden.
 */
using UnityEngine;

namespace DallaTec {
	public enum PlayingStateAttributeType {Normal, Disabled, Hidden}
}
