/*
 * Renders the level editor: each uncovered update advances the graphics engine, and each draw
 * renders the scene and then the control's overlay help text.
 */
using System;
using AlriVik.SOLVEDOR.Graphics;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.GameState.Control;

namespace AlriVik.SOLVEDOR.GameState.View
{
	sealed class LevelEditorView : ViewBase<LevelEditorScreen>
	{
		readonly IGraphicsEngine graphicsEngine;
		readonly LevelEditorScreen model;
		readonly LevelEditorControl control;

		public LevelEditorView(IViewFacade facade, LevelEditorScreen model, LevelEditorControl control, IGraphicsEngine graphicsEngine)
			: base(facade, model)
		{
			if (graphicsEngine == null)
				throw new ArgumentNullException("graphicsEngine");

			this.graphicsEngine = graphicsEngine;
			this.model = model;
			this.control = control;
		}

		public override void Update(GameTime gameTime, bool coveredByScreen)
		{
			if (coveredByScreen)
				return;

			// Skipped while covered, so the scene is frozen under a pause menu but still drawn.
			graphicsEngine.Update(gameTime);

			base.Update(gameTime, coveredByScreen);
		}

		public override void Draw(GameTime gameTime)
		{
			graphicsEngine.Draw(gameTime);
			DrawOverlays();
			base.Draw(gameTime);
		}

		void DrawOverlays()
		{
			var spriteBatch = Facade.SpriteBatch;
			var spriteFont = Facade.ContentProvider.MenuItemFont;
			spriteBatch.Begin();
			// Drawn in its own Begin/End batch at (8, 8) after the scene, so the text sits on top.
			spriteBatch.DrawString(spriteFont, control.GetOverlayText(), new Vector2(8, 8), Color.Wheat);
			spriteBatch.End();
		}
	}
}
