/*
 * Plays a looping background video behind the menus and lays a translucent light gray overlay over
 * it. Update starts playback whenever the player is stopped. Draw clears to white, stretches the
 * latest video frame over the viewport, then fades. Until the first frame has been taken, Draw
 * shows only the white clear and the overlay.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace AlriVik.SOLVEDOR.GameState.View
{
    class BackgroundView
    {
        #region State
        VideoPlayer player;
		Video video;
        Texture2D videoTexture;
		SpriteBatch spriteBatch;
        ViewContentProvider contentProvider;
        /// <summary>
        /// Opacity of the gray overlay, drawn over the video every frame.
        /// </summary>
        float screenFade = 0.32f;
        #endregion

        #region Initialize
        public BackgroundView(SpriteBatch spriteBatch, ViewContentProvider contentProvider)
        {
			this.spriteBatch = spriteBatch;
            this.contentProvider = contentProvider;
			video  = contentProvider.BackgroundVideo;
			player = new VideoPlayer();
		}
        #endregion

        #region Update and Draw
        internal void Draw(GameTime gameTime)
        {
			spriteBatch.GraphicsDevice.Clear(Color.White);

			// The last frame's texture is kept while stopped, so the previous image stays on
			// screen instead of vanishing.
			if (player.State != MediaState.Stopped)
			{
				this.videoTexture = player.GetTexture();
			}

			Rectangle drawPosition;
			
			drawPosition = new Rectangle(spriteBatch.GraphicsDevice.Viewport.X,
			                                                  spriteBatch.GraphicsDevice.Viewport.Y,
			                                                  spriteBatch.GraphicsDevice.Viewport.Width,
			                                                  spriteBatch.GraphicsDevice.Viewport.Height);

			if (videoTexture != null)
			{
				spriteBatch.Begin();
				spriteBatch.Draw(videoTexture, drawPosition, Color.White);
				spriteBatch.End();
			}
			// Drawn in its own batch after the video, so the overlay always sits on top.
			Fade(screenFade, Color.LightGray);
		}

		internal void Update(GameTime gameTime)
		{
			if (player.State == MediaState.Stopped)
			{
				// Set before Play, so once started the video repeats by itself rather than
				// stopping after one run.
				player.IsLooped = true;
				player.Play(video);
			}
		}

		private void Fade(float alpha, Color color)
        {
            Texture2D blankTexture = contentProvider.BlankTexture;
            Viewport bounds = spriteBatch.GraphicsDevice.Viewport;
            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture,
				  new Rectangle(0, 0, bounds.Width, bounds.Height),
                  color * alpha);
            spriteBatch.End();
        }
        #endregion
    }
}
