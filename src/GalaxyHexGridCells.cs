/*
 * Non-generic GalaxyHexGrid of GalaxyHexCell, adding no members of its own.
 */
using System;

[Serializable]
public class GalaxyHexGridCells : GalaxyHexGrid<GalaxyHexCell>
{
}
