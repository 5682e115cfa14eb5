using UnityEngine;

/// <summary>
/// This script is the architype for a new PerkUpgrade Object. Configure the title and the info via
/// a Text-Mesh component!
/// </summary>
public class PerkUpgradeItem : BaseInteract
{
    [Header("Configuration")]
    public TextMesh title;
    public TextMesh desc;

    public int textWrapLength = 16;

    /// <summary>
    /// currentFloor is raised only after GenerateNewDungeon returns, and the on-screen text shows
    /// the new floor.
    /// </summary>
    public override void OnUse()
    {
        base.OnUse();

        GameHandler.instance.GenerateNewDungeon(false);
        GameHandler.instance.currentFloor++;
        GameHandler.instance.onScreenInfos.ShowOnScreenInfo("Overgrown Dungeon", "Floor " + GameHandler.instance.currentFloor, 3);
    }
}
