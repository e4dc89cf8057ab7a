/*
 * Drives screen navigation and persistence for the game state layer. Each GoTo method, and
 * PauseGame and SetAudio, builds one screen's model, view and control, then hands all three to the
 * game state manager's ChangeScreen. Each model gets this facade, each view gets the view facade,
 * and each control gets the control facade. The play screens also build a game engine, a graphics
 * engine and an AI engine from level data. Custom levels, progress and settings are passed
 * straight to their data-access objects. The level list is copied once at construction, and its
 * order decides which level comes next.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System;
    using AlriVik.SOLVEDOR.GameState.Control;
    using AlriVik.SOLVEDOR.GameState.DAL;
    using AlriVik.SOLVEDOR.GameState.Model;
    using AlriVik.SOLVEDOR.GameState.View;
    using AlriVik.SOLVEDOR.GameCore;
    using AlriVik.SOLVEDOR.GameCore.NPC;
    using AlriVik.SOLVEDOR.Graphics;
    using AlriVik.SOLVEDOR.MapEditor;
    using AlriVik.SOLVEDOR.DataContracts.Progress;
    using AlriVik.SOLVEDOR.DataContracts;
    using AlriVik.SOLVEDOR.DataContracts.Settings;

    internal sealed class ModelFacade : IModelFacade
    {
        private readonly IControlFacade controlFacade;
        private readonly ICustomLevelDAL customLevelDAL;
        private readonly GameStateManager gameStateManager;
        /// <summary>
        /// Level names in play order, fixed at construction; the position in this array drives the
        /// next-level lookup.
        /// </summary>
        private readonly string[] levels;
        private readonly IGameProgressDAL progressDAL;
        private readonly IViewFacade viewFacade;
        /// <summary>
        /// Taken from the game state manager at construction and used for removal by model.
        /// </summary>
        private readonly ScreenManager screenManager;
        private readonly ISettingsDAL settingsDAL;

        /// <summary>
        /// Throws ArgumentNullException for any null dependency before storing anything, so no
        /// field can end up null; an empty level sequence is accepted.
        /// </summary>
        public ModelFacade(GameStateManager gameStateManager, IViewFacade viewFacade, IGameProgressDAL progressDAL, IControlFacade controlFacade, IEnumerable<string> levels, ICustomLevelDAL customLevelDAL, ISettingsDAL settingsDAL)
        {
            if (gameStateManager == null)
                throw new ArgumentNullException("gameStateManager");

            if (viewFacade == null)
                throw new ArgumentNullException("viewFacade");

            if (progressDAL == null)
                throw new ArgumentNullException("progressDAL");

            if (controlFacade == null)
                throw new ArgumentNullException("controlFacade");

            if (levels == null)
                throw new ArgumentNullException("levels");

            if (customLevelDAL == null)
                throw new ArgumentNullException("customLevelDAL");

            if (settingsDAL == null)
                throw new ArgumentNullException("settingsDAL");

            this.gameStateManager = gameStateManager;
            this.viewFacade = viewFacade;
            this.progressDAL = progressDAL;
            this.controlFacade = controlFacade;
            // ToArray takes a snapshot, so later changes to the caller's sequence do not change
            // the level order.
            this.levels = levels.ToArray();
            this.customLevelDAL = customLevelDAL;
            this.screenManager = gameStateManager.ScreenManager;
            this.settingsDAL = settingsDAL;
        }

        /// <summary>
        /// Removal by model runs the screen's exit hooks in the screen manager, and the view's exit
        /// takes the entry out of its list.
        /// </summary>
        public bool RemoveScreen(ScreenBase screen)
        {
            return this.screenManager.Remove(screen);
        }

        /// <summary>
        /// Custom level create, delete, list, read and update calls go straight to the data-access
        /// object, with no checks here.
        /// </summary>
        public void CreateCustomLevel(string levelName, LevelData levelData)
        {
            this.customLevelDAL.Create(levelName, levelData);
        }

        public void DeleteCustomLevel(string levelName)
        {
            this.customLevelDAL.Delete(levelName);
        }

        public IEnumerable<string> GetCustomLevelNames()
        {
            return this.customLevelDAL.GetLevelsNames();
        }

        public GameProgressData GetSaveGameData()
        {
            // Progress is always read and written under this one fixed username key, here and in
            // UpdateSaveGameData.
            return this.progressDAL.Get("FakeUser");
        }

        public void GoToAudioScreen()
        {
            // The model is built with this facade, the view over the view facade and the control
            // over the control facade; all three then go to ChangeScreen together.
            var model = new AudioScreen(this);
            var view = new AudioManagerView(this.viewFacade, model);
            var control = new AudioManagerControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToCreditsScreen()
        {
            var model = new CreditsScreen(this);
            var view = new CreditsView(this.viewFacade, model);
            var control = new CreditsControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToGameScreen(string levelName)
        {
            var sound = Sound.Instance;
            // Menu music stops and game music starts; GoToMainMenuScreen does the reverse.
            sound.StopBackgroundMusic();
            sound.PlayGameMusic();

            // Each setup stage is timed on its own, and its duration in seconds is written to the
            // console.
            var stopwatch = Stopwatch.StartNew();
            // The level is loaded through the content pipeline by asset path; for example,
            // "Forest" becomes "Levels/Forest". A missing asset makes Load throw before any screen
            // change.
            var levelData = this.gameStateManager.Content.Load<LevelData>("Levels/" + levelName);
            stopwatch.Stop();
            Console.WriteLine("Loading the level file {0} seconds.", stopwatch.Elapsed.TotalSeconds);
            stopwatch = Stopwatch.StartNew();
            // The game engine is built first because the graphics engine and the AI engine both
            // take it.
            var gameEngine = GameCoreFactory.CreateEngine(levelData);
            stopwatch.Stop();
            Console.WriteLine("new GameEngine() took {0} seconds.", stopwatch.Elapsed.TotalSeconds);
            stopwatch = Stopwatch.StartNew();
            var graphicsEngine = new GraphicsEngine(gameEngine, this.gameStateManager.Content, this.gameStateManager.GraphicsDevice);
            stopwatch.Stop();
            Console.WriteLine("new GraphicsEngine() took {0} seconds.", stopwatch.Elapsed.TotalSeconds);
            stopwatch = Stopwatch.StartNew();
            var aiEngine = new AIEngine(gameEngine);
            stopwatch.Stop();
            Console.WriteLine("new AIEngine() took {0} seconds.", stopwatch.Elapsed.TotalSeconds);

            // The sound singleton gets the new engine before the game screen is created.
            sound.setGameEngine(gameEngine);
            var model = new GameScreen(this, levelName, gameEngine);
            var view = new GameView(this.viewFacade, model, graphicsEngine, aiEngine);
            var control = new GameControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelCompletedScreen(string levelName)
        {
            var model = new LevelCompletedScreen(this, levelName);
            var view = new LevelCompletedView(this.viewFacade, model);
            var control = new LevelCompletedControl(this.controlFacade, model);
            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorLoadScreen()
        {
            var model = new LevelEditorLoadScreen(this);
            var view = new LevelEditorLoadView(this.viewFacade, model);
            var control = new LevelEditorLoadControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorMenuScreen()
        {
            var model = new LevelEditorMenuScreen(this);
            var view = new LevelEditorMenuView(this.viewFacade, model);
            var control = new LevelEditorMenuControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorNewScreen()
        {
            var model = new LevelEditorNewScreen(this);
            var view = new LevelEditorNewView(this.viewFacade, model);
            var control = new LevelEditorNewControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorPauseScreen(GameLevelEditor levelEditor)
        {
            if (levelEditor == null)
                throw new ArgumentNullException("levelEditor");

            var model = new LevelEditorPauseScreen(this, levelEditor);
            var view = new LevelEditorPauseView(this.viewFacade, model);
            var control = new LevelEditorPauseControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorPlayPauseScreen(GameLevelEditor levelEditor)
        {
            var model = new LevelEditorPlayPauseScreen(this, levelEditor);
            var view = new LevelEditorPlayPauseView(this.viewFacade, model);
            // Uses the generic menu control directly, with no screen-specific subclass.
            var control = new MenuControlBase<LevelEditorPlayPauseScreen>(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorPlayScreen(GameLevelEditor levelEditor)
        {
            // The engine is built from the editor's current level data, so the level is played
            // exactly as it stands in the editor. The model keeps the editor and its level name,
            // while the view and control are the same types used for normal play.
            var gameEngine = GameCoreFactory.CreateEngine(levelEditor.GetLevelData());
            var graphicsEngine = new GraphicsEngine(gameEngine, this.gameStateManager.Content, this.gameStateManager.GraphicsDevice);
            var aiEngine = new AIEngine(gameEngine);

            var model = new LevelEditorPlayScreen(this, levelEditor.LevelName, gameEngine, levelEditor);
            var view = new GameView(this.viewFacade, model, graphicsEngine, aiEngine);
            var control = new GameControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelEditorScreen(GameLevelEditor levelEditor)
        {
            if (levelEditor == null)
                throw new ArgumentNullException("levelEditor");

            // This graphics engine draws the level editor instead of a game engine. It is given
            // back to the editor, and it is set to show goal bounds and gravity directions.
            var graphicsEngine = new GraphicsEngine(levelEditor, this.gameStateManager.Content, this.gameStateManager.GraphicsDevice);
            levelEditor.SetGraphicsEngine(graphicsEngine);
            graphicsEngine.SetDrawGoalBounds(true);
            graphicsEngine.SetDrawGravityDirections(true);

            var model = new LevelEditorScreen(this, levelEditor);
            // The control is made before the view because the view takes the control as an
            // argument.
            var control = new LevelEditorControl(this.controlFacade, model);
            var view = new LevelEditorView(this.viewFacade, model, control, graphicsEngine);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelLostScreen(string levelName)
        {
            var model = new LevelLostScreen(this, levelName);
            var view = new LevelLostView(this.viewFacade, model);
            var control = new LevelLostControl(this.controlFacade, model);
            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToLevelSelectorScreen()
        {
            // The selector gets a fresh read-only copy of the list, so it cannot change this
            // facade's level order.
            var model = new LevelSelectorScreen(this, new List<string>(this.levels).AsReadOnly());
            var view = new LevelSelectorView(this.viewFacade, model);
            var control = new LevelSelectorControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToMainMenuScreen()
        {
            var sound = Sound.Instance;
            sound.PlayBackgroundMusic();
            sound.StopGameMusic();

            var model = new MainMenuScreen(this);
            var view = new MainMenuView(this.viewFacade, model);
            var control = new MainMenuControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToOpeningScreen()
        {
            var model = new OpeningScreen(this);
            var view = new OpeningView(this.viewFacade, model);
            var control = new OpeningControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToOptionsScreen()
        {
            var model = new OptionsScreen(this);
            var view = new OptionsView(this.viewFacade, model);
            var control = new OptionsControl(this.controlFacade, model);
            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void GoToQuitScreen()
        {
            var model = new QuitScreen(this);
            var view = new QuitView(this.viewFacade, model);
            var control = new QuitControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public LevelData LoadCustomLevel(string levelName)
        {
            return this.customLevelDAL.Read(levelName);
        }

        public void PauseGame(string levelName)
        {
            // The pause screen and the in-game audio screen both carry the level name of the game
            // they interrupt.
            var model = new PauseScreen(this, levelName);
            var view = new PauseView(this.viewFacade, model);
            var control = new PauseControl(this.controlFacade, model);
            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void SetAudio(string levelName)
        {
            var model = new InGameAudioScreen(this, levelName);
            var view = new InGameAudioView(this.viewFacade, model);
            var control = new InGameAudioControl(this.controlFacade, model);

            this.gameStateManager.ChangeScreen(model, view, control);
        }

        public void QuitGame()
        {
            this.gameStateManager.Exit();
        }

        public void ToggleFullScreen()
        {
            this.gameStateManager.ToggleFullScreen();
        }

        public void UpdateCustomLevel(string levelName, LevelData levelData)
        {
            this.customLevelDAL.Update(levelName, levelData);
        }

        public void UpdateSaveGameData(GameProgressData saveGameData)
        {
            this.progressDAL.Update("FakeUser", saveGameData);
        }

        public SettingsData GetSettingsData()
        {
            return this.settingsDAL.GetSettings();
        }

        public void UpdateSettingsData(SettingsData settings)
        {
            var sound = Sound.Instance;
            // The new volumes are set on the sound singleton under the names "Default" and "Music"
            // before saving, so they stay applied even if the save then throws.
            sound.SetVolume("Default", settings.DefaultVolume);
            sound.SetVolume("Music", settings.MusicVolume);
            this.settingsDAL.UpdateSettings(settings);
        }

        /// <summary>
        /// Returns the index after levelName in the level array, or -1 when the name is absent.
        /// With levels A, B, C: B gives 2, C gives 3 (past the end), and X gives -1.
        /// </summary>
        private int IndexOfNextLevel(string levelName)
        {
            int index = Array.IndexOf(levels, levelName);
            if (index != -1)
            {
                return index + 1;
            }
            return index;
        }

        /// <summary>
        /// True only for a level that is present and not last. With levels A, B, C: A gives 1 and
        /// true, C gives 3 and false, and an unknown name gives -1 and false.
        /// </summary>
        public bool NextLevelExists(string levelName)
        {
            int next = IndexOfNextLevel(levelName);
            return next >= 0 && next < levels.Length;
        }

        /// <summary>
        /// Requires NextLevelExists(levelName) to be true. For the last level or an unknown one,
        /// the index is past the end or -1, and indexing the array throws IndexOutOfRangeException.
        /// </summary>
        public void GoToLevelAfter(string levelName)
        {
            int next = IndexOfNextLevel(levelName);
            string nextLevel = levels[next];
            GoToGameScreen(nextLevel);
        }
    }
}
