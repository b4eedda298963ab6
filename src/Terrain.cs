/// <summary>
/// Ground types of the map; Unbekannt is a cell with no terrain tile.
/// </summary>
public enum Terrain
{
    Strasse,
    Schnee,
    Gras,
    Unbekannt
}
