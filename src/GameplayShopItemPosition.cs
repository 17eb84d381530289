/*
 * Marks a shop slot by pointing at a reference transform.
 */
using UnityEngine;

public class GameplayShopItemPosition : MonoBehaviour
{
    public Transform ReferenceTransform;
}
