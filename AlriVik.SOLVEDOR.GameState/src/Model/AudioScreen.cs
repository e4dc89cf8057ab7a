/*
 * Menu model for two volume levels held by the Sound singleton: game sound under the key "Default"
 * and background music under "Music". Choosing a volume item makes its key the current category.
 * Increase and Decrease then step that category's volume through a fixed list and rewrite that
 * item's label. Leaving the screen saves both volumes to the settings.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.DataContracts.Settings;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    internal sealed class AudioScreen : MenuScreenBase
    {
        MenuItem GameSoundSwitch;
        MenuItem BackgroundSoundSwitch;

        /// <summary>
        /// Starts as "Default", so Increase or Decrease before any item is chosen changes the game
        /// sound.
        /// </summary>
        string category = "Default";
        List<float> soundOptions = new List<float>() { 0.0f, 0.5f, 1.0f, 1.5f };

        Sound s = Sound.Instance;

        public AudioScreen(IModelFacade facade) : base(facade)
        {
            string sound = this.GetCurrentString(s.GetVolume("Default"));
            GameSoundSwitch = new MenuItem("Game " + sound, true);
            GameSoundSwitch.Selected += this.GameSound_Selected;
            this.AddItem(GameSoundSwitch);

            sound = this.GetCurrentString(s.GetVolume("Music"));
            BackgroundSoundSwitch = new MenuItem("Background " + sound, true);
            BackgroundSoundSwitch.Selected += this.BackgroundSound_Selected;
            this.AddItem(BackgroundSoundSwitch);

            var back = new MenuItem("Back", true);
            back.Selected += this.Back_Selected;
            this.AddItem(back);
        }

        public void Increase()
        {
            // A volume not in soundOptions gives index -1, so either step lands on 0.0 (Off).
            // Otherwise 1.0 at index 2 becomes 1.5 here, and a further press stays at index 3.
            int index = soundOptions.IndexOf(s.GetVolume(this.category));
            index++;
            index = Math.Min(soundOptions.Count-1, index);

            s.SetVolume(this.category, soundOptions[index]);
            String sound = this.GetCurrentString(soundOptions[index]);
            this.SetSoundString(sound);
        }

        public void Decrease()
        {
            // From 0.0 at index 0, the index becomes -1 and is clamped back to 0.
            int index = soundOptions.IndexOf(s.GetVolume(this.category));
            index--;
            index = Math.Max(0, index);

            s.SetVolume(this.category, soundOptions[index]);
            String sound = this.GetCurrentString(soundOptions[index]);
            this.SetSoundString(sound);
        }

        void Back_Selected(object sender, EventArgs e)
        {
            Facade.GoToOptionsScreen();
        }

        void GameSound_Selected(object sender, EventArgs e)
        {
            this.category = "Default";
        }

        void BackgroundSound_Selected(object sender, EventArgs e)
        {
            this.category = "Music";
        }

        string GetCurrentString(float v)
        {
            // Compares floats exactly, so any value other than 0.0, 0.5 or 1.0 reads as High.
            return v == 0.0f ? "Sound: Off" : v == 0.5f ? "Sound: Low" : v == 1.0f ? "Sound: Medium" : "Sound: High";
        }

        void SetSoundString(string sound)
        {
            // Only the label for the current category changes; any other category string leaves
            // both labels unchanged.
            if(category == "Music")
            {
                BackgroundSoundSwitch.Text = "Background " + sound;
            }
            else if(category == "Default")
            {
                GameSoundSwitch.Text = "Game " + sound;
            }
        }

        /// <summary>
        /// Leaving the screen stores the volumes, so the next start reapplies them.
        /// </summary>
        public override void OnExit()
        {
            Facade.UpdateSettingsData(new SettingsData { DefaultVolume = s.GetVolume("Default"), MusicVolume = s.GetVolume("Music") });
            base.OnExit();
        }
    }
}
