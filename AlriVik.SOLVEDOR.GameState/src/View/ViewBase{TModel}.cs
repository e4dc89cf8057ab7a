/*
 * Adds a required model, a transition state and a full-screen fade to the view base.
 * TransitionPosition starts at 1 and runs between 0 and 1; TransitionAlpha is its complement, 1 at
 * position 0 and 0 at position 1. UpdateTransition moves the position each frame by the share of
 * the given duration that elapsed, in the sign of direction, and reports whether it is still
 * moving.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal abstract class ViewBase<TModel> : ViewBase
    {
        private readonly TModel model;

        protected TModel Model
        {
            get { return model; }
        }

        public void FadeBackBufferToBlack(float alpha)
        {
            var rectangleTexture = Facade.ContentProvider.BlankTexture;

            Viewport viewport = Facade.Game.GraphicsDevice.Viewport;

            SpriteBatch sb = Facade.SpriteBatch;

            // Opens and closes its own batch, so it must be called while the shared sprite batch
            // is not begun.
            sb.Begin();
            sb.Draw(
                rectangleTexture,
                new Rectangle(0, 0, viewport.Width, viewport.Height),
                Color.Black * alpha);
            sb.End();
        }

        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            // A zero duration finishes the whole transition in one step.
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                // E.g. a 16 ms frame over a 250 ms transition moves the position by 0.064.
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);
            }

            // Update the transition position.
            this.transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Clamps any overshoot back into 0..1; false means the end for this direction is
                // reached, true means still moving.
                this.transitionPosition = MathHelper.Clamp(this.transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;
        float transitionPosition = 1;

        public ViewBase(IViewFacade facade, TModel model) : base(facade)
        {
            // A null model is rejected here, so Model is never null afterward.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.model = model;
        }
    }
}
