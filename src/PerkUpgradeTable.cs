/*
 * Activates this object and, eleven seconds later, moves the game to the next dungeon floor and
 * announces it on screen.
 */
using UnityEngine;

[System.Obsolete("Perks sind jetzt items")]
public class PerkUpgradeTable : MonoBehaviour
{
    [Header("Configuration")]
    public Transform[] upgradeSlots;
    public GameObject perkUpgrade;

    [ContextMenu("Spawn Upgrade")]
    public void SpawnUpgrades()
    {
        gameObject.SetActive(true);

        // The method is looked up by its name string, so renaming NextFloor silently stops the
        // floor change.
        Invoke("NextFloor", 11);
    }

    void NextFloor()
    {
        GameHandler.instance.GenerateNewDungeon(false);
        // The floor is incremented after generation, so the on-screen text shows the new floor
        // number.
        GameHandler.instance.currentFloor++;
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo("Overgrown Dungeon", "Floor " + GameHandler.instance.currentFloor, 3);
    }
}
