/*
 * Four directions with the default values 0 to 3, Up through Left.
 */
namespace SolveTec
{
    public enum Direction
    {
        Up,
        Down,
        Right,
        Left
    }
}
