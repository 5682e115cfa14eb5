// The start of the game: builds the scene as Unity would load it and runs the frame loop, printing the game's log.
// Arguments: the seconds to run (3 by default); --generate also walks the player into the dungeon portal.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    static int Main(string[] args)
    {
        string seconds = args.FirstOrDefault(a => !a.StartsWith("--"));
        float run = seconds != null ? float.Parse(seconds, CultureInfo.InvariantCulture) : 3f;

        GameHandler game = Scene.Build();
        EngineLoop.RunSeconds(run);
        if (args.Contains("--generate"))
        {
            Vector3 step = Scene.generateDungeon.transform.position - Scene.headset.position;
            Scene.cameraRig.position += new Vector3(step.x, 0, step.z);
            EngineLoop.RunSeconds(run);
        }

        Debug.Log("Rig at " + game.cameraRig.position + ", headset at " + game.playerHeadset.position
            + ", health " + game.playerLiving.health + "/" + game.playerLiving.maxHealth
            + ", floor " + game.currentFloor + ", errors " + Debug.errorCount);
        return Debug.errorCount > 0 ? 1 : 0;
    }
}
