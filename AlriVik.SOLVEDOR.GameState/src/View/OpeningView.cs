/*
 * Plays the opening sequence on a timer. A group image fills the screen height, then a logo a
 * third of the screen wide is centered; each fades in and out, and when the time runs out the
 * model's Select is called. Update advances the clock and picks the texture, the target rectangle
 * and the fade amount. Draw rescales both rectangles to the current viewport, draws the chosen
 * texture and passes the squared fade amount to FadeBackBufferToBlack.
 */
using System;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class OpeningView : ViewBase<OpeningScreen>
    {
        TimeSpan displayTime;
        TimeSpan elapsedTime;
        TimeSpan groupImageStartTime;
        TimeSpan logoImageStartTime;
        TimeSpan padding;
        Texture2D textureToDisplay;
        float transitionFactor;
        TimeSpan transitionTime;

        Rectangle logoRect;
        Rectangle groupRect;
        Rectangle rectToDisplay;
        float groupAspectRatio;
        float logoAspectRatio;
        public OpeningView(IViewFacade facade, OpeningScreen model) : base(facade, model)
        {
            // With 0.5 s padding and 2.5 s display, the group image shows from 0.5 to 3.0 s and
            // nothing from 3.0 to 3.5 s. The logo shows from 3.5 to 6.0 s, and Select follows
            // after 6.5 s.
            this.elapsedTime = TimeSpan.Zero;
            this.padding = TimeSpan.FromSeconds(0.5d);
            this.displayTime = TimeSpan.FromSeconds(2.5);
            this.transitionTime = TimeSpan.FromSeconds(1);
            this.groupImageStartTime = padding;
            this.logoImageStartTime = groupImageStartTime + displayTime + padding;

            // Casting to float before dividing keeps the fractional ratio; both ratios are taken
            // once from the textures.
            this.groupAspectRatio = (float)Facade.ContentProvider.GroupImagesTexture.Width / Facade.ContentProvider.GroupImagesTexture.Height;
            this.logoAspectRatio = (float)Facade.ContentProvider.LogoTexture.Width / Facade.ContentProvider.LogoTexture.Height;
        }

        void scaleSprites()
        {
            int screenWidth = Facade.GraphicsDevice.Viewport.Width;
            int screenHeight = Facade.GraphicsDevice.Viewport.Height;

            // Make groupTitle's height same as the screen
            this.groupRect.Height = screenHeight;
            // On a 1920x1080 viewport with a 4:3 image this gives 1440 by 1080 at X 240, and an
            // image wider than the screen gets a negative X.
            this.groupRect.Width = (int)(groupRect.Height * groupAspectRatio);

            this.groupRect.X = (screenWidth - groupRect.Width) / 2;
            this.groupRect.Y = (screenHeight - groupRect.Height) / 2;

            // Make logoTitle's width a third of the screenWidth
            this.logoRect.Width = screenWidth / 3;
            this.logoRect.Height = (int)(logoRect.Width / logoAspectRatio);

            // Make logoTitle be center
            this.logoRect.X = (screenWidth - logoRect.Width) / 2;
            this.logoRect.Y = (screenHeight - logoRect.Height) / 2;
        }

        public override void Draw(GameTime gameTime)
        {
            if (textureToDisplay == null)
                return;

            this.scaleSprites();
            Facade.SpriteBatch.Begin();
            Facade.SpriteBatch.Draw(textureToDisplay, rectToDisplay, Color.White);
            Facade.SpriteBatch.End();

            FadeBackBufferToBlack(transitionFactor * transitionFactor);
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            this.elapsedTime += gameTime.ElapsedGameTime;

            // CompareTo returns 1 when the first time is later, so this picks the later start, the
            // logo's 3.5 s.
            TimeSpan startCompareTime = groupImageStartTime.CompareTo(logoImageStartTime) == 1
                                        ? groupImageStartTime
                                        : logoImageStartTime;

            // Every Update after 6.5 s calls Select again, not only the first one.
            if (elapsedTime > (displayTime + startCompareTime + padding))
            {
                this.Model.Select();
            }
            else if (elapsedTime >= groupImageStartTime && elapsedTime <= groupImageStartTime + displayTime)
            {
                this.textureToDisplay = Facade.ContentProvider.GroupImagesTexture;
                this.rectToDisplay = groupRect;

                TimeSpan timeFromStart = elapsedTime - groupImageStartTime;
                TimeSpan timeToEnd = groupImageStartTime + displayTime - elapsedTime;

                this.transitionFactor = GetAlpha(timeFromStart, timeToEnd);
            }
            else if((elapsedTime >= logoImageStartTime && elapsedTime <= logoImageStartTime + displayTime))
            {
                this.textureToDisplay = Facade.ContentProvider.LogoTexture;
                this.rectToDisplay = logoRect;

                TimeSpan timeFromStart = elapsedTime - logoImageStartTime;
                TimeSpan timeToEnd = logoImageStartTime + displayTime - elapsedTime;
                this.transitionFactor = GetAlpha(timeFromStart, timeToEnd);
            }
            else
            {
                this.textureToDisplay = null;
            }

            base.Update(gameTime, coveredByScreen);
        }

        float GetAlpha(TimeSpan timeFromStart, TimeSpan timeToEnd)
        {
            TimeSpan min = timeFromStart.CompareTo(timeToEnd) == -1 ? timeFromStart : timeToEnd;

            // At 1.0 s into the sequence, the group image is 0.5 s from its start and 2.0 s from
            // its end, so y is 0.5 and the fade amount is 0.5. From 1.5 to 2.0 s both distances
            // are at least 1 s, and the amount is 0.
            float y = (float)(min.TotalSeconds / transitionTime.TotalSeconds);

            return 1.0f - Math.Min(1.0f, y);
        }
    }
}
