/*
 * When a player-tagged collider enters the trigger, waits half a second, then plays a sound,
 * clears the inventory, generates a new dungeon and shows the floor title.
 */
using UnityEngine;
using UnityEngine.AI;

public class InteractGenerateDungeon : MonoBehaviour
{
    [HideInInspector]
    public bool generationStarted;
    public AudioClip generateSound;

    private void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag) || generationStarted) {
            return;
        }

        Debug.Log("GENERATION STARTED FOR DUNGEON!");
        // The 0.5 s delay runs StartGeneration once; further entries are ignored until it has run.
        generationStarted = true;
        Invoke("StartGeneration", 0.5f);
    }

    void StartGeneration()
    {
        // Clearing the flag here lets a later entry start another generation.
        generationStarted = false;
        AudioManager.instance.PlayOneShotAt(transform.position, 1.0f, 1.0f, 1.0f, generateSound, 10, 12);

        GameHandler.instance.inventory.ClearInventory();
        GameHandler.instance.GenerateNewDungeon(true); // true since progress
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo("Overgrown Dungeon", "Floor 1", 3.0f);
    }
}
