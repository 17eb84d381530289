/*
 * Tweens a RectTransform's anchored position, optionally following a world-space root transform.
 * StartTween converts the current position and PositionData into cached endpoints that exclude the
 * anchor offset. The coroutine then re-adds AnchorOffset on every frame, so the element tracks the
 * root as it moves. The coroutine runs one or more passes, forward or alternating, with
 * configurable frame timing. It calls the stored callback only if the pass count is finite.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Advance.Unity.GoTweenExtension
{
    /// <summary>
    /// A tween for any RectTransform or UI element.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class GoTweenSimplePositionUI : GoTweenBaseBehaviour
    {
        public GoTweenExtendedDataPosition PositionData;

        public RectTransform RectTransform;

        public Transform RootTransform;
        
        /// <summary>
        /// Shared static yield instructions avoid allocating a new one on every frame of every
        /// tween.
        /// </summary>
        private static WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        private static WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

        private Action<GoTweenBaseBehaviour> onCompleted;

        protected void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
        }

        public Vector2 Position
        {
            get { return RectTransform.anchoredPosition; }
            set { RectTransform.anchoredPosition = value; }
        }

        /// <summary>
        /// Converts the root's world offset from the camera's translation transform into UI units
        /// using the floating-text manager's ratio. It is zero when no root is set, so positions
        /// are then plain anchored positions.
        /// </summary>
        private Vector2 AnchorOffset
        {
            get
            {
                if (RootTransform == null)
                {
                    return Vector2.zero;
                }
                return (((Vector2) RootTransform.position) - ((Vector2) CameraManager.Instance.TranslationTransform.position))*
                       WorldSpaceFloatingTextManager.Instance.CalculatedWorldRatio;
            }
        }

        public void SetToStart()
        {
            // Uses the cached endpoints, so it is valid only after StartTween has run.
            Position = AnchorOffset + PositionData.CachedFrom;
        }

        public void SetToEnd()
        {
            Position = AnchorOffset + PositionData.CachedTo;
        }

        /// <summary>
        /// Performs the tween over the duration given.
        /// </summary>
        /// <returns></returns>
        private IEnumerator TweenCoroutine()
        {
            var currentIteration = 0;
            var t = 0f;
            var total = PositionData.Delay + PositionData.Duration;

            SetToStart();
            bool isForward = false;
            // A negative Iterations value never ends the loop, and the callback below is then
            // never reached.
            while (currentIteration < PositionData.Iterations || PositionData.Iterations < 0) //negative means loop
            {
                // With IterationMode Loop every pass runs forward; otherwise passes alternate, so
                // even passes run forward and odd passes backward.
                isForward = PositionData.IterationMode == IterationMode.Loop ? true : currentIteration%2 == 0;
                // Only a single pass snaps to its starting end here; multi-pass tweens carry on
                // from wherever the previous pass left off.
                if (PositionData.Iterations == 1)
                {
                    if (isForward)
                    {
                        SetToStart();
                    }
                    else
                    {
                        SetToEnd();
                    }
                }
                // t is not reset per pass; each pass includes the delay, so every pass waits Delay
                // again before moving.
                while (t < total)
                {
                    if (t > PositionData.Delay)
                    {
                        // The delay is removed before dividing, so sampling begins at the start
                        // of the pass.
                        float sampleT = (t - PositionData.Delay)/PositionData.Duration;
                        // A backward pass mirrors progress, so 0.25 samples 0.75.
                        if (!isForward)
                        {
                            sampleT = 1 - sampleT;
                        }
                        Position = AnchorOffset +
                                   PositionData.GetValue(sampleT, 1f);
                    }
                    // Update waits one frame, FixedUpdate advances by the fixed step and waits for
                    // the physics step, and any other timing waits for the end of the frame.
                    if (PositionData.TimingType == TweenTimingType.Update)
                    {
                        t += PositionData.GetDeltaTime();
                        yield return null;
                    }
                    else if (PositionData.TimingType == TweenTimingType.FixedUpdate)
                    {
                        t += Time.fixedDeltaTime;
                        yield return wffu;
                    }
                    else
                    {
                        t += PositionData.GetDeltaTime();
                        yield return wfeof;
                    }
                }
                // Carries the overshoot into the next pass, e.g. total 1 and t 1.03 start the next
                // pass at 0.03.
                t -= total;
                currentIteration += 1;
                // With a non-positive total the inner loop never yields, so an endless tween would
                // spin forever within one frame without this yield.
                if (total <= 0f && PositionData.Iterations < 0)
                {
                    yield return null;
                }
            }
            // Only a single pass gets a final snap, to the end matching its direction.
            if (PositionData.Iterations == 1)
            {
                if (isForward)
                {
                    SetToEnd();
                }
                else
                {
                    SetToStart();
                }
            }
            if (onCompleted != null)
            {
                onCompleted(this);
            }
        }

        public override void StopTween()
        {
            StopCoroutine("TweenCoroutine");
        }

        /// <summary>
        /// A parameterless entry point that starts the tween without a callback.
        /// </summary>
        public void StartTweenNoCallback()
        {
            StartTween(null);
        }

        public override void StartTween(Action<GoTweenBaseBehaviour> onTweenCompleted = null)
        {
            StopTween();
            onCompleted = onTweenCompleted;

            PositionData.Initialize(); //Caches From and To

            // Cached endpoints are stored without the anchor offset because every write adds it
            // back. Example: Position (10,0), offset (0,0), FromOffset zero, relative To (0,50)
            // gives CachedFrom (10,0) and CachedTo (10,50).
            if (PositionData.IsTo)
            {
                PositionData.CachedFrom = PositionData.FromOffset + Position - AnchorOffset;
                if (PositionData.IsRelative)
                {
                    PositionData.CachedTo = Position - AnchorOffset + PositionData.To;
                }
                else
                {
                    PositionData.CachedTo = PositionData.To;
                }
            }
            else
            {
                // A "from" tween ends at the current position and starts at From, which is either
                // added to the current position (relative) or used as is, plus FromOffset.
                if (PositionData.IsRelative)
                {
                    PositionData.CachedFrom = PositionData.FromOffset + Position - AnchorOffset +
                                              PositionData.From;
                }
                else
                {
                    PositionData.CachedFrom = PositionData.FromOffset + PositionData.From;
                }
                PositionData.CachedTo = Position - AnchorOffset;
            }
            StartCoroutine("TweenCoroutine");
        }

        public override void ResetTween()
        {
            SetToStart();
        }
    }
}
