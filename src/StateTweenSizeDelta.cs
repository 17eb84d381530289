/*
 * Moves the sizeDelta of a set of RectTransforms to target sizes defined per state, either
 * instantly or through a coroutine that interpolates from the current sizes along the state's
 * curve over the state's Duration. SetState stores the index in a field that the coroutine reads,
 * and stops any running transition first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//For a single StateTween play pairs of ObjectTweenData
public class StateTweenSizeDelta : MonoBehaviour
{
    public List<StateTween> States = new List<StateTween>();
    /// <summary>
    /// Stays -1 until the first SetState; it must be set before the coroutine starts, because the
    /// coroutine reads it.
    /// </summary>
    int _stateIndex = -1;

    public void SetStateTimed(int stateIndex)
    {
        SetState(stateIndex, false);
    }

    public void SetState(int stateIndex, bool isInstant)
    {
        _stateIndex = stateIndex;
        // Stopping first keeps an older transition from writing sizes after the new state begins.
        StopCoroutine("StateTransition");

        //Set all to final position
        if(isInstant)
        {
            // The index is not checked, so a value outside States makes the List indexer throw
            // ArgumentOutOfRangeException.
            StateTween s = States[stateIndex];
            for (int i = 0; i < s.TweenData.Count; i++)
                s.TweenData[i].SetSizeDeltaFinal();
        }
        else
        {
            StartCoroutine("StateTransition");
        }
    }

    IEnumerator StateTransition()
    {
        //Save starting position
        StateTween s = States[_stateIndex];
        // Sizes are captured when the transition starts, so an interrupted transition continues
        // from wherever the sizes were left.
        for (int j = 0; j < s.TweenData.Count; j++)
            s.TweenData[j].CacheSizeDelta();

        float t = 0;
        while (t < s.Duration)
        {
            // Vector2.Lerp clamps its ratio to 0..1, so curve values outside that range do not
            // overshoot the sizes.
            float f = s.Curve.Evaluate(t / s.Duration);
            for (int j = 0; j < s.TweenData.Count; j++)
            {
                s.TweenData[j].SetSizeDelta(f);
            }
            t += Time.deltaTime;
            yield return null;
        }

        // The final size is set exactly, because the loop ends before t reaches Duration.
        for (int j = 0; j < s.TweenData.Count; j++)
            s.TweenData[j].SetSizeDeltaFinal();
    }

    [System.Serializable]
    public class StateTween
    {
        public AnimationCurve Curve;
        public float Duration = 0.25f;
        public List<ObjectTweenData> TweenData = new List<ObjectTweenData>();
    }

    [System.Serializable]
    public class ObjectTweenData
    {
        public RectTransform Transform;
        public Vector2 SizeDelta;
        /// <summary>
        /// Written by CacheSizeDelta; SetSizeDelta interpolates from it, so CacheSizeDelta must run
        /// first.
        /// </summary>
        Vector2 _startingSizeDelta;

        public void CacheSizeDelta()
        {
            _startingSizeDelta = Transform.sizeDelta;
        }

        public void SetSizeDelta(float ratio)
        {
            Transform.sizeDelta = Vector2.Lerp(_startingSizeDelta, SizeDelta, ratio);
        }

        public void SetSizeDeltaFinal()
        {
            Transform.sizeDelta = SizeDelta;
        }
    }
}
