/*
 * Tweens an Image's fillAmount with a coroutine that samples FillData each frame and writes it
 * through FillAmount. StartTween stops any running coroutine and stores the callback. It then
 * initializes FillData, picks the cached endpoints, and starts the coroutine by its name string.
 * StopTween stops the coroutine by that same string. The coroutine sets the start value, waits out
 * Delay, samples progress, then forces the end value and invokes the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Advance.Unity.GoTweenExtension
{
    /// <summary>
    /// A tween for a Image fill amount
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class GoTweenSimpleFillImage : GoTweenBaseBehaviour
    {
        public GoTweenExtendedDataFloatProperty FillData;

        [Header("Affected Image")]
        public Image MyImage;

        /// <summary>
        /// Uses the Image on this object when none is assigned, and logs an error if still none is
        /// found.
        /// </summary>
        protected void Awake()
        {
            if (MyImage == null)
            {
                MyImage = GetComponent<Image>();
            }
            if (MyImage == null)
            {
                MyImage = GetComponent<Image>();
            }
            if (MyImage == null)
            {
                Debug.LogError("No renderer found on game object!", gameObject);
            }
        }

        private float _fillAmount;

        private Action<GoTweenBaseBehaviour> _onTweenCompleted;

        private void SetFillAmount(float fill)
        {
            MyImage.fillAmount = fill;
        }

        /// <summary>
        /// Reads the Image's live fillAmount, which serves as the start point of a "to" tween.
        /// </summary>
        private float GetRendererColor()
        {
            return MyImage.fillAmount;
        }

        public float FillAmount
        {
            // Returns the last value written here rather than the Image's live fillAmount.
            get { return _fillAmount; }
            set
            {
                _fillAmount = value;
                SetFillAmount(_fillAmount);
            }
        }

        public void SetToStart()
        {
            FillAmount = FillData.GetValue(0f, 1f);
        }

        public void SetToEnd()
        {
            FillAmount = FillData.GetValue(1f, 1f);
        }

        /// <summary>
        /// Performs the tween over the duration given.
        /// </summary>
        /// <returns></returns>
        private IEnumerator TweenCoroutine()
        {
            SetToStart();

            var t = 0f;
            var total = FillData.Delay + FillData.Duration;
            while (t < total)
            {
                if (t > FillData.Delay)
                {
                    // Example: Delay 0, Duration 1, t 0.25 samples progress 0.25. With Duration 0
                    // this branch is never reached, because t cannot exceed Delay while still
                    // below the total.
                    FillAmount = FillData.GetValue((t - FillData.Delay)/FillData.Duration, 1f);
                }
                t += FillData.GetDeltaTime();
                yield return null;
            }
            // Snaps to progress 1, since the final frame usually stops short of it.
            SetToEnd();
            if (_onTweenCompleted != null) _onTweenCompleted(this);
        }

        public override void StopTween()
        {
            StopCoroutine("TweenCoroutine");
        }

        /// <summary>
        /// Lets the tween be started from the component's Inspector context menu.
        /// </summary>
        [ContextMenu("Start Tween")]
        public override void StartTween(Action<GoTweenBaseBehaviour> onTweenCompleted = null)
        {
            StopTween();

            _onTweenCompleted = onTweenCompleted;
            FillData.Initialize(); //Caches From and To

            if (FillData.IsTo)
            {
                // A "to" tween runs from the Image's current fill up to To.
                FillData.CachedFrom = GetRendererColor();
                FillData.CachedTo = FillData.To;
            }
            else
            {
                FillData.CachedFrom = FillData.From;
                // The end point is the fill this component last wrote, not the Image's live value.
                FillData.CachedTo = FillAmount;
            }
            StartCoroutine("TweenCoroutine");
        }

        public override void ResetTween()
        {
            SetToStart();
        }
    }
}
