/*
 * When triggered, finds a collider within ScanRadius on ScanLayerMask and stores its transform in
 * the linked behavior tree's named shared transform variable.
 */
using BehaviorDesigner.Runtime;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class EntityBehaviourGuardLocationScanner : AbstractEffect {
    [Header("Edit Time")] public EntityBehaviorTree EntityBDTree;
    public Transform MyTransform;
    public LayerMask ScanLayerMask;
    public float ScanRadius = 10f;
    public string ScanVariableName = "GuardLocation";

    private void Reset() {
        MyTransform = transform;
    }

    private void OnDrawGizmosSelected() {
        GizmoUtilities.DrawCircle(transform.position, ScanRadius, Color.yellow);
    }

    public override void Trigger(GameObject gameObject) {
        Scan();
    }

    public void Scan() {
        // MyTransform falls back to this object's transform, as Reset sets it in the editor.
        if (MyTransform == null) {
            MyTransform = transform;
        }

        // Trigger colliders are included for this query only; the previous global setting is
        // restored right after.
        bool previousQuerySettings = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = true;
        Collider2D x = Physics2D.OverlapCircle(MyTransform.position, ScanRadius, ScanLayerMask);
        Physics2D.queriesHitTriggers = previousQuerySettings;

        // When nothing is found, the variable keeps its previous value.
        if (x != null) {
            SharedVariable variable = this.EntityBDTree.GetVariable(this.ScanVariableName);
            if (variable == null) {
                Debug.LogError("Invalid variable name for linked BD \"" + this.ScanVariableName + "\"", gameObject);
                return;
            }

            ((SharedTransform)variable).SetValue(x.transform);
        }
    }
}
