// Stand-in for the More Effective Coroutines package: its namespace only, which Woman.cs imports and does not use.
namespace MEC
{
    public static class Timing { }
}
