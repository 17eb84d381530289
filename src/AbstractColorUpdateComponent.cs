/*
 * Base for components that apply a color handed to SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractColorUpdateComponent : MonoBehaviour
{
    public abstract void SetColor(Color color);
}
