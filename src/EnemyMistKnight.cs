/*
 * An enemy type that adds nothing to EnemyBase's behaviour.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyMistKnight : EnemyBase
{
}
