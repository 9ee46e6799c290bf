/// <summary>
/// Whose blood the mosquito sucks; the order is the slot order of PlayerManager.staSmokingTime.
/// </summary>
public enum BloodType
{
    Girl,
    Woman,
    Man,
    Expert
}
