/*
 * Heads-up overlay for the game screen that draws an elapsed-time counter, a full-screen damage
 * overlay that grows stronger as the player's health falls, and a centred crosshair. Initialize
 * must run before Update or Draw, because it stores the facade and model that both depend on and
 * subscribes to the player's Damaged and Healed events. Update only accumulates time, and Draw
 * reads the player's state directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View.HUD
{
    internal class HUDHealth : IHUDObject
    {

        #region IHUDObject Members

        private IViewFacade facade = null;
        private AlriVik.SOLVEDOR.GameState.Model.GameScreen model = null;

        private BasicEffect basicEffect;

        private Texture2D crosshair;
        private Texture2D healthTexture = null;

        private Vector2 position = new Vector2(380,20);
        private Vector3 highColor = new Vector3(0,0.625f,0);
        private Vector3 medColor = new Vector3(1,1,0);
        private Vector3 lowColor = new Vector3(1,0,0);
        private Rectangle rect1;
        private Rectangle rect2;
        private Rectangle rect3;
        private Rectangle rect4;
        private Texture2D damageScreen;
        private TimeSpan damagedTime;

        /// <summary>
        /// Total game time since this object was created, summed frame by frame in Update and
        /// printed by Draw.
        /// </summary>
        private float seconds;

        private Color ToColor(int health)
        {
            if(health > 55)
            {
                return new Color(Vector3.Lerp(medColor, highColor, (health-55)/45f));
            }
            return new Color(Vector3.Lerp(lowColor, medColor, health/55f));
        }

        public void Initialize(IViewFacade Facade, AlriVik.SOLVEDOR.GameState.Model.GameScreen Model)
        {
            this.facade = Facade;
            this.model = Model;
            Viewport vp = facade.Game.GraphicsDevice.Viewport;

            this.basicEffect = new BasicEffect(this.facade.GraphicsDevice);
            this.basicEffect.VertexColorEnabled = true;
            this.basicEffect.TextureEnabled = true;
            this.healthTexture = facade.ContentProvider.HealthTexture;

            this.crosshair = this.facade.ContentProvider.CrossHair;
            this.damageScreen = this.facade.ContentProvider.DamageScreen;

            this.GenerateRedScreen(this.facade.GraphicsDevice);

            Model.Engine.Player.Damaged += new EventHandler<AlriVik.SOLVEDOR.GameCore.HealthEventArgs>(Player_Damaged);
            Model.Engine.Player.Healed += new EventHandler<AlriVik.SOLVEDOR.GameCore.HealthEventArgs>(Player_Healed);
        }

        private void GenerateRedScreen(GraphicsDevice screen)
        {
            screen = this.facade.GraphicsDevice;
        }

        void Player_Healed(object sender, AlriVik.SOLVEDOR.GameCore.HealthEventArgs e)
        {
        }

        void Player_Damaged(object sender, AlriVik.SOLVEDOR.GameCore.HealthEventArgs e)
        {
            // Each hit restarts a one-second countdown, and Update subtracts the elapsed time from
            // it every frame.
            this.damagedTime = TimeSpan.FromSeconds(1);
        }

        

        public void Update(GameTime gameTime)
        {
            this.damagedTime -= gameTime.ElapsedGameTime;

            this.seconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Draw(GameTime gameTime)
        {
            Viewport vp = facade.GraphicsDevice.Viewport;
            
            this.facade.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            // The ".0" custom format prints the running seconds with one decimal digit, so 12.34
            // is shown as 12.3.
            facade.SpriteBatch.DrawString(facade.ContentProvider.MenuTitleFont, seconds.ToString(".0"), position, Color.DarkOrange);

            // Overlay strength is the missing share of a 100-point health scale: health 75 gives
            // alpha 0.25, and health 0 gives 1. All four colour channels receive the same value,
            // so under AlphaBlend the texture is tinted and faded together and is invisible at
            // full health.
            float alpha = 1 - this.model.Engine.Player.Health / 100f;

            Color c = new Color(alpha, alpha, alpha, alpha);

            facade.SpriteBatch.Draw(this.damageScreen, new Rectangle(0, 0, facade.GraphicsDevice.Viewport.Width, facade.GraphicsDevice.Viewport.Height), c);

            // The crosshair is centred by subtracting half its size from half the viewport, so on
            // an 800 by 600 viewport a 32-pixel texture lands at 384, 284. It is tinted gray over
            // a portalable surface and red otherwise.
            if (this.model.Engine.Player.IsCrossHairOverPortalableSurface)
            {
                this.facade.SpriteBatch.Draw(
                    this.crosshair,
                    new Rectangle(
                        vp.Width/2 - crosshair.Width/2,
                        vp.Height/2 - crosshair.Height/2,
                        crosshair.Width,
                        crosshair.Height), 
                    new Rectangle(0,0,crosshair.Width,crosshair.Height), Color.Gray);
            }
            else
            {
                this.facade.SpriteBatch.Draw(
                    this.crosshair,
                    new Rectangle(
                        vp.Width / 2 - crosshair.Width / 2,
                        vp.Height / 2 - crosshair.Height / 2,
                        crosshair.Width,
                        crosshair.Height),
                    new Rectangle(0, 0, crosshair.Width, crosshair.Height), Color.Red);
            }


            this.facade.SpriteBatch.End();
        }

        #endregion
    }
}
