/*
 * Holds one width and height pair, both zero by default.
 */
using UnityEngine;

public class ResolutionInfo 
{
    public int width = 0;
    public int height = 0;
}
