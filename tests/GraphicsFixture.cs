using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace AlriVik.SOLVEDOR.Tests
{
    /// <summary>
    /// Owns one thread on which every test that needs a window runs, because an OpenGL context
    /// belongs to the thread that made it. Needs an X display (xvfb-run).
    /// </summary>
    public sealed class GraphicsFixture : IDisposable
    {
        private sealed class DeviceGame : Game
        {
            public DeviceGame()
            {
                new GraphicsDeviceManager(this) { GraphicsProfile = GraphicsProfile.HiDef, PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8 };
            }
        }

        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;
        private Game game;

        public GraphicsFixture()
        {
            thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); });
            thread.Start();
        }

        /// <summary>
        /// Runs the action on the window's thread, with a device made at the first call.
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
                            game = new DeviceGame();
                            game.RunOneFrame();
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

        public void Dispose()
        {
            work.Add(() => game?.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Window")]
    public class WindowCollection : ICollectionFixture<GraphicsFixture>
    {
    }
}
