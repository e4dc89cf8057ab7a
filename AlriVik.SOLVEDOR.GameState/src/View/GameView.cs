/*
 * Updates and draws the running game screen, made up of a graphics engine, an AI engine and a list
 * of HUD overlays. Each frame Update advances the HUD objects, then graphics, then AI, unless
 * another screen covers this one. Draw is not gated that way; it renders the graphics engine first
 * and the HUD afterwards, so the overlays appear on top of the scene.
 */
using System.Collections.Generic;
using AlriVik.SOLVEDOR.GameCore.NPC;
using AlriVik.SOLVEDOR.Graphics;
using AlriVik.SOLVEDOR.GameState.View.HUD;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameState.View
{
    internal sealed class GameView : ViewBase<AlriVik.SOLVEDOR.GameState.Model.GameScreen>
    {
        private readonly IGraphicsEngine graphicsEngine;
        private readonly IAIEngine aiEngine;

        private List<IHUDObject> hudObjects;

        public GameView(IViewFacade facade, AlriVik.SOLVEDOR.GameState.Model.GameScreen model, IGraphicsEngine graphicsEngine, IAIEngine aiEngine)
            : base(facade, model)
        {
            if (graphicsEngine == null)
            {
                throw new System.ArgumentNullException("graphicsEngine");
            }
            if (aiEngine == null)
            {
                throw new System.ArgumentNullException("aiEngine");
            }

            this.graphicsEngine = graphicsEngine;
            this.aiEngine = aiEngine;
            // The HUD holds a new health display and the model's console, and each one is
            // initialized with the facade and model here, before any Update or Draw.
            hudObjects = new List<IHUDObject>();
            hudObjects.Add(new HUDHealth());
            hudObjects.Add(model.Console);
            foreach(IHUDObject hudObject in hudObjects)
            {
                hudObject.Initialize(this.Facade, this.Model);
            }
        }

        public override void Update(GameTime gameTime, bool coveredByScreen)
        {
            // When covered, the HUD, graphics and AI do not advance, and the base update is
            // skipped as well.
            if (coveredByScreen)
            {
                return;
            }

            foreach(IHUDObject hudObject in hudObjects)
            {
                hudObject.Update(gameTime);
            }
            this.graphicsEngine.Update(gameTime);
            this.aiEngine.Update(gameTime);

            base.Update(gameTime, coveredByScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            this.graphicsEngine.Draw(gameTime);
            foreach(IHUDObject hudObject in hudObjects)
            {
                hudObject.Draw(gameTime);
            }

            base.Draw(gameTime);
        }
    }
}
