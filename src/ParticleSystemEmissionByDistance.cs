/*
 * Emits particles in proportion to the distance the transform moves, checked each LateUpdate. An
 * optional curve scales the rate over the system's normalized playback time. Fractional particles
 * carry over in _remainder, so slow movement still emits across several frames.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemEmissionByDistance : MonoBehaviour {
   public float EmitByDistance;
   public bool           UseCurve;
   public AnimationCurve Curve;
   
   private float     _remainder;
   
   private Vector3   lastPosition;
   private Transform _myTransform;
   private ParticleSystem _ps;

   void OnEnable() {
      if (_ps == null) {
         _ps = GetComponent<ParticleSystem>();
      }
      
      _myTransform      = transform;
      // Resetting the last position on enable keeps movement that happened while disabled from
      // causing a burst.
      lastPosition      = _myTransform.position;
      _remainder        = 0f;
   }

   void LateUpdate() {
      Vector3 newPosition = _myTransform.position;
      if (newPosition != lastPosition) {
         float distance = (lastPosition - newPosition).magnitude;
         lastPosition = newPosition;

         float emitByDistance = EmitByDistance;
         if (UseCurve) {
            float normalizedTime = _ps.time / _ps.main.duration;

            if (_ps.main.loop) {
               normalizedTime = Mathf.Repeat(normalizedTime, 1f); // curve is evaluated between 0-1 anyway, but makes behavior clearer
            }
            
            emitByDistance *= Curve.Evaluate(normalizedTime);
         }
         
         // Emit
         float acc = _remainder + distance * emitByDistance;

         // With EmitByDistance 2, a move of 0.8 and a remainder of 0.5, acc is 2.1, so 2 particles
         // are emitted and 0.1 is kept.
         int emitNow = Mathf.FloorToInt(acc);
         _remainder = acc - emitNow;

         _ps.Emit(emitNow);
      }
   }
}
