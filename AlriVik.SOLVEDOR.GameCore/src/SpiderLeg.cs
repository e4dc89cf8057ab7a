/*
 * Places and animates eight spider feet on a circle around the body. DefaultSpiderLegs sets legs
 * at angles π/4, 5π/12, 7π/12 and 3π/4 on one side, and at those angles plus π on the other, in
 * the plane of right and forward. Update takes a phase angle theta. Legs whose index parity
 * matches the current half-turn lift and slide from their old spot to a new rest spot, while the
 * other legs stay on their targets.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    using System;
    using AlriVik.SOLVEDOR.Framework;
    using Microsoft.Xna.Framework;

    public class SpiderLeg
    {
        public Vector3 footPosition;
        public float footHeight;
        public int footNumber;

        private float basicAngle;
        private float basicRadius;
        private bool active;
        private Vector3 prevPosition;
        private Vector3 nextPosition;
        private double stepStartTheta;

        public static SpiderLeg[] DefaultSpiderLegs(Vector3 position, Vector3 forward, Vector3 up, float radius)
        {
            int i = 0;
            Vector3 right = Vector3.Cross(up, forward);
            float[] thetas = new float[8];
            SpiderLeg[] legs = new SpiderLeg[8];
            var pi = (float)Math.PI;
            int k = 0;
            float small = 0.0001f;
            for (float j = 0; j <= pi + small; j += pi)
            {
                for (float theta = pi / 4; theta <= (3) * (pi) / 4 + small; theta += (pi / 2) / 3)
                {
                    thetas[k++] = theta + j;
                }
            }

            i = 0;
            foreach (var o in thetas)
            {
                float theta = (float)o;
                legs[i] = new SpiderLeg(i, theta, radius);
                legs[i].footPosition = SpiderLeg.positionFor(position, forward, right, radius, theta);
                legs[i].nextPosition = legs[i].footPosition;
                // The post-increment stores the same index the constructor set and advances i for
                // the next leg.
                legs[i].footNumber = i++;
            }

            return legs;
        }

        private SpiderLeg(int i, float a, float r)
        {
            this.footNumber = i;
            this.basicAngle = a;
            this.basicRadius = r;
        }

        public static float DefaultRadius
        {
            get { return 5; }
        }

        private static Vector3 positionFor(Vector3 position, Vector3 forward, Vector3 right, float radius, float theta)
        {
            // cos theta goes along right and sin theta along forward; e.g. theta π/2 puts the foot
            // radius units straight ahead.
            return position + radius * (float)Math.Cos(theta) * right + radius * (float)Math.Sin(theta) * forward;
        }

        public void Update(Vector3 position, Vector3 forward, Vector3 up, double theta)
        {
            // (int)(theta/π) counts half-turns and its low bit picks which parity steps; e.g.
            // theta 4 gives 1, so the odd-numbered legs move.
            if (((int)(theta / Math.PI) & 1) == (this.footNumber & 1))
            {
                // Height is 2.25·sin²θ: 0 at each half-turn boundary and 2.25 midway.
                this.footHeight = 2.25f * GameMath.Sqr((float)Math.Sin(theta));
                if (!active)
                {
                    this.prevPosition = footPosition;
                    this.nextPosition = positionFor(position, forward, Vector3.Cross(up, forward), this.basicRadius,
                        this.basicAngle);
                    this.stepStartTheta = theta;
                    this.active = true;
                }
                // Progress is the theta advanced since the step began divided by π, reaching 1
                // after a full half-turn.
                this.footPosition = Vector3.Lerp(this.prevPosition, this.nextPosition, (float)(theta - stepStartTheta) / (float)Math.PI);
            }
            else
            {
                // Leaving the stepping half-turn snaps the foot to its target and clears active,
                // so the next step picks a fresh target.
                active = false;
                this.footPosition = this.nextPosition;
            }
        }
    }
}
