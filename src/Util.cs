using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Eine Sammlung an Methoden, die oft verwendet werden.
/// </summary>
public class Util
{
    public static bool IsPlayerTag(string tag)
    {
        return tag == "PlayerCollisionObject";
    }

    public static bool IsInvTouchTag(string tag)
    {
        return tag == "InventoryToucher";
    }

    public static Vector3 ToVector(float scale)
    {
        return Vector3.one * scale;
    }

    /// <summary>
    /// In-place Fisher–Yates. k is drawn from [0, n) before n shrinks, so an element may swap with
    /// itself. Arrays of length 0 or 1 stay unchanged. The same seeded rng gives the same order.
    /// </summary>
    public static void Shuffle<T>(System.Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

    /// <summary>
    /// Repeats a Function
    /// </summary>
    /// <param name="count"></param>
    /// <param name="action"></param>
    public static void Repeat(int count, Action action)
    {
        // A count of zero or less runs nothing.
        for (int i = 0; i < count; i++)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// Finds all enemies and gives you an array
    /// </summary>
    /// <param name="onlyAlive"></param>
    /// <returns></returns>
    public static EnemyBase[] GetAllEnemies(bool onlyAlive = true)
    {
        List<EnemyBase> enemies = new List<EnemyBase>();

        // Only active objects tagged "Enemy" that carry an EnemyBase are found.
        foreach (GameObject entity in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            EnemyBase live = entity.GetComponent<EnemyBase>();
            if (live != null)
            {
                // With onlyAlive, health of zero or below is excluded.
                if (!onlyAlive || live.health > 0)
                {
                    enemies.Add(live);
                }
            }
        }

        return enemies.ToArray();
    }

    /// <summary>
    /// Creates a wrapped String for 3d Text
    /// </summary>
    /// <param name="length"></param>
    /// <param name="txt"></param>
    /// <returns></returns>
    public static string CreateWrappedString(int length, string txt)
    {
        // Each word counts its length plus one space. The break comes after the word that passes
        // the limit, so lines can run over and long words are never split. For example, with
        // length 8, "one two three four" becomes "one two three\nfour ".
        int strLength = 0;

        string[] words = txt.Split(' ');

        string str = "";
        foreach (string word in words)
        {
            str += word;

            strLength += word.Length + 1;
            if (strLength > length)
            {
                strLength = 0;
                str += "\n";
            }
            else
            {
                str += " ";
            }
        }

        return str;
    }

    /// <summary>
    /// Finds all Rooms and gives you an array
    /// </summary>
    /// <returns></returns>
    public static GameObject[] GetAllRooms()
    {
        return GameObject.FindGameObjectsWithTag("RoomBounds");
    }

    /// <summary>
    /// Finds all RoomComponents (chests, crates, jars, perkorbs, merchants, npcs) and gives you an array
    /// </summary>
    /// <returns></returns>
    public static GameObject[] GetAllRoomComponents()
    {
        return GameObject.FindGameObjectsWithTag("RoomComponent");
    }

    public static bool IsValid(float chance)
    {
        // A chance of zero or below never passes, and a chance above 1 always passes.
        return UnityEngine.Random.Range(0.0f, 1.0f) < chance;
    }

    public static Vector3 RandVector(float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        // Float Random.Range includes both ends of each range.
        return new Vector3(UnityEngine.Random.Range(xMin, xMax),
            UnityEngine.Random.Range(yMin, yMax),
            UnityEngine.Random.Range(zMin, zMax));
    }

    /// <summary>
    /// Gets a weighted item from items[] <c>itemList</c> depending on their <c>ItemBase.spawnProbability</c>
    /// </summary>
    /// <param name="itemList"></param>
    /// <returns></returns>
    public static ItemBase GetWeightedItemFromList(ItemBase[] itemList)
    {
        if (itemList == null) { return null; }
        if (itemList.Length == 0) { return null; }

        ItemBase selected = null;
        // Picks an item uniformly, then keeps it with its spawnProbability, trying up to 100
        // times. Returns null if every try fails, for example when all probabilities are 0.
        for (int z = 0; selected == null && z < 100; z++)
        {
            int r = UnityEngine.Random.Range(0, itemList.Length);

            if (IsValid(itemList[r].spawnProbability))
                selected = itemList[r];
        }

        return selected;
    }
}
