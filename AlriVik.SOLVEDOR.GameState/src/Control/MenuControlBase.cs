/*
 * Turns key presses into calls on a MenuScreenBase model once per frame: Down and Up move the
 * focus, and Enter or Space selects the focused item. Each call is guarded by the model's matching
 * Can method, because those model methods throw InvalidOperationException when the guard is false.
 */
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    internal class MenuControlBase<TModel> : ControlBase<TModel>
        where TModel : MenuScreenBase
    {
        public MenuControlBase(IControlFacade facade, TModel model)
            : base(facade, model)
        {
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            // A covered menu returns before reading any key and also skips the base update, so a
            // menu lying beneath another screen reacts to nothing.
            if (coveredByScreen)
            {
                return;
            }
            this.Facade.IsCenteringMouse = false;
            if (this.Facade.IsKeyPressed(Keys.Down))
            {
                if (this.Model.CanMoveSelectedItemDown())
                {
                    this.Model.MoveSelectedItemDown();
                }
            }

            if (this.Facade.IsKeyPressed(Keys.Up))
            {
                if (this.Model.CanMoveSelectedItemUp())
                {
                    this.Model.MoveSelectedItemUp();
                }
            }

            if (this.Facade.IsKeyPressed(Keys.Enter) ||
                this.Facade.IsKeyPressed(Keys.Space))
            {
                if (this.Model.CanSelect())
                {
                    this.Model.Select();
                }
            }

            base.Update(gameTime, coveredByScreen);
        }
    }
}
