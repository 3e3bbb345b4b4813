namespace BLM21.Enumerable
{
    /// <summary>
    /// Directional-pad codes passed to Pad(int): 0 left, 1 up, 2 right, 3 down.
    /// </summary>
    public enum Directions
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
    }
}
