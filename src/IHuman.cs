using UnityEngine;

/// <summary>
/// What Human reads from each member of the household: its eye and where it lies down to sleep.
/// </summary>
public interface IHuman
{
    GameObject eye { get; set; }
    Transform bedPos { get; set; }
    Transform sleepPos { get; set; }
}
