/*
 * Loads, through the game state manager's content manager, the textures, fonts and videos that
 * views draw with, then prepares the Sound singleton. Views reach these assets through their
 * facade's ContentProvider; OpeningView, for instance, reads the group image and logo sizes when
 * it is built. The loads run first and the sound setup last, so a failed load stops before
 * Initialize and the volume calls.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace AlriVik.SOLVEDOR.GameState.View
{
    /// <summary>
    /// Holds the content shared by all views; each property stays null until LoadContent runs.
    /// </summary>
    internal class ViewContentProvider
    {
        /// <summary>
        /// The private setters mean only LoadContent assigns these properties, and calling it again
        /// reassigns every one of them from the content manager.
        /// </summary>
        public Video CreditsVideo { get; private set;}
        public Video BackgroundVideo { get; private set; }
        public Texture2D CursorTexture { get; private set; }
        public Texture2D GroupImagesTexture { get; private set; }
        public Texture2D LogoTexture { get; private set; }
        public Texture2D BlankTexture { get; private set; }
        public SpriteFont MenuItemFont { get; private set; }
        public SpriteFont MenuTitleFont { get; private set; }
        public SpriteFont GameTitleFont { get; private set; }
        public Texture2D GameLogo { get; private set; }
        public Texture2D ScrollbarBackgroundTexture { get; private set; }
        public Texture2D ScrollbarGripTexture { get; private set; }
        public Texture2D HealthTexture { get; private set; }
        public Texture2D CrossHair { get; private set; }
        public Texture2D DamageScreen { get; private set; }


        /// <summary>
        /// Must be called before any view that reads these properties is built, such as
        /// OpeningView's constructor.
        /// </summary>
        public void LoadContent(GameStateManager gameStateManager)
        {
            // Asset names are paths relative to the content manager's root and carry no file
            // extension. A missing asset makes Load throw, which leaves this property and every
            // later one null and skips the sound setup below.
            this.CursorTexture = gameStateManager.Content.Load<Texture2D>("Images/Cursor");
            this.GroupImagesTexture = gameStateManager.Content.Load<Texture2D>("Images/groupImages");
            this.LogoTexture = gameStateManager.Content.Load<Texture2D>("Images/logo");
            this.MenuItemFont = gameStateManager.Content.Load<SpriteFont>("Fonts/menuItemFont");
            this.MenuTitleFont = gameStateManager.Content.Load<SpriteFont>("Fonts/menuTitleFont");
            this.GameTitleFont = gameStateManager.Content.Load<SpriteFont>("Fonts/gameTitleFont");
            this.CreditsVideo = gameStateManager.Content.Load<Video>("Videos/credits");
            this.BackgroundVideo = gameStateManager.Content.Load<Video>("Videos/background");
            this.BlankTexture = gameStateManager.Content.Load<Texture2D>("Images/blank");
            this.GameLogo = gameStateManager.Content.Load<Texture2D>("Images/gameLogo");
            this.ScrollbarBackgroundTexture = gameStateManager.Content.Load<Texture2D>("Images/scrollBackground");
            this.ScrollbarGripTexture = gameStateManager.Content.Load<Texture2D>("Images/scrollGrip");
            this.HealthTexture = gameStateManager.Content.Load<Texture2D>("Images/HealthBar");
            this.CrossHair = gameStateManager.Content.Load<Texture2D>("Images/crosshair");
            this.DamageScreen = gameStateManager.Content.Load<Texture2D>("Images/damagescreen");

            // Both categories are set to 0 after loading, so each start is silent whatever was set
            // before.
            Sound sound = Sound.Instance;
            sound.Initialize();
            // 0.0 is the first entry in AudioScreen's soundOptions, so that menu first shows
            // Sound: Off. Its first Increase moves index 0 to 1, which is 0.5, shown as Sound:
            // Low.
            sound.SetVolume("Music", 0.0f);
            sound.SetVolume("Default", 0.0f);
        }
    }
}
