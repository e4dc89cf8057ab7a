/*
 * Main menu view with an empty title; in place of title text it draws the game logo, half the
 * viewport wide and horizontally centered.
 */
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class MainMenuView : MenuViewBase<MainMenuScreen>
    {
        private float logoAspectRatio;
		private Rectangle logoRect;

        public MainMenuView(IViewFacade facade, MainMenuScreen model)
            : base(facade, model, "")
        {
            // Logo width over height, taken once, so the logo keeps its shape at any viewport
            // size.
            logoAspectRatio = (float)Facade.ContentProvider.GameLogo.Width / Facade.ContentProvider.GameLogo.Height;
        }

        protected override void DrawTitle(string titleText)
        {
            SpriteBatch batch = Facade.SpriteBatch;
            SpriteFont font = Facade.ContentProvider.GameTitleFont;
            // Restarts the batch in immediate mode with alpha blending and leaves it begun.
            batch.End();
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            scaleSprites();
            batch.Draw(Facade.ContentProvider.GameLogo, logoRect, Color.White * TransitionAlpha);
        }

        private void scaleSprites()
        {
            int width;
            int height;

            width = Facade.GraphicsDevice.Viewport.Width;
            height = Facade.GraphicsDevice.Viewport.Height;

            // E.g. a 1280x720 viewport and a 2:1 logo give 640x320 at X 320, Y (720-320)/4 = 100.
            logoRect.Width = width / 2;
            logoRect.Height = (int)(logoRect.Width / logoAspectRatio);
            logoRect.X = (width - logoRect.Width) / 2;
            logoRect.Y = (height - logoRect.Height) / 4;
        }
    }
}
