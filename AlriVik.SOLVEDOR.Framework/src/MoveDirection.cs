namespace AlriVik.SOLVEDOR.Framework
{
    /// <summary>
    /// How much to move forward and to the right, each relative to the mover's own orientation.
    /// </summary>
    public struct MoveDirection
    {
        public float Forward;
        public float Right;

        public MoveDirection(float forward, float right)
        {
            Forward = forward;
            Right = right;
        }
    }
}
