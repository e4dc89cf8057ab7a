/*
 * Wander behaviour for a spider. On entry it seeks a random point up to 10 units off on each axis.
 * Each frame it jitters that target by up to ±10 per axis and pulls it back to exactly 10 units
 * from the spider, so the heading drifts at random. Exit sets movement to None.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    class SpiderWanderState : SpiderBaseState
    {
        float wanderRadius = 10f;
        float wanderJitter = 10f;
        static Random rand = new Random();
        public SpiderWanderState(SpiderAgent agent)
            : base(agent)
        {
        }

        public override void Enter()
        {
            agent.MovementMethod = SpiderAgent.LocomotionType.Seek;
            agent.TargetPosition = agent.Spider.Position + new Vector3(RandomClamped(), RandomClamped(), RandomClamped());
        }

        private float RandomClamped()
        {
            // Maps NextDouble's [0, 1) range to [-1, 1) and scales it by wanderJitter, which gives
            // [-10, 10).
            return (wanderJitter * (((float)rand.NextDouble() - 0.5f) * 2));
        }

        public override void Execute()
        {
            Vector3 targetPosition = agent.TargetPosition - agent.Spider.Position;
            Vector3 jitterVector = new Vector3(RandomClamped(), RandomClamped(), RandomClamped());
            targetPosition += jitterVector;
            // After the jitter, the target is rescaled to wanderRadius (10) from the spider.
            targetPosition.Normalize();
            targetPosition *= wanderRadius;

            agent.TargetPosition = agent.Spider.Position + targetPosition;
        }

        public override void Exit()
        {
            agent.MovementMethod = SpiderAgent.LocomotionType.None;
        }
    }
}
