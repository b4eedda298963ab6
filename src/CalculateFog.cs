using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fog per whole-number cell on the "Fog" object: full fog where no light falls; a cleared cell fogs up again over
/// fogReturnSeconds.
/// </summary>
public class CalculateFog : MonoBehaviour
{
    public float maxFog = 1;
    public float fogReturnSeconds = 3;

    private Dictionary<(int, int), float> gelichtet = new Dictionary<(int, int), float>();

    private void Update()
    {
        foreach ((int, int) zelle in gelichtet.Keys.ToList())
        {
            gelichtet[zelle] += maxFog / fogReturnSeconds * Time.deltaTime;
            if (gelichtet[zelle] >= maxFog)
                gelichtet.Remove(zelle);
        }
    }

    /// <summary>
    /// Clears the fog in every cell within radius of (x, y).
    /// </summary>
    public void createLightCircle(int radius, int x, int y)
    {
        for (int dx = -radius; dx <= radius; dx++)
        {
            for (int dy = -radius; dy <= radius; dy++)
            {
                if (dx * dx + dy * dy <= radius * radius)
                    gelichtet[(x + dx, y + dy)] = 0;
            }
        }
    }

    /// <summary>
    /// The fog in the cell under (x, y), cut to whole numbers as the lights are.
    /// </summary>
    public float GetFogValue(float x, float y)
    {
        return gelichtet.GetValueOrDefault(((int)x, (int)y), maxFog);
    }
}
