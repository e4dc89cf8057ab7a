/*
 * Gives views their shared rendering resources (content provider, graphics device, sprite batch,
 * font and white texture), plus the game, the input service, the screen manager and a way to
 * remove a view's screen.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using AlriVik.SOLVEDOR.Framework.Input;
    using AlriVik.SOLVEDOR.GameState.View;
    using Microsoft.Xna.Framework.Graphics;

    interface IViewFacade
    {
        ViewContentProvider ContentProvider
        { get; }

        GameStateManager Game
        { get; }

        GraphicsDevice GraphicsDevice
        { get; }

        IInputService InputService
        { get; }

        ScreenManager ScreenManager
        { get; }

        SpriteBatch SpriteBatch
        { get; }

        SpriteFont SpriteFont
        { get; }

        Texture2D WhiteTex
        { get; }

        bool RemoveScreen(ViewBase view);
    }
}
