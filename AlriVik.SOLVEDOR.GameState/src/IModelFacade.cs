/*
 * Declares the operations screens use to reach the rest of the game. In the implementing facade,
 * each GoTo method, and PauseGame and SetAudio, builds a model, view and control and hands them to
 * the game state manager. The level, progress and settings methods pass through to storage.
 */
namespace AlriVik.SOLVEDOR.GameState
{
    using System.Collections.Generic;
    using AlriVik.SOLVEDOR.GameState.Model;
    using AlriVik.SOLVEDOR.MapEditor;
    using AlriVik.SOLVEDOR.DataContracts.Progress;
    using AlriVik.SOLVEDOR.DataContracts;
    using AlriVik.SOLVEDOR.DataContracts.Settings;

    /// <summary>
    /// What screens may ask for: moving between screens, level storage, progress, settings and
    /// window control.
    /// </summary>
    internal interface IModelFacade
    {
        void CreateCustomLevel(string levelName, LevelData levelData);

        void DeleteCustomLevel(string levelName);

        IEnumerable<string> GetCustomLevelNames();

        /// <summary>
        /// Reads the single save slot, because this and UpdateSaveGameData use the same fixed key.
        /// </summary>
        GameProgressData GetSaveGameData();

        void GoToAudioScreen();

        /// <summary>
        /// Loads only built-in levels through the content pipeline, so a custom level name does not
        /// resolve here.
        /// </summary>
        void GoToGameScreen(string levelName);

        void GoToCreditsScreen();

        void GoToLevelCompletedScreen(string levelName);

        void GoToLevelEditorLoadScreen();

        void GoToLevelEditorMenuScreen();

        void GoToLevelEditorNewScreen();

        void GoToLevelEditorPauseScreen(GameLevelEditor levelEditor);

        void GoToLevelEditorPlayPauseScreen(GameLevelEditor levelEditor);

        void GoToLevelEditorPlayScreen(GameLevelEditor levelEditor);

        void GoToLevelEditorScreen(GameLevelEditor levelEditor);

        void GoToLevelLostScreen(string levelName);

        void GoToLevelSelectorScreen();

        void GoToMainMenuScreen();

        void GoToOpeningScreen();

        void GoToOptionsScreen();

        void GoToQuitScreen();

        /// <summary>
        /// Runs the most recent matching screen's exit hooks and returns false if no screen on the
        /// stack matches.
        /// </summary>
        bool RemoveScreen(ScreenBase screen);

        LevelData LoadCustomLevel(string levelName);

        void PauseGame(string levelName);

        void SetAudio(string levelName);

        void QuitGame();

        void ToggleFullScreen();

        void UpdateCustomLevel(string levelName, LevelData levelData);

        void UpdateSaveGameData(GameProgressData saveGameData);
        
        SettingsData GetSettingsData();

        /// <summary>
        /// Volumes reach the sound system before the settings are saved.
        /// </summary>
        void UpdateSettingsData(SettingsData settings);

        /// <summary>
        /// Callers should check NextLevelExists first.
        /// </summary>
        void GoToLevelAfter(string levelName);

        /// <summary>
        /// False both for an unknown name and for the last level in the list.
        /// </summary>
        bool NextLevelExists(string levelName);
    }
}
