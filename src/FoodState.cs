/// <summary>
/// A food is whole, then half eaten, then finished.
/// </summary>
public enum FoodState
{
    Whole,
    BeenEaten,
    Finish
}
