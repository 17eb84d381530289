/*
 * Keeps a particle system's box shape sized to its transform's lossy scale. The scale is checked
 * on enable and in every LateUpdate, and the shape is rewritten only when the scale changes. Each
 * axis is DefaultShapeScale times LocalShapeFactors times the lossy scale, except that a factor of
 * zero or less keeps the default.
 */
using Belvaren.Systems;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemShapeByScale : MonoBehaviour {
   [Header("EditTime")]
   public ParticleSystem MyParticleSystem;

   public Transform MyTransform;

   public Vector3 DefaultShapeScale = new Vector3(1f, 1f, 1f);

   [Header("If 0, keeps default shape scale")]
   public Vector3 LocalShapeFactors = Vector3.one;

   [Header("Runtime")]
   public Vector3 LastLossyScale = Vector3.zero;

   /// <summary>
   /// Reset, run by the editor, fills both references from this GameObject.
   /// </summary>
   private void Reset() {
      MyParticleSystem = GetComponent<ParticleSystem>();
      MyTransform      = transform;
   }

   void OnEnable() {
      CheckScale();
   }

   private void LateUpdate() {
      CheckScale();
   }

   void CheckScale() {
      var currentScale = MyTransform.lossyScale;
      if (currentScale != LastLossyScale) {
         LastLossyScale = currentScale;

         // For example, default (1, 1, 1), factors (1, 1, 0) and scale (2, 3, 4) give a box of (2,
         // 3, 1).
         var shapeScale = DefaultShapeScale;
         if (LocalShapeFactors.x > 0f) {
            shapeScale.x *= LocalShapeFactors.x * currentScale.x;
         }

         if (LocalShapeFactors.y > 0f) {
            shapeScale.y *= LocalShapeFactors.y * currentScale.y;
         }

         if (LocalShapeFactors.z > 0f) {
            shapeScale.z *= LocalShapeFactors.z * currentScale.z;
         }

         var particleShape = MyParticleSystem.shape;
         particleShape.box = shapeScale;
      }
   }
}
