/*
 * Marker component holding an AudioAmbienceZone reference, with no behaviour.
 */
using UnityEngine;

public class AudioAmbienceZoneExit : MonoBehaviour
{
    public AudioAmbienceZone Zone;
}
