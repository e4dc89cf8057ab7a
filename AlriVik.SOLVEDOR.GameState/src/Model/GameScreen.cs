/*
 * Runs one level. It keeps the level name and engine, and each frame it advances the engine and
 * the sound singleton while nothing covers it. It turns the engine's completed and lost events
 * into facade calls that switch to the result screens. Pausing stops game music before the facade
 * shows the pause screen, and the level name is passed on to each of these screens.
 */
using AlriVik.SOLVEDOR.GameCore;
using Microsoft.Xna.Framework;
using System;
using AlriVik.SOLVEDOR.GameState.View.HUD;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    class GameScreen : ScreenBase
    {
        private readonly string levelName;
        private readonly IGameEngine gameEngine;

        public string LevelName { get { return levelName; } }
        public IGameEngine Engine { get { return gameEngine; } }
        public bool ShowConsole { get; set; }
        public HUDSerialConsole Console = new HUDSerialConsole();

        public GameScreen(IModelFacade facade, string levelName, IGameEngine gameEngine) : base(facade)
        {
            if (levelName == null) throw new ArgumentNullException("levelName");
            if (gameEngine == null) throw new ArgumentNullException("gameEngine");
            
            this.levelName = levelName;
            this.gameEngine = gameEngine;
            // Subscribing here links the engine's end states to screen changes, and the handlers
            // are virtual so subclasses can route them elsewhere.
            this.gameEngine.GameCompleted += GameEngine_GameCompleted;
            this.gameEngine.GameLost += GameEngine_GameLost;
        }
        
        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            // When another screen sits on top, such as the pause menu, both the engine and sound
            // skip updating, which holds the game still.
            if (coveredByScreen) return;

            Engine.Update(gameTime);
			Sound s = Sound.Instance;
			s.Update();
            base.Update(gameTime, coveredByScreen);
        }

        protected virtual void GameEngine_GameCompleted(object sender, EventArgs e)
        {
            Facade.GoToLevelCompletedScreen(levelName);
        }

        protected virtual void GameEngine_GameLost(object sender, EventArgs e)
        {
            Facade.GoToLevelLostScreen(levelName);
        }

        public virtual void PauseGame()
        {
            Sound s = Sound.Instance;
            s.PauseGameMusic();
            Facade.PauseGame(levelName);
        }

        public virtual void SetAudio()
        {
            Facade.SetAudio(levelName);
        }
    }
}
