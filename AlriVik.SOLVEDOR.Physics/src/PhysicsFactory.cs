using AlriVik.SOLVEDOR.Physics.Internal;

namespace AlriVik.SOLVEDOR.Physics
{
    /// <summary>
    /// The only public way to get an engine, because PhysicsEngine is internal.
    /// </summary>
    public static class PhysicsFactory
    {
        /// <summary>
        /// Creates a new Physics Engine
        /// </summary>
        /// <returns>a new instance of a Physics Engine</returns>
        public static IPhysicsEngine CreateEngine()
        {
            // Each call builds a separate engine; none is cached or shared.
            return new PhysicsEngine();
        }
    }
}
