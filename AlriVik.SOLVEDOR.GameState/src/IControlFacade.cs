/*
 * Gives controls their input queries: the current and previous mouse position, a mouse-centering
 * flag, key and mouse button state checks, and the list of pressed keys.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using AlriVik.SOLVEDOR.Framework.Input;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    interface IControlFacade
    {
        Point MousePosition
        { get; }

        Point PreviousMousePosition
        { get; }

        bool IsCenteringMouse
        { get; set; }

        bool IsKeyDown(Keys key);

        bool IsKeyPressed(Keys key);

        Keys[] GetPressedKeys();

        bool IsMouseButtonDown(MouseButton mouseButton);

        bool IsMouseButtonPressed(MouseButton mouseButton);
    }
}
