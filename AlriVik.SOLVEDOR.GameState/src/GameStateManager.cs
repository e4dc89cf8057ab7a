/*
 * Runs the game. The constructor sets up graphics and content, and LoadContent wires the control,
 * view and model facades to the data stores and the level list, then opens the first screen. Each
 * frame hands update and draw to the ScreenManager, and ChangeScreen pushes a model, view and
 * control together after null checks.
 */
using System;
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameState.Model;
using AlriVik.SOLVEDOR.GameState.View;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameState.DAL;
using Microsoft.Xna.Framework.Content;

namespace AlriVik.SOLVEDOR.GameState
{
	sealed class GameStateManager : Game
	{
		readonly IInputService inputService;
		readonly GraphicsDeviceManager graphics;
		/// <summary>
		/// Static so Contents can be reached without an instance; the constructor assigns it.
		/// </summary>
		static ContentManager contents;
		ScreenManager screenManager;
		IControlFacade controlFacade;
		IViewFacade viewFacade;
		IModelFacade modelFacade;

		public ScreenManager ScreenManager
		{
			get { return screenManager; }
		}

		public GraphicsDeviceManager Graphics
		{
			get { return graphics; }
		}

		public static ContentManager Contents
		{
			get { return contents; }
		}

		public GameStateManager(IInputService inputService)
		{
			if (inputService == null)
				throw new ArgumentNullException("inputService");

			this.inputService = inputService;
			graphics = new GraphicsDeviceManager(this);
			// Asks for a 24-bit depth buffer with 8 stencil bits.
			graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
			// Portal views need occlusion queries, which only the HiDef profile has.
			graphics.GraphicsProfile = GraphicsProfile.HiDef;
			Content.RootDirectory = "Content";
			contents = Content;
			Window.Title = "Pivot";
			Window.AllowUserResizing = true;
		}

		protected override void LoadContent()
		{
			controlFacade = new ControlFacade(inputService);

			// This local contents hides the static field; it holds the view content provider, not
			// the ContentManager.
			var contents = new ViewContentProvider();
			contents.LoadContent(this);

			// The ScreenManager has to exist before the ViewFacade is built, because the
			// ViewFacade constructor reads game.ScreenManager.
			screenManager = new ScreenManager(this, contents);

			viewFacade = new ViewFacade(GraphicsDevice, new SpriteBatch(GraphicsDevice), inputService, contents, Content.Load<SpriteFont>("GuiSpriteFont"), Content.Load<Texture2D>("WhiteRect"), this);
			DebugMode.debugFont = viewFacade.SpriteFont;
			var progressDAL = new GameProgressDAL();
			var customlevelDAL = new CustomLevelDAL();
			var settingsDAL = new SettingsDAL();
			// The campaign levels go to the model facade in this order.
			string[] levels = new string[] { "Bienvenue!", "What is going on", "Oooh a button", "Lava Hurts", "Button Intro", "Portal Intro", "Hot Spider", "Spiders", "Gravity", "StaticPortals", "Relativity", "Lava Falls", "Placement", "Level A" };
			modelFacade = new ModelFacade(this, viewFacade, progressDAL, controlFacade, levels, customlevelDAL, settingsDAL);

			try
			{
				// Reapplies the stored settings at startup; any exception here is swallowed and
				// startup goes on.
				modelFacade.UpdateSettingsData(modelFacade.GetSettingsData());
			}
			catch { }

			modelFacade.GoToOpeningScreen();

			base.LoadContent();
		}

		public void ToggleFullScreen()
		{
			graphics.ToggleFullScreen();
			// After the toggle, the back buffer is sized to the desktop display mode and the
			// changes are applied.
			graphics.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
			graphics.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
			graphics.ApplyChanges();
		}

		internal void ChangeScreen(ScreenBase model, ViewBase view, AlriVik.SOLVEDOR.GameState.Control.ControlBase control)
		{
			if (model == null)
				throw new ArgumentNullException("model");
			if (view == null)
				throw new ArgumentNullException("view");
			if (control == null)
				throw new ArgumentNullException("control");

			screenManager.PushScreen(model, view, control);
		}

		protected override void Update(GameTime gameTime)
		{
			// Screens update only while the window is active, with the system cursor hidden; while
			// inactive the cursor shows and the screens are not updated, and Draw does not check
			// IsActive.
			if (IsActive)
			{
				IsMouseVisible = false;
				// Screens read input before inputService.Update runs for this frame.
				screenManager.Update(gameTime);
				inputService.Update();
			}
			else
				IsMouseVisible = true;


			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			screenManager.Draw(gameTime);
			base.Draw(gameTime);
		}
	}
}
