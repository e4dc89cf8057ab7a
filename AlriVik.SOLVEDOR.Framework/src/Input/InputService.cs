/*
 * Samples keyboard and mouse once per frame and answers every query by comparing the current
 * sample with the one before it. Update must run once per frame before any query: it moves the
 * current state into the previous slots, reads fresh state through the injected delegates and,
 * when CenterMousePosition is set, puts the pointer back at that point. The pressed and released
 * queries are edge tests, true only in the one frame where the state changed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.Framework.Input
{
    /// <summary>
    /// Reads XNA's keyboard and mouse state.
    /// </summary>
    public sealed class InputService : IInputService
    {
        private readonly Func<KeyboardState> readKeyboard;
        private readonly Func<MouseState> readMouse;
        private readonly Action<int, int> setMousePosition;

        private KeyboardState keyboard, previousKeyboard;
        private MouseState mouse, previousMouse;
        private Point previousMousePosition;

        public InputService()
            : this(Keyboard.GetState, Mouse.GetState, Mouse.SetPosition)
        {
        }

        /// <summary>
        /// Lets the readers and the pointer setter be replaced so the service can run without a
        /// real device; the public constructor passes the XNA statics.
        /// </summary>
        internal InputService(Func<KeyboardState> readKeyboard, Func<MouseState> readMouse, Action<int, int> setMousePosition)
        {
            this.readKeyboard = readKeyboard;
            this.readMouse = readMouse;
            this.setMousePosition = setMousePosition;
        }

        public Point MousePosition
        {
            get { return mouse.Position; }
        }

        public Point PreviousMousePosition
        {
            get { return previousMousePosition; }
        }

        public Point? CenterMousePosition { get; set; }

        public bool IsKeyDown(Keys key)
        {
            return keyboard.IsKeyDown(key);
        }

        /// <summary>
        /// A held key reads down in both samples, so this returns false after its first frame.
        /// </summary>
        public bool IsKeyPressed(Keys key)
        {
            return keyboard.IsKeyDown(key) && previousKeyboard.IsKeyUp(key);
        }

        public Keys[] GetPressedKeys()
        {
            return keyboard.GetPressedKeys();
        }

        public bool IsMouseButtonDown(MouseButton mouseButton)
        {
            return State(mouse, mouseButton) == ButtonState.Pressed;
        }

        public bool IsMouseButtonPressed(MouseButton mouseButton)
        {
            return State(mouse, mouseButton) == ButtonState.Pressed && State(previousMouse, mouseButton) == ButtonState.Released;
        }

        public bool IsMouseButtonReleased(MouseButton mouseButton)
        {
            // Mirror of the pressed test: true only in the frame the button came up.
            return State(mouse, mouseButton) == ButtonState.Released && State(previousMouse, mouseButton) == ButtonState.Pressed;
        }

        private static ButtonState State(MouseState state, MouseButton mouseButton)
        {
            switch (mouseButton)
            {
                case MouseButton.Left:
                    return state.LeftButton;
                case MouseButton.Right:
                    return state.RightButton;
                default:
                    // Any value other than Left and Right, Middle included, reads the middle
                    // button.
                    return state.MiddleButton;
            }
        }

        public void Update()
        {
            // The shift must come before the read, otherwise both samples would hold the new state
            // and no press or release could ever be seen.
            previousKeyboard = keyboard;
            previousMouse = mouse;
            keyboard = readKeyboard();
            mouse = readMouse();
            // While centering, the pointer was put back at the center after the last read, so the
            // movement this frame is measured from there.
            previousMousePosition = CenterMousePosition ?? previousMouse.Position;
            // The pointer is moved after the read, so the next frame's sample is taken relative to
            // the center.
            if (CenterMousePosition != null)
            {
                setMousePosition(CenterMousePosition.Value.X, CenterMousePosition.Value.Y);
            }
        }
    }
}
