/*
 * Defines the movie player contract: setup with a completion callback, movie path validation,
 * starting and stopping playback, and clearing.
 */
using UnityEngine;

public abstract class AbstractMoviePlayer : MonoBehaviour
{
    public abstract void Setup(CinematicData data, System.Action callback);
    public abstract bool IsMoviePathValid(CinematicData data);
    public abstract void Play(CinematicData data);
    public abstract void Stop();
    public abstract void Clear();
    
}
