/*
 * Immutable event data holding four rotation matrices, named start, end, current and delta, all
 * set together at construction and exposed read-only.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    using System;
    using Microsoft.Xna.Framework;

    public class RotationEventArgs : EventArgs
    {
        private readonly Matrix startRotation;
        private readonly Matrix endRotation;
        private readonly Matrix currentRotation;
        private readonly Matrix deltaRotation;

        /// <summary>
        /// The matrices are stored exactly as given; nothing here checks that they agree with one
        /// another.
        /// </summary>
        public RotationEventArgs(
            Matrix startRotation,
            Matrix endRotation,
            Matrix currentRotation,
            Matrix deltaRotation)
        {
            this.startRotation = startRotation;
            this.endRotation = endRotation;
            this.currentRotation = currentRotation;
            this.deltaRotation = deltaRotation;
        }

        public Matrix StartRotation
        {
            get { return this.startRotation; }
        }

        public Matrix EndRotation
        {
            get { return this.endRotation; }
        }

        public Matrix CurrentRotation
        {
            get { return this.currentRotation; }
        }

        public Matrix DeltaRotation
        {
            get { return this.deltaRotation; }
        }
    }
}
