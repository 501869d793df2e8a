/// <summary>
/// Holds what the attack buttons chose, for the hand to read: 0 kick, 1 hit, 2 slam, 3 throw.
/// </summary>
public static class Shared
{
    public static float Attacktype;
}
