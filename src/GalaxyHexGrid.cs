/*
 * A grid keeps its elements in a serialized list plus a dictionary keyed by Id for lookup. Unity
 * does not serialize Dictionary, so after loading, BuildData must rebuild the index from Cells
 * before HasCell or GetCell give correct answers. AddCell keeps both collections in step.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GalaxyHexGrid<T> where T : GalaxyHexCellBase
{
    public List<T>                    Cells           = new List<T>();
    public Dictionary<Point2Int, T>  CellsDictionary = new Dictionary<Point2Int, T>();

    public void ClearData()
    {
        if (CellsDictionary != null)
        {
            CellsDictionary.Clear();
        }
        else
        {
            CellsDictionary = new Dictionary<Point2Int, T>();
        }

        Cells.Clear();
    }

    public void BuildData()
    {
        CellsDictionary = new Dictionary<Point2Int, T>();

        for (int i = 0; i < Cells.Count; i++)
        {
            T cell = Cells[i];
            // A duplicate Id stays in Cells, but only its first occurrence is indexed.
            if (HasCell(cell.Id))
            {
                UnityEngine.Debug.LogError("Cell with id " + cell.Id + " already present");
            }
            else
            {
                CellsDictionary.Add(cell.Id, cell);
            }
        }
    }

    public bool HasCell(Point2Int cellID)
    {
        return CellsDictionary.ContainsKey(cellID);
    }

    public void AddCell(T cell)
    {
        if (HasCell(cell.Id))
        {
            UnityEngine.Debug.LogError("Cell with id " + cell.Id + " already present");
            return;
        }
        Cells.Add(cell);
        CellsDictionary.Add(cell.Id, cell);
    }

    public T GetCell(Point2Int id)
    {
        if (HasCell(id))
        {
            return CellsDictionary[id];
        }

        // A missing id logs an error and returns null, so callers must check the result.
        UnityEngine.Debug.LogError("No Cell at requested coordinates " + id);
        return null;
    }
}
