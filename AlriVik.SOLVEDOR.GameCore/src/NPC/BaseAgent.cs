/*
 * Declares an empty abstract base class that has only a protected constructor.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC
{
    abstract class BaseAgent
    {
        protected BaseAgent() {}
    }
}
