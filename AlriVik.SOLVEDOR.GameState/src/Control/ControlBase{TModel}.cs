/*
 * Checks both constructor arguments before storing them, so derived controls can use Facade and
 * Model without null tests. Both references are read-only and fixed at construction.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    /// <summary>
    /// Binds a controller to its facade and model. Neither may be null.
    /// </summary>
    internal abstract class ControlBase<TModel> : ControlBase
    {
        private readonly IControlFacade facade;
        private readonly TModel model;

        protected IControlFacade Facade
        {
            get { return facade; }
        }

        protected TModel Model
        {
            get { return model; }
        }

        public ControlBase(IControlFacade facade, TModel model)
        {
            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            // A model of a non-nullable value type never equals null here, so only reference types
            // and empty nullables are rejected.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.facade = facade;
            this.model = model;
        }
    }
}
