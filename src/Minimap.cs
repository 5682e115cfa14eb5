using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the current dungeon's map, one pixel a cell, into a texture shown on an image.
/// </summary>
public class Minimap : MonoBehaviour
{
    public RawImage mapImage;

    public void CreateMinimap()
    {
        int[,] map = GameHandler.instance.worldGenerator.GetMap();
        Texture2D texture = new Texture2D(map.GetLength(0), map.GetLength(1));
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int z = 0; z < map.GetLength(1); z++)
            {
                texture.SetPixel(x, z, GetColor(map[x, z]));
            }
        }
        texture.Apply();

        mapImage.texture = texture;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Rooms, doors and corridors are drawn; secret spots and empty cells stay transparent.
    /// </summary>
    Color GetColor(int mapValue)
    {
        switch (mapValue)
        {
            case WorldGenerator.MAP_ID_ROOM:
                return Color.white;
            case WorldGenerator.MAP_ID_DOOR:
                return Color.yellow;
            case WorldGenerator.MAP_ID_CORRIDOR_3:
            case WorldGenerator.MAP_ID_CORRIDOR_2:
            case WorldGenerator.MAP_ID_CORRIDOR_TRAP:
                return Color.gray;
            default:
                return Color.clear;
        }
    }
}
