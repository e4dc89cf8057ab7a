using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameState;
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does, on one thread of its own (an OpenGL context belongs
    /// to the thread that made it), with keyboard and mouse read from Keyboard and Mouse below.
    /// Needs an X display (xvfb-run). Settings, progress and levels go to a temporary folder.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;
        private GameStateManager game;
        private bool started;

        /// <summary>
        /// The screen on top after the program's first frame.
        /// </summary>
        public Type FirstScreen { get; private set; }

        public KeyboardState Keyboard;
        public MouseState Mouse;
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "solvedor-tests-" + Guid.NewGuid());

        public ProgramFixture()
        {
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
            thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); });
            thread.Start();
        }

        /// <summary>
        /// Runs the action on the program's thread; the program starts at the first call.
        /// </summary>
        public void Run(Action<Game> action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (game == null)
                        {
                            game = new GameStateManager(new InputService(() => Keyboard, () => Mouse, (x, y) => Mouse = new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released)));
                            game.Content.RootDirectory = Path.Combine(Path.GetDirectoryName(typeof(GameStateManager).Assembly.Location), "..", "..", "..", "..",
                                "AlriVik.SOLVEDOR.GameState", "bin", "Debug", "net10.0", "Content");
                            game.RunOneFrame();
                            FirstScreen = Top.GetType();
                            started = true;
                        }
                        action(game);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception(error.Message, error);
        }

        public void Frames(int count)
        {
            Run(g => { for (int i = 0; i < count; i++) g.RunOneFrame(); });
        }

        /// <summary>
        /// Holds the keys down for a frame, then lets them go for a frame.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            foreach (var key in keys)
            {
                Keyboard = new KeyboardState(key);
                Frames(1);
                Keyboard = new KeyboardState();
                Frames(1);
            }
        }

        /// <summary>
        /// Skips the opening logos with Escape, or goes back out of any menu or level, until the
        /// main menu is on top.
        /// </summary>
        internal void ToMainMenu()
        {
            for (int i = 0; i < 10 && !(Top is MainMenuScreen); i++)
            {
                var items = (Top as MenuScreenBase)?.MenuItems.Select(m => m.Text).ToList();
                if (items != null && items.Contains("Back"))
                    Choose("Back");
                else if (items != null && items.Contains("Main Menu"))
                    Choose("Main Menu");
                else
                {
                    Press(Keys.Escape);
                    Frames(30);
                }
            }
            Assert.IsType<MainMenuScreen>(Top);
        }

        /// <summary>
        /// Moves the focus down to the item and chooses it.
        /// </summary>
        internal void Choose(string item)
        {
            var menu = (MenuScreenBase)Top;
            for (int i = 0; i < 20 && menu.FocusedItem.Text != item; i++)
                Press(Keys.Down);
            Assert.Equal(item, menu.FocusedItem.Text);
            Press(Keys.Enter);
            Frames(30);
        }

        /// <summary>
        /// The model of the screen on top of the program's screen stack.
        /// </summary>
        internal ScreenBase Top
        {
            get
            {
                ScreenBase top = null;
                Action<Game> read = g =>
                {
                    var screens = (System.Collections.IList)typeof(ScreenManager).GetField("screens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.ScreenManager);
                    var tuple = screens[screens.Count - 1];
                    top = (ScreenBase)tuple.GetType().GetField("Model").GetValue(tuple);
                };
                // While the program starts, this runs on its own thread already.
                if (game != null && !started)
                    read(game);
                else
                    Run(read);
                return top;
            }
        }

        public void Dispose()
        {
            work.Add(() => game?.Dispose());
            work.CompleteAdding();
            thread.Join();
            Directory.Delete(DataFolder, true);
        }
    }

    [CollectionDefinition("Window")]
    public class WindowCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
