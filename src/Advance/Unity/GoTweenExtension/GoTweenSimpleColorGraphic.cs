/*
 * Tweens a UI Graphic's color with a coroutine that samples ColorData each frame and writes the
 * result through GraphicColor, which updates both the Graphic and every listed color component.
 * StartTween stops any running coroutine and stores the completion callback. It then initializes
 * ColorData, fills CachedFrom and CachedTo from one of three modes, and starts the coroutine by
 * its name string. StopTween stops it by the same string, so that string must match the
 * coroutine's method name. The coroutine sets the start value, waits out Delay, samples progress,
 * then forces the end value and invokes the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Advance.Unity.GoTweenExtension
{
    /// <summary>
    /// A tween for a Graphic color.
    /// </summary>
    [RequireComponent(typeof(Graphic))]
    public class GoTweenSimpleColorGraphic : GoTweenBaseBehaviour
    {
        public GoTweenExtendedDataColor ColorData;

        [Header("Affected Graphic")]
        public Graphic MyGraphic;

        [Header("Affected Color Components")]
        public List<AbstractColorUpdateComponent> ColorComponents = new List<AbstractColorUpdateComponent>();

        /// <summary>
        /// Falls back to the Graphic on this object when none is assigned in the Inspector, and
        /// logs an error if there is still none.
        /// </summary>
        protected void Awake()
        {
            if (MyGraphic == null)
            {
                MyGraphic = GetComponent<Graphic>();
            }
            if (MyGraphic == null)
            {
                MyGraphic = GetComponent<Graphic>();
            }
            if (MyGraphic == null)
            {
                Debug.LogError("No renderer found on game object!", gameObject);
            }
        }

        private Color _graphicColor;

        private Action<GoTweenBaseBehaviour> _onTweenCompleted;

        private void SetRendererColor(Color color)
        {
            MyGraphic.color = color;
        }

        private Color GetRendererColor()
        {
            return MyGraphic.color;
        }

        /// <summary>
        /// The getter returns the last value written here, not the Graphic's live color, so the two
        /// differ if anything else changes the Graphic.
        /// </summary>
        public Color GraphicColor
        {
            get { return _graphicColor; }
            set
            {
                _graphicColor = value;
                SetRendererColor(_graphicColor);
                for (int a = 0; a < ColorComponents.Count; a++)
                {
                    // Each component gets the same color after the Graphic, so rich-text or other
                    // color targets stay in step with it.
                    ColorComponents[a].SetColor(_graphicColor);
                }
            }
        }

        public void SetToStart()
        {
            // Samples ColorData at progress 0, so this is only meaningful after StartTween has
            // filled the cached endpoints.
            GraphicColor = ColorData.GetValue(0f, 1f);
        }

        public void SetToEnd()
        {
            GraphicColor = ColorData.GetValue(1f, 1f);
        }

        /// <summary>
        /// Performs the tween over the duration given.
        /// </summary>
        /// <returns></returns>
        private IEnumerator TweenCoroutine()
        {
            SetToStart();

            var t = 0f;
            var total = ColorData.Delay + ColorData.Duration;
            while (t < total)
            {
                if (t > ColorData.Delay)
                {
                    // Progress is the time past the delay as a fraction of Duration, e.g. Delay
                    // 0.5, Duration 2, t 1.5 gives (1.5-0.5)/2 = 0.5. With Duration 0 the loop
                    // ends once t reaches Delay, before this branch can run, so it never divides
                    // by zero.
                    GraphicColor = ColorData.GetValue((t - ColorData.Delay) / ColorData.Duration, 1f);
                }
                t += ColorData.GetDeltaTime();
                yield return null;
            }
            // The last sampled frame usually lands short of progress 1, so the end value is
            // written explicitly.
            SetToEnd();
            if (_onTweenCompleted != null)
            {
                _onTweenCompleted(this);
            }
        }

        public override void StopTween()
        {
            StopCoroutine("TweenCoroutine");
        }

        public override void StartTween(Action<GoTweenBaseBehaviour> onTweenCompleted = null)
        {
            StopTween();
            _onTweenCompleted = onTweenCompleted;

            ColorData.Initialize(); //Caches From and To

            // UseCustom takes both ends from the fields; IsTo runs from the Graphic's live color
            // to To; otherwise it runs from From to the color this component last wrote.
            if(ColorData.UseCustom)
            {
                ColorData.CachedFrom = ColorData.From;
                ColorData.CachedTo = ColorData.To;
            }
            else if (ColorData.IsTo)
            {
                //From is current graphic color
                ColorData.CachedFrom = GetRendererColor();
                ColorData.CachedTo = ColorData.To;
            }
            else
            {
                ColorData.CachedFrom = ColorData.From;
                ColorData.CachedTo = GraphicColor;
            }
            StartCoroutine("TweenCoroutine");
        }

        public override void ResetTween()
        {
            SetToStart();
        }
    }
}
