/*
 * Base asset type whose subclasses each return a GameObject on request.
 */
using UnityEngine;

public abstract class AbstractGameObjectTable : ScriptableObject 
{
	public abstract GameObject GetGameObject ();

}
