/*
 * Keeps a UI element selected while the canvas is active. On enable it selects a start or
 * remembered element one frame later, and each frame it restores the last selection if the
 * EventSystem loses it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class StateCanvasManagerBase : MonoBehaviour {

    public bool KeepSelectionOnReenable = false;

    public Selectable OnStartSelectElement;
    GameObject _lastFrameSelectedGO;
    Selectable _lastSelected = null;

    void OnEnable() {
        StartCoroutine(FocusOnSelectable());
    }

    /// <summary>
    /// Resumes on the next frame. Clearing the selection first and calling OnSelect makes the
    /// target show as selected even if it already was; a Toggle start element is also switched on.
    /// </summary>
    IEnumerator FocusOnSelectable() {
        yield return null;
        Selectable target = (KeepSelectionOnReenable && _lastSelected != null) ? _lastSelected : OnStartSelectElement;
        if(target != null) {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(target.gameObject, null);
            target.OnSelect(null);

            if(target == OnStartSelectElement && OnStartSelectElement is Toggle) {
                (OnStartSelectElement as Toggle).isOn = true;
            }
        }
    }

    /// <summary>
    /// Records the selection every frame. When it becomes null, this reselects the last recorded
    /// object, or the start element if there is none, and logs an error on each such frame when
    /// neither exists.
    /// </summary>
    void Update() {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if(current == null) {
            if(_lastFrameSelectedGO == null) {
                if(OnStartSelectElement != null) {
                    _lastFrameSelectedGO = OnStartSelectElement.gameObject;
                }
                else {
                    Debug.LogError("OnStartSelectElement is null");
                }
            }

            if(_lastFrameSelectedGO!=null) {
                EventSystem.current.SetSelectedGameObject(_lastFrameSelectedGO);
                _lastSelected = _lastFrameSelectedGO.GetComponent<Selectable>();
                if(_lastSelected!=null) {
                    _lastSelected.OnSelect(null);
                }
            }
        }
        else {
            _lastFrameSelectedGO = current;
        }
    }

    /// <summary>
    /// Stops a pending focus coroutine and, if KeepSelectionOnReenable is set, remembers the
    /// current selection for the next enable.
    /// </summary>
    void OnDisable() {
        StopAllCoroutines();
        if(KeepSelectionOnReenable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null) {
            _lastSelected = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
        }
    }

}
