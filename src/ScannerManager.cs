/*
 * Finds the TargetInterface scanners below this object and runs them by index, merging their
 * results into one list. Indices follow the order that GetComponentsInChildren returns, and only
 * scanners typed on TargetInterface are found.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScannerManager : MonoBehaviour, IInterfaceInitializable
{
    Scanner<TargetInterface>[] _scanners;
    
    private void OnValidate()
    {
        // Also fills the array in the editor.
        _scanners = GetComponentsInChildren<Scanner<TargetInterface>>();
    }

    public void Cache(TargetInterface ownerInterface)
    {
        _scanners = GetComponentsInChildren<Scanner<TargetInterface>>();
    }

    public Scanner<TargetInterface> GetScannerAt(int scannerIndex)
    {
        if (_scanners == null || scannerIndex >= _scanners.Length)
        {
            return null;
        }

        return _scanners[scannerIndex];
    }

    /// <summary>
    /// Results are concatenated, so a target seen by two scanners, or by an index given twice, can
    /// appear twice.
    /// </summary>
    public List<TargetInterface> Scan(params int[] o)
    {
        List<TargetInterface> result = new List<TargetInterface>();

        for (int i = 0; i < o.Length; i++)
        {
            result.AddRange(Scan(o[i]));
        }

        return result;
    }

    public List<TargetInterface> Scan(int scannerIndex)
    {
        // Before Cache runs there is nothing to scan, so an empty list is returned with a warning.
        if (_scanners == null)
        {
            Debug.LogWarning("Asking for scan before OnEnable?!", this);
            return new List<TargetInterface>();
        }

        // An out-of-range index gives null rather than an empty list.
        if (scannerIndex < 0 || scannerIndex >= _scanners.Length)
        {
            return null;
        }

        return _scanners[scannerIndex].Scan();
    }

    public void OnSetup()
    {
    }


    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    public void OnReset()
    {
    }
}
