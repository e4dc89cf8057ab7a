/*
 * Keeps a stack of model-view-control screens. Screens are drawn from bottom to top and updated
 * from top to bottom, and only the topmost screen is told it is uncovered. Pushing a non-popup
 * screen first sends exit to every current screen, while a popup is stacked over them. When every
 * view on the stack derives from MenuViewBase<>, a shared background view is updated and drawn
 * beneath them.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using System.Collections.Generic;
    using AlriVik.SOLVEDOR.GameState.Control;
    using AlriVik.SOLVEDOR.GameState.Model;
    using AlriVik.SOLVEDOR.GameState.View;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class ScreenManager
    {
        /// <summary>
        /// The color used to clear the screen each frame, before any drawing.
        /// </summary>
        private Color backgroundColor = Color.Black;
        /// <summary>
        /// Static, so all instances share one background view, and constructing a manager replaces
        /// it.
        /// </summary>
        private static BackgroundView backgroundView;
        private Game game;
        /// <summary>
        /// Set by Update and read by Draw, so Draw uses the value from the last Update; it is false
        /// until the first Update.
        /// </summary>
        private bool onlyMenuScreens;
        private SpriteBatch spriteBatch;
        private List<MVCTuple> screens = new List<MVCTuple>();
        /// <summary>
        /// A scratch copy reused by Update and Reset, so screens can leave the screens list while
        /// it is being walked.
        /// </summary>
        private List<MVCTuple> screensToUpdate = new List<MVCTuple>();

        /// <summary>
        /// Binds one screen's model, view and control. Enter and exit run in the order model,
        /// control, view, while Update runs in the order model, view, control.
        /// </summary>
        struct MVCTuple
        {
            public readonly ViewBase View;
            public readonly ScreenBase Model;
            public readonly ControlBase Control;

            public MVCTuple(ScreenBase model, ViewBase view, ControlBase control)
            {
                this.Model = model;
                this.View = view;
                this.Control = control;
            }

            public void OnEnter()
            {
                this.Model.OnEnter();
                this.Control.OnEnter();
                this.View.OnEnter();
            }

            public void OnExit()
            {
                this.Model.OnExit();
                this.Control.OnExit();
                this.View.OnExit();
            }

            public void Update(GameTime gameTime, bool coveredByScreen)
            {
                this.Model.Update(gameTime, coveredByScreen);
                this.View.Update(gameTime, coveredByScreen);
                this.Control.Update(gameTime, coveredByScreen);
            }
        }


        public ScreenManager(Game game, ViewContentProvider contentProvider)
        {
            this.screens = new List<MVCTuple>();
            this.spriteBatch = new SpriteBatch(game.GraphicsDevice);

            ScreenManager.backgroundView = new BackgroundView(this.spriteBatch, contentProvider);

            this.game = game;
        }

        /// <summary>
        /// The background is drawn first, then the views in list order, so the most recently pushed
        /// screen appears on top.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            this.game.GraphicsDevice.Clear(this.backgroundColor);

            if (this.onlyMenuScreens)
            {
                ScreenManager.backgroundView.Draw(gameTime);
            }

            foreach (var screen in this.screens)
            {
                screen.View.Draw(gameTime);
            }
        }

        public void PushScreen(ScreenBase model, ViewBase view, ControlBase control)
        {
            if (!view.IsPopup)
            {
                this.Reset();
            }

            var screen = new MVCTuple(model, view, control);
            // Enter runs before the tuple joins the list, so the new screen is not yet in screens
            // during its own OnEnter.
            screen.OnEnter();
            this.screens.Add(screen);
        }

        public void Update(GameTime gameTime)
        {
            // Works on a copy because a screen may leave the list during its own update.
            this.screensToUpdate.Clear();

            foreach (var screen in this.screens)
            {
                this.screensToUpdate.Add(screen);
            }

            bool coveredByScreen = false;
            MVCTuple tuple;

            // Pops from the end, so the top screen updates first with coveredByScreen false and
            // every screen below gets true. For A, B, C pushed in that order, C gets false, and B
            // and A get true.
            while (this.screensToUpdate.Count > 0)
            {
                tuple = this.screensToUpdate[this.screensToUpdate.Count - 1];
                this.screensToUpdate.RemoveAt(this.screensToUpdate.Count - 1);
                tuple.Update(gameTime, coveredByScreen);
                coveredByScreen = true;
            }

            // An empty stack counts as menus only, so the background shows when there are no
            // screens.
            this.onlyMenuScreens = this.OnlyMenuScreens();

            if (this.onlyMenuScreens)
            {
                ScreenManager.backgroundView.Update(gameTime);
            }
        }

        /// <summary>
        /// Drops the most recent screen whose view equals the argument, without running any exit
        /// hooks; returns false when none matches.
        /// </summary>
        internal bool Remove(ViewBase screen)
        {
            for (int i = this.screens.Count - 1; i >= 0; i--)
            {
                var viewScreen = this.screens[i].View;
                if (viewScreen.Equals(screen))
                {
                    this.screens.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs exit on the most recent matching screen; its view's exit removes it from the list,
        /// a menu's once it has slid out.
        /// </summary>
        internal bool Remove(ScreenBase screen)
        {
            for (int i = this.screens.Count - 1; i >= 0; i--)
            {
                var modelScreen = this.screens[i].Model;
                if (modelScreen.Equals(screen))
                {
                    this.screens[i].OnExit();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks toCheck and its base types, comparing each type's generic definition with generic,
        /// and stops at object or null. For example, a view deriving from
        /// MenuViewBase&lt;SomeScreen&gt; matches MenuViewBase&lt;&gt; at its base type.
        /// </summary>
        private static bool IsSubclassOfRawGeneric(System.Type generic, System.Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                System.Type cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        private bool OnlyMenuScreens()
        {
            foreach (var screen in this.screens)
            {
                var view = screen.View;
                if (!ScreenManager.IsSubclassOfRawGeneric(typeof(MenuViewBase<>), view.GetType()))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Calls exit on every screen from top to bottom; each view's exit removes its screen from
        /// the list, a menu's once it has slid out.
        /// </summary>
        private void Reset()
        {
            // Copies the list first, since each exit can take its screen out of screens.
            this.screensToUpdate.Clear();
            foreach (var screen in this.screens)
            {
                this.screensToUpdate.Add(screen);
            }

            while (this.screensToUpdate.Count > 0)
            {
                var tuple = this.screensToUpdate[this.screensToUpdate.Count - 1];
                this.screensToUpdate.RemoveAt(this.screensToUpdate.Count - 1);
                tuple.OnExit();
            }
        }

        /// <summary>
        /// Writes the model type names to the console from bottom to top, separated by commas.
        /// </summary>
        private void TraceScreens()
        {
            List<string> names = new List<string>();
            foreach (var screen in screens)
            {
                names.Add(screen.Model.GetType().Name);
            }
            System.Console.WriteLine(string.Join(", ", names.ToArray()));
        }
    }
}
