/*
 * Serializable pairing of a decorator situation index with a 2D position.
 */
using System;
using UnityEngine;

[Serializable]
public class CellDecoratorData
{
    public int DecoratorSituationIndex;
    public Vector2 Position;
}
