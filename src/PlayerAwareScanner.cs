/*
 * Ignores triggers and reports every active player that has an interface, rebuilding the list on
 * each Scan.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAwareScanner : Scanner<TargetInterface>
{
    public override List<TargetInterface> Scan()
    {
        sm.Clear();

        // With no player manager, the scan comes back empty.
        if (PlayerReferenceManager.RawInstance != null)
            PlayerReferenceManager.RawInstance.ForeachActivePlayer((pdata) =>
                {
                    var player = pdata.SessionData.Interface;

                    if (player != null)
                    {
                        sm.Add(player);
                    }
                }
            );

        return sm.ToList();
    }
}
