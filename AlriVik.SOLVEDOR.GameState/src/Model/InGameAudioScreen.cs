/*
 * Menu for adjusting two volume categories in four fixed steps: "Default" for game sounds and
 * "Music" for the background. Selecting a row picks which category Increase and Decrease act on.
 * Those step through the option list, write the volume to the sound singleton and relabel only the
 * chosen row. Leaving the screen saves both volumes through the facade.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.DataContracts.Settings;

namespace AlriVik.SOLVEDOR.GameState.Model
{
    sealed class InGameAudioScreen : MenuScreenBase
    {
        private readonly string levelName;
        private MenuItem GameSoundSwitch;
        private MenuItem BackgroundSoundSwitch;

		public InGameAudioScreen(IModelFacade facade, string levelName) : base(facade)
        {
            if (levelName == null) throw new ArgumentNullException("levelName");

            this.levelName = levelName;
			s = Sound.Instance;
			// Field initializers run before this body, so category is already "Default" here and
			// the first label reads the game volume.
			string current = GetCurrentString(s.GetVolume(category));

            GameSoundSwitch = new MenuItem("Game " + current, true);
            GameSoundSwitch.Selected += GameSound_Selected;
			AddItem(GameSoundSwitch);
			current = GetCurrentString(s.GetVolume("Music"));

			BackgroundSoundSwitch = new MenuItem("Background "+ current, true);
            BackgroundSoundSwitch.Selected += BackgroundSound_Selected;
			AddItem(BackgroundSoundSwitch);
            MenuItem backItem = new MenuItem("Back", true);
            backItem.Selected += Back_Selected;
            AddItem(backItem);
        }

		string category = "Default";
		/// <summary>
		/// Volume steps in order; labels map 0, 0.5 and 1 to Off, Low and Medium, with anything
		/// else shown as High.
		/// </summary>
		List<float> soundOptions = new List<float> { 0, 0.5f, 1, 1.5f };
		Sound s;

		// Increase audio
		public void Increase()
		{
			// A volume not in the list gives -1, so Increase moves to the first step (0) rather
			// than one above.
			int index = soundOptions.IndexOf(s.GetVolume(category));
			index += 1;
			// Clamped at the top: from 1.5 the index stays at 3.
			index = Math.Min(soundOptions.Count - 1, index);
			s.SetVolume(category, soundOptions[index]);
			string sound = GetCurrentString(soundOptions[index]);
			SetSoundString(sound);
		}

		// Decrease audio
		public void Decrease()
		{
			int index = soundOptions.IndexOf(s.GetVolume(category));
			index -= 1;
			// Clamped at the bottom: from 0, or from a volume not in the list (-1 becomes -2), it
			// stays at index 0.
			index = Math.Max(0, index);
			s.SetVolume(category, soundOptions[index]);
			string sound = GetCurrentString(soundOptions[index]);
			SetSoundString(sound);
		}

        void GameSound_Selected(object sender, EventArgs e)
        {
            category = "Default";
        }

        void BackgroundSound_Selected(object sender, EventArgs e)
        {
            category = "Music";
        }

		// Get a text representing level.
		string GetCurrentString(float v)
		{
			string sound;
			if (v == 0)
				sound = "Sound: Off";
			else if (v == 0.5f)
				sound = "Sound: Low";
			else if (v == 1)
				sound = "Sound: Medium";
			else
				sound = "Sound: High";
			return sound;
		}

		// Set the sound text of item.
		void SetSoundString(string sound)
		{
			// Find which item to set
			if (category == "Music")
			{
				BackgroundSoundSwitch.Text = "Background " + sound;
			}
			else if (category == "Default")
			{
				GameSoundSwitch.Text = "Game " + sound;
			}
		}
        
        void Back_Selected(object sender, EventArgs e)
        {
            Facade.RemoveScreen(this);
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
