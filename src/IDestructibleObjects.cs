using UnityEngine;

/// <summary>
/// Anything the player or a human can hit: it keeps hp and takes damage.
/// </summary>
public interface IDestructibleObjects
{
    int hp { get; set; }

    void BeAttack(int attack);
}
