using UnityEngine;

[System.Serializable]
public class RoomInfo
{
    public string name;//name of room
    /// <summary>
    /// Minimum and maximum count of rooms generated from this type.
    /// </summary>
    public int minAmount;//min amount of rooms of this type
    public int maxAmount;//max amount of rooms of this type
    /// <summary>
    /// Chance from 0 to 1 that this type appears.
    /// </summary>
    [Range(0f,1f)]
    public float probabilityToAppear = 1f;//probability of appearing in generation
    public GameObject[] rooms;//list of room prefabs for this type
}
