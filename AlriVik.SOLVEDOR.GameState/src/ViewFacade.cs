/*
 * Bundles what views share: the graphics device, sprite batch, font, white texture, input service,
 * content provider, game and screen manager. It also lets a view remove itself from the screen
 * manager.
 */
using System;
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameState.View;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState
{
	sealed class ViewFacade : IViewFacade
	{
		readonly ViewContentProvider contentProvider;
		readonly GameStateManager game;
		readonly GraphicsDevice graphicsDevice;
		readonly IInputService inputService;
		readonly ScreenManager screenManager;
		readonly SpriteBatch spriteBatch;
		readonly SpriteFont spriteFont;
		readonly Texture2D whiteTex;

		/// <summary>
		/// Throws ArgumentNullException for a null device, batch, input service, font, texture or
		/// game.
		/// </summary>
		public ViewFacade(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, IInputService inputService, ViewContentProvider contentProvider, SpriteFont spriteFont, Texture2D whiteTex, GameStateManager game)
		{
			if (graphicsDevice == null)
				throw new ArgumentNullException("graphicsDevice");
			if (spriteBatch == null)
				throw new ArgumentNullException("spriteBatch");
			if (inputService == null)
				throw new ArgumentNullException("inputService");
			if (spriteFont == null)
				throw new ArgumentNullException("spriteFont");
			if (whiteTex == null)
				throw new ArgumentNullException("texture2D");
			if (game == null)
				throw new ArgumentNullException("GameStateManager");

			this.graphicsDevice = graphicsDevice;
			this.spriteBatch = spriteBatch;
			this.inputService = inputService;
			this.contentProvider = contentProvider;
			this.spriteFont = spriteFont;
			this.whiteTex = whiteTex;
			this.game = game;
			// The screen manager is read once here, so the game must create its ScreenManager
			// before this facade; GameStateManager.LoadContent does so.
			screenManager = game.ScreenManager;
		}

		public ViewContentProvider ContentProvider
		{
			get { return contentProvider; }
		}

		public GameStateManager Game
		{
			get { return game; }
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return graphicsDevice; }
		}

		public IInputService InputService
		{
			get { return inputService; }
		}

		public ScreenManager ScreenManager
		{
			get { return screenManager; }
		}

		public SpriteBatch SpriteBatch
		{
			get { return spriteBatch; }
		}

		public SpriteFont SpriteFont
		{
			get { return spriteFont; }
		}

		public Texture2D WhiteTex
		{
			get { return whiteTex; }
		}

		public bool RemoveScreen(ViewBase view)
		{
			// Passes on the result of ScreenManager.Remove for the view.
			return screenManager.Remove(view);
		}
	}
}
