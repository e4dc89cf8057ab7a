/*
 * Runs a level from the editor as a game screen, and when it is won, lost or paused, navigates to
 * editor screens through the facade. Each of these paths passes along the same editor instance it
 * was given.
 */
using System;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.MapEditor;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class LevelEditorPlayScreen : GameScreen
    {
        private readonly GameLevelEditor levelEditor;

        public LevelEditorPlayScreen(IModelFacade facade, string levelName, IGameEngine gameEngine, GameLevelEditor levelEditor)
            : base(facade, levelName, gameEngine)
        {
            // Checked up front because every exit path hands this editor to a facade navigation
            // call.
            if (levelEditor == null)
            {
                throw new ArgumentNullException("levelEditor");
            }
            this.levelEditor = levelEditor;
        }

        protected override void GameEngine_GameCompleted(object sender, EventArgs e)
        {
            Facade.GoToLevelEditorScreen(levelEditor);
        }

        /// <summary>
        /// Losing goes to the same place as winning, so both outcomes return to the editor.
        /// </summary>
        protected override void GameEngine_GameLost(object sender, EventArgs e)
        {
            Facade.GoToLevelEditorScreen(levelEditor);
        }

        public override void PauseGame()
        {
            Facade.GoToLevelEditorPlayPauseScreen(levelEditor);
        }
    }
}
