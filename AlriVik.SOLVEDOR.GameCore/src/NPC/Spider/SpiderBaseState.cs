/*
 * Base and null states for a spider agent: each state keeps the agent it was built with and
 * provides Enter, Execute and Exit hooks.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    internal abstract class SpiderBaseState
    {
        protected SpiderAgent agent;

        public abstract void Enter();
        public abstract void Execute();
        public abstract void Exit();

        public SpiderBaseState(SpiderAgent agent)
        {
            this.agent = agent;
        }
    }

    internal class SpiderNullState : SpiderBaseState
    {
        public SpiderNullState(SpiderAgent agent)
            : base(agent)
        { }

        /// <summary>
        /// Entering the null state stops locomotion by setting the movement method to None; Execute
        /// and Exit then do nothing.
        /// </summary>
        public override void Enter()
        {
            agent.MovementMethod = SpiderAgent.LocomotionType.None;
        }

        public override void Execute()
        { }

        public override void Exit()
        { }
    }
}
