/*
 * Abstract base for views that requires a non-null facade and exposes it only to subclasses.
 * IsPopup starts false and only subclasses can change it, while Update, Draw, OnEnter and Dispose
 * do nothing by default.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal abstract class ViewBase : IDisposable
    {
        private readonly IViewFacade facade;

        protected IViewFacade Facade
        {
            get { return facade; }
        }

        public ViewBase(IViewFacade facade)
        {
            this.IsPopup = false;
            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            this.facade = facade;
        }

        public bool IsPopup
        {
            get;
            protected set;
        }

        public virtual void Update(GameTime gameTime, bool coveredByScreen)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
            // Leaving a view asks the facade to remove this view, so an override that skips the
            // base call also skips that removal.
            this.facade.RemoveScreen(this);
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion
    }
}
