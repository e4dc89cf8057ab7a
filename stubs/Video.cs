// Stand-in for MonoGame's Video and VideoPlayer, which throw NotImplementedException on the
// DesktopGL platform. A Video here is read from the content pipeline's video .xnb (its size and
// duration); the VideoPlayer plays it as a blank black frame of that size for that long.
// Compiled into the program's project, where these types take the place of MonoGame's own.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        internal GraphicsDevice GraphicsDevice { get; }

        public TimeSpan Duration { get; }

        public int Width { get; }

        public int Height { get; }
    }

    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;
        private Texture2D frame;

        public bool IsLooped { get; set; }

        /// <summary>
        /// Playing from Play until the video's duration has passed, then Stopped; a looped video
        /// starts over instead.
        /// </summary>
        public MediaState State
        {
            get
            {
                if (video == null || !clock.IsRunning)
                    return MediaState.Stopped;
                if (clock.Elapsed >= video.Duration)
                {
                    if (!IsLooped)
                    {
                        clock.Reset();
                        return MediaState.Stopped;
                    }
                    clock.Restart();
                }
                return MediaState.Playing;
            }
        }

        public void Play(Video video)
        {
            if (video == null)
                throw new ArgumentNullException(nameof(video));
            if (this.video != video)
            {
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                var pixels = new Color[video.Width * video.Height];
                Array.Fill(pixels, Color.Black);
                frame.SetData(pixels);
            }
            this.video = video;
            clock.Restart();
        }

        public void Stop()
        {
            clock.Reset();
        }

        public void Dispose()
        {
            Stop();
            frame?.Dispose();
        }

        public Texture2D GetTexture()
        {
            return frame;
        }
    }

    /// <summary>
    /// Reads the fields the pipeline's video writer writes: path, duration in ms, width, height,
    /// frames per second and soundtrack type.
    /// </summary>
    internal sealed class VideoStandInReader : ContentTypeReader<Video>
    {
        [ModuleInitializer]
        internal static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new VideoStandInReader());
        }

        protected override Video Read(ContentReader input, Video existingInstance)
        {
            input.ReadObject<string>();
            int durationMilliseconds = input.ReadObject<int>();
            int width = input.ReadObject<int>();
            int height = input.ReadObject<int>();
            input.ReadObject<float>();
            input.ReadObject<int>();
            var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video(graphics.GraphicsDevice, TimeSpan.FromMilliseconds(durationMilliseconds), width, height);
        }
    }
}
