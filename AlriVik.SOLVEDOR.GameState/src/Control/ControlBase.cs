/*
 * Base for controllers whose hooks all do nothing unless overridden; OnExit calls Dispose, so
 * leaving a controller also runs any Dispose override.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal abstract class ControlBase : IDisposable
    {
        public virtual void Update(GameTime gameTime, bool coveredByScreen)
        {
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
            this.Dispose();
        }
    }
}
