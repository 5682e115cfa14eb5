using System;
using UnityEngine;

/// <summary>
/// Spawns a monster when button is pressed. Prevents further spawning until said spawned monsters are killed
/// </summary>
public class ButtonReceiverSpawnMonsters : ButtonReceiver
{

    int _pressStage = 0;
    int _enemiesLeftToKill = 0;

    public Room correspondingRoom;
    public SpawnInfo[] spawnInfos;

    public override void OnReceivePressed()
    {
        // Presses are ignored until every monster from the last stage is dead.
        if (_enemiesLeftToKill > 0) // If you still have enemies to kill, return before adding any more
            return;
        foreach (var item in spawnInfos)
        {
            // Each press spawns the entries of the current stage only, then moves to the next; a
            // stage with no entries still advances.
            if (item.stageToSpawnAt == _pressStage)
            {
                GameObject spawned = GameObject.Instantiate(item.enemyToSpawn, item.spawnPos.position, Quaternion.identity);
                LivingBase livingBase = spawned.GetComponent<EnemyBase>();
                livingBase.DeathEvent += _enbase_DeathEvent;

                this._enemiesLeftToKill += 1;
                // The room doors stay closed until the death count reaches zero.
                correspondingRoom.ForceCloseAllDoors();
            }
        }
        _pressStage += 1;

    }

    private void _enbase_DeathEvent()
    {
        _enemiesLeftToKill -= 1;
        if (_enemiesLeftToKill <= 0)
        {
            correspondingRoom.ForceOpenAllDoors();
        }
    }

    public override void OnReceiveReleased()
    {
    }

    [Serializable]
    public struct SpawnInfo
    {
        public Transform spawnPos;
        public GameObject enemyToSpawn;
        public int stageToSpawnAt;
    }
}
