/*
 * Plays the credits video once over the whole screen and then selects the credits model. Update
 * works from the player's state and the videoPlayed flag: stopped and not yet played starts
 * playback, while stopped after playing calls Model.Select. Draw clears to black every frame and
 * stretches the current video frame over the viewport only while the player is not stopped. OnExit
 * disposes the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class CreditsView : ViewBase<CreditsScreen>
    {
        private VideoPlayer player;
        private Video video;
        /// <summary>
        /// Starts false and becomes true once Play is called, which tells the stopped state before
        /// playback apart from the stopped state after it ends.
        /// </summary>
        private bool videoPlayed;

        public CreditsView(IViewFacade facade, CreditsScreen model)
            : base(facade, model)
        {
            video = facade.ContentProvider.CreditsVideo;
            player = new VideoPlayer();
            videoPlayed = false;
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            if (player.State == MediaState.Stopped)
            {
                if (!videoPlayed)
                {
                    player.Play(video);
                    videoPlayed = true;
                }
                else
                {
                    // Reached on each update where the player is stopped after the video has been
                    // played.
                    Model.Select();
                }
            }
            
            base.Update(gameTime, coveredByScreen);
        }

        public override void OnExit()
        {
            // Leaving the credits, before or after the video ends, stops and releases the player.
            player.Dispose();
            base.OnExit();
        }

        public override void Draw(GameTime gameTime)
        {
            Texture2D videoTexture = null;

            // Clearing first leaves a black screen whenever the player is stopped, both before
            // playback starts and after it ends.
            Facade.GraphicsDevice.Clear(Color.Black);

            if (player.State != MediaState.Stopped)
            {
                // Get the texture of the current frame from the Video Player object.
                videoTexture = player.GetTexture();

                // Scale the video to take up the whole screen.
                Rectangle screen = new Rectangle(
                    Facade.GraphicsDevice.Viewport.X,
                    Facade.GraphicsDevice.Viewport.Y,
                    Facade.GraphicsDevice.Viewport.Width,
                    Facade.GraphicsDevice.Viewport.Height);

                // Draw the video.
                Facade.SpriteBatch.Begin();
                Facade.SpriteBatch.Draw(videoTexture, screen, Color.White);
                Facade.SpriteBatch.End();
            }
        }
    }
}
