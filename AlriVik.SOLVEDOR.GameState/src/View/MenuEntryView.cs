/*
 * Draws one menu item's text and animates its selection. Update eases a fade value toward 1 while
 * the item is selected and toward 0 otherwise, and Draw uses that value to scale a pulse. Update
 * must run every frame for the pulse to grow or fade.
 */
using System;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal class MenuEntryView
    {
        readonly IViewFacade facade;
        readonly SpriteFont font;
        MenuItem model;
        Vector2 position;
        float selectionFade;

        public int Height
        { get { return this.font.LineSpacing; } }

        public MenuItem Model
        {
            get { return this.model; }
            set { this.model = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public int Width
        {
            // Measured on every call, so a changed item text gives its new width.
            get { return (int)this.font.MeasureString(Model.Text).X; }
        }

        public MenuEntryView(MenuItem menuItem, IViewFacade facade)
        {
            this.facade = facade;
            this.font = facade.ContentProvider.MenuItemFont;
            this.model = menuItem;
        }

        public virtual void Draw(float transitionAlpha, bool isSelected,
                                    GameTime gameTime, Color focusedItemColor, Color itemColor)
        {
            Color color = isSelected ? focusedItemColor : itemColor;
            color *= transitionAlpha;

            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sine plus one runs from 0 to 2 with a period of about 1.05 s, so a fully faded-in
            // item scales between 1.0 and 1.1.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            SpriteBatch spriteBatch = this.facade.SpriteBatch;
            // Using half the line spacing as the origin puts Position at the text's left edge,
            // centered vertically.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            spriteBatch.DrawString(this.font, Model.Text, this.position,
                                    color, 0, origin, scale, SpriteEffects.None, 0);
        }

        public virtual void Update(bool isSelected, GameTime gameTime)
        {
            // The fade changes by 4 per second, so it goes from 0 to 1 in 0.25 s, about 15 frames
            // at 60 fps.
            float fadeFactor = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            if (isSelected)
                this.selectionFade = Math.Min(this.selectionFade + fadeFactor, 1);
            else
                this.selectionFade = Math.Max(this.selectionFade - fadeFactor, 0);
        }
    }
}
