using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.Framework.Input
{
    /// <summary>
    /// Keyboard and mouse state, read once a frame by Update. "Pressed" means down now and up at
    /// the Update before; "Released" the other way round.
    /// </summary>
    public interface IInputService
    {
        Point MousePosition { get; }

        /// <summary>
        /// Where the pointer was at the Update before; while centering, the center point.
        /// </summary>
        Point PreviousMousePosition { get; }

        /// <summary>
        /// While set, each Update puts the pointer back here, so movement reads from this point.
        /// </summary>
        Point? CenterMousePosition { get; set; }

        bool IsKeyDown(Keys key);

        bool IsKeyPressed(Keys key);

        Keys[] GetPressedKeys();

        bool IsMouseButtonDown(MouseButton mouseButton);

        bool IsMouseButtonPressed(MouseButton mouseButton);

        bool IsMouseButtonReleased(MouseButton mouseButton);

        void Update();
    }
}
