/*
 * Base for menu views shown as popups: marked as popups, items drawn white, and each Draw darkens
 * the whole screen before drawing the menu.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal abstract class PopupViewBase<TModel> : MenuViewBase<TModel>
        where TModel : MenuScreenBase
    {
        public PopupViewBase(IViewFacade facade, TModel model, string titleText)
            : base(facade, model, titleText)
        {
            IsPopup = true;
            ItemColor = Color.White;
        }
        public override void Draw(GameTime gameTime)
        {
            // Up to two-thirds black, fading with the transition.
            FadeBackBufferToBlack(TransitionAlpha * 2f / 3f);
            base.Draw(gameTime);
        }
    }
}
