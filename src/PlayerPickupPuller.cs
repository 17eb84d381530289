/*
 * Moves a pickup toward a player and fires its effect on contact. A collider tagged
 * PlayerPickupTrigger either becomes the target at once or, with the raycast check on, is queued.
 * FixedUpdate then looks through the queue for an entry with a clear line whose StatEntity can
 * still use the buff, and shows a rate-limited message for entries that cannot. Once a target is
 * set, velocity is pushed toward it each physics step. Touching any collider under the target's
 * PlayerInterface hands that collider to Trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvaren.Systems.TriggerEffect;
using Belvaren.Systems;
using StatSystem;


[RequireComponent(typeof(CircleCollider2D))]
public class PlayerPickupPuller : MonoBehaviour {
    private Rigidbody2D _rigidbody;
    public bool UseRaycastCheckForTarget;
    public LayerMask BlockingRaycastMask;
    // Required
    [Header("Check")]
    public OnTrigger2DTrigger Trigger;
    public PickupBuffSetup BuffSetup;

    // Runtime
    [Header("Runtime")]
    public Transform Target;
    private Transform _myTransform;
    [Header("Movement")]
    public float PullAcceleration = 8;
    public float MinPullAcceleration = 5;
    [Header("On Target Acquired")]
    public float LinearDrag = 7;
    // colliders entered and have not found a target
    public List<Collider2D> CollidersEntered = new List<Collider2D>();
    /// <summary>
    /// Seconds between repeated full messages for the same queued collider.
    /// </summary>
    public float SpawnMessageTimeout = 3.0f;
    /// <summary>
    /// Parallel to CollidersEntered, index for index: when the full message was last shown for that
    /// collider. Entries start at 0, so the first failed check shows the message once Time.time
    /// exceeds SpawnMessageTimeout.
    /// </summary>
    public List<float> CollidersSpawnedMessageTime = new List<float>();

    /// <summary>
    /// The target is cleared on enable, so a re-enabled puller starts searching again.
    /// </summary>
    private void OnEnable() {
        this.Target = null;
        this._myTransform = transform;
        this._rigidbody = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Both lists are cleared together to keep them aligned.
    /// </summary>
    private void OnDisable() {
        this.CollidersEntered.Clear();
        this.CollidersSpawnedMessageTime.Clear();
    }

    private void FixedUpdate() {
        if (this.Target != null) {
            if (this.Target.gameObject.activeInHierarchy) {
                Vector2 disp = this.Target.position - this.transform.position;
                // Each step adds a fixed MinPullAcceleration along the direction plus
                // PullAcceleration scaled by distance and time step. Example: target 2 units away
                // with a 0.02 step adds 5 + 8 × 2 × 0.02 = 5.32 toward it.
                this._rigidbody.velocity += (this.MinPullAcceleration * disp.normalized) + (this.PullAcceleration * disp * Time.deltaTime);
            }
            else {
                // A deactivated target is dropped, which sends the puller back to searching.
                this.Target = null;
            }
        }
        else {
            // THIS IS DONE TO FIX THAT EDGE CASE WHERE DO NOT ACQUIRE THE TARGET NOT WORKING!!
            int count = this.CollidersEntered.Count;
            if (count > 0 && UseRaycastCheckForTarget) {
                // Trigger colliders are left out of the blocking raycast; since this is a global
                // physics setting, the old value is restored after the loop.
                bool prevQueryHitTriggers = Physics2D.queriesHitTriggers;
                Physics2D.queriesHitTriggers = false;

                // Try and acquire
                for (int i = count - 1; i >= 0; i--) {
                    // The loop runs backwards so entries can be removed in place; the newest
                    // acceptable collider wins and ends the scan.
                    Collider2D releventCollider = this.CollidersEntered[i];
                    // DUMB Unity behavior, the reference can still be accurate when destroyed (==null fails to evaluate, but the reference can still be non-null...)
                    if (releventCollider == null || !releventCollider.gameObject.activeInHierarchy) {
                        this.CollidersEntered.RemoveAt(i);
                        this.CollidersSpawnedMessageTime.RemoveAt(i);
                    }
                    else {
                        Vector2 disp = (Vector2)releventCollider.transform.position - this._rigidbody.position;
                        RaycastHit2D hit = Physics2D.Raycast(this._rigidbody.position, disp, disp.magnitude, this.BlockingRaycastMask);
                        // A collider is considered only when nothing on BlockingRaycastMask lies
                        // between it and the pickup.
                        if (!hit) {
                            StatEntity statEntity = releventCollider.GetComponentInParent<StatEntity>();
                            if (statEntity != null) {
                                if (this.CheckBuff(statEntity)) {
                                    this.SetTarget(releventCollider.transform);
                                    break;
                                }
                                else {
                                    // Limits the full message and sound to one per
                                    // SpawnMessageTimeout for each queued collider.
                                    if (Time.time - this.CollidersSpawnedMessageTime[i] > this.SpawnMessageTimeout) {
                                        EntityInterface entityInterface = statEntity.GetComponentInParent<EntityInterface>();
                                        WorldSpaceFloatingTextManager.Instance.SpawnText(entityInterface.ObjectTransform, true, StatTypeConsumabilityMap.Instance.GetStatFullMessage(this.BuffSetup.BuffToApply.Data.StatType));
                                        AudioUIDataManager.Instance.CannotPickupFull.PlayClip(this._myTransform.position);

                                        this.CollidersSpawnedMessageTime[i] = Time.time;
                                    }
                                }
                            }
                            else {
                                Debug.LogError("Checking buff for non-statentity object in colliders entered " + releventCollider.gameObject.name, releventCollider);
                            }
                        }
                    }
                }

                Physics2D.queriesHitTriggers = prevQueryHitTriggers;
            }
        }
    }
    /// <summary>
    /// With no BuffSetup, any stat entity is accepted; with one, CheckApplication decides.
    /// </summary>
    private bool CheckBuff(StatEntity entity) {
        if (entity == null) {
            return false;
        }
        else if (this.BuffSetup == null) {
            return true;
        }
        return this.BuffSetup.CheckApplication(entity);
    }

    public void SetTarget(Transform target) {
        this.Target = target;

        // Drag is set to LinearDrag when a target is taken, which damps the built-up pull
        // velocity.
        if (this._rigidbody.drag != this.LinearDrag) {
            this._rigidbody.drag = this.LinearDrag;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        if (this.Target == null && collider.CompareTag("PlayerPickupTrigger")) {
            if (!UseRaycastCheckForTarget) {
                this.SetTarget(collider.transform);
            }
            else {
                // A collider already queued is not added twice; a new entry starts with time 0.
                if (!this.CollidersEntered.Contains(collider)) {
                    this.CollidersEntered.Add(collider);
                    this.CollidersSpawnedMessageTime.Add(0);
                }
            }
        }
        else if (this.Target != null && this.Target.GetComponentInParent<PlayerInterface>() == collider.GetComponentInParent<PlayerInterface>() && this.Trigger != null) {
            // After the target is set, entering any collider under the same PlayerInterface as the
            // target fires the trigger effect.
            this.Trigger.Trigger(collider.gameObject);
        }
    }

    private void OnTriggerExit2D(Collider2D collider) {
        // Leaving removes the collider from the queue only while still searching; once a target is
        // set, the lists are left alone.
        if (UseRaycastCheckForTarget && this.Target == null && collider.CompareTag("PlayerPickupTrigger")) {
            int index = this.CollidersEntered.IndexOf(collider);
            if (index >= 0) {
                this.CollidersEntered.RemoveAt(index);
                this.CollidersSpawnedMessageTime.RemoveAt(index);
            }
        }
    }
}
