/*
 * Selects which button InputService reads; unknown values read as Middle.
 */
namespace AlriVik.SOLVEDOR.Framework.Input
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle
    }
}
