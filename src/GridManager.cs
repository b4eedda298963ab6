using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Sits on the "Grid" object and holds one tilemap per terrain type.
/// </summary>
public class GridManager : MonoBehaviour
{
    public Tilemap strasse, schnee, gras;

    /// <summary>
    /// The terrain whose tilemap has a tile in the cell under the position, else Unbekannt.
    /// </summary>
    public Terrain GetTerrain(Vector3 position)
    {
        if (strasse.HasTile(strasse.WorldToCell(position)))
            return Terrain.Strasse;
        if (schnee.HasTile(schnee.WorldToCell(position)))
            return Terrain.Schnee;
        if (gras.HasTile(gras.WorldToCell(position)))
            return Terrain.Gras;
        return Terrain.Unbekannt;
    }
}
