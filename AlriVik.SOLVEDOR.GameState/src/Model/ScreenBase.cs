/*
 * Abstract base for screen models that requires a non-null facade at construction and exposes it
 * only to subclasses. Its OnEnter, OnExit, Update and Dispose hooks do nothing unless a subclass
 * overrides them.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal abstract class ScreenBase : System.IDisposable
    {
        private readonly IModelFacade facade;

        protected IModelFacade Facade
        {
            get { return facade; }
        }

        public ScreenBase(IModelFacade facade)
        {
            if (facade == null) 
            {
                throw new System.ArgumentNullException("facade");
            }

            this.facade = facade;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void Update(GameTime gameTime, bool coveredByScreen)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
