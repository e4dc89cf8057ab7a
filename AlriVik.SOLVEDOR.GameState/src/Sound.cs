using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.GameState
{
	/// <summary>
	/// The game's sound: menu effects, game effects on the engine's events, and the menu and level
	/// music loops. Volumes are kept per category, "Default" for effects and "Music" for both
	/// loops, exactly as set; playback maps them from 0..MAX_VOLUME onto 0..1.
	/// </summary>
	public sealed class Sound
	{
		public const float MAX_VOLUME = 1.5f;

		private static readonly Sound instance = new Sound();

		private readonly Dictionary<string, float> volumes = new Dictionary<string, float> { { "Default", 1 }, { "Music", 1 } };
		private SoundEffect select, enter, portalShot, laserShot, teleport, rotation;
		private SoundEffectInstance backgroundMusic, gameMusic;
		private IGameEngine engine;

		public static Sound Instance
		{
			get { return instance; }
		}

		private Sound()
		{
		}

		/// <summary>
		/// Loads the sounds through the game's content manager.
		/// </summary>
		public void Initialize()
		{
			var content = GameStateManager.Contents;
			select = content.Load<SoundEffect>("Sounds/select");
			enter = content.Load<SoundEffect>("Sounds/enter");
			portalShot = content.Load<SoundEffect>("Sounds/portalShot");
			laserShot = content.Load<SoundEffect>("Sounds/laserShot");
			teleport = content.Load<SoundEffect>("Sounds/teleport");
			rotation = content.Load<SoundEffect>("Sounds/rotation");
			backgroundMusic = content.Load<SoundEffect>("Sounds/backgroundMusic").CreateInstance();
			backgroundMusic.IsLooped = true;
			gameMusic = content.Load<SoundEffect>("Sounds/gameMusic").CreateInstance();
			gameMusic.IsLooped = true;
			Update();
		}

		public void SetVolume(string category, float volume)
		{
			volumes[category] = volume;
			Update();
		}

		public float GetVolume(string category)
		{
			return volumes[category];
		}

		private float Playback(string category)
		{
			return Math.Clamp(volumes[category] / MAX_VOLUME, 0, 1);
		}

		private void Play(SoundEffect effect)
		{
			if (effect != null)
				effect.Play(Playback("Default"), 0, 0);
		}

		public void PlaySelect()
		{
			Play(select);
		}

		public void PlayEnter()
		{
			Play(enter);
		}

		public void PlayBackgroundMusic()
		{
			backgroundMusic?.Play();
		}

		public void StopBackgroundMusic()
		{
			backgroundMusic?.Stop();
		}

		public void PlayGameMusic()
		{
			gameMusic?.Play();
		}

		public void StopGameMusic()
		{
			gameMusic?.Stop();
		}

		public void PauseGameMusic()
		{
			gameMusic?.Pause();
		}

		public void ResumeGameMusic()
		{
			gameMusic?.Resume();
		}

		/// <summary>
		/// Plays effects on the given engine's events from now on, and no longer on the previous
		/// engine's.
		/// </summary>
		public void setGameEngine(IGameEngine gameEngine)
		{
			if (engine != null)
			{
				engine.PortalBulletShot -= Engine_PortalBulletShot;
				engine.LaserBulletShot -= Engine_LaserBulletShot;
				engine.Portaled -= Engine_Portaled;
				engine.RotationStarted -= Engine_RotationStarted;
			}
			engine = gameEngine;
			if (engine != null)
			{
				engine.PortalBulletShot += Engine_PortalBulletShot;
				engine.LaserBulletShot += Engine_LaserBulletShot;
				engine.Portaled += Engine_Portaled;
				engine.RotationStarted += Engine_RotationStarted;
			}
		}

		private void Engine_PortalBulletShot(IPortalBullet bullet)
		{
			Play(portalShot);
		}

		private void Engine_LaserBulletShot(ILaserBullet bullet)
		{
			Play(laserShot);
		}

		private void Engine_Portaled(ICharacter character)
		{
			Play(teleport);
		}

		private void Engine_RotationStarted(object sender, RotationEventArgs e)
		{
			Play(rotation);
		}

		/// <summary>
		/// Keeps the music loops at the music volume.
		/// </summary>
		public void Update()
		{
			if (backgroundMusic != null)
				backgroundMusic.Volume = Playback("Music");
			if (gameMusic != null)
				gameMusic.Volume = Playback("Music");
		}
	}
}
