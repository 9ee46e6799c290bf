using UnityEngine;

/// <summary>
/// A human's weapon, which hurts only while use is on.
/// </summary>
public interface IHumanWeapon
{
    bool use { get; set; }
}
