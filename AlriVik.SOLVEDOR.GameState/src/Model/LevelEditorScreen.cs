/*
 * Hosts the level editor as a screen. It forwards frame updates to the editor only while uncovered
 * and returns to the main menu when the editor raises completion. On Pause it asks the facade for
 * the editor's pause screen, passing the same editor instance.
 */
using AlriVik.SOLVEDOR.MapEditor;
using Microsoft.Xna.Framework;
using System;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    sealed class LevelEditorScreen : ScreenBase
    {
        private readonly GameLevelEditor levelEditor;

        public GameLevelEditor Engine { get { return levelEditor; } }

        public LevelEditorScreen(IModelFacade facade, GameLevelEditor levelEditor) : base(facade)
        {
            if (levelEditor == null) throw new ArgumentNullException("levelEditor");
            
            this.levelEditor = levelEditor;
            this.levelEditor.GameCompleted += GameEngine_GameCompleted;
        }
        
        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            // Covered means another screen is on top, so the editor is frozen.
            if (coveredByScreen) return;

            Engine.Update(gameTime);
            base.Update(gameTime, coveredByScreen);
        }

        private void GameEngine_GameCompleted(object sender, EventArgs e)
        {
            Facade.GoToMainMenuScreen();
        }

        public void Pause()
        {
            Facade.GoToLevelEditorPauseScreen(levelEditor);
        }
    }
}
