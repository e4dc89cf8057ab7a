/*
 * Drives the non-player characters: each engine spider is wrapped in a SpiderAgent and each
 * rotating or six-sided turret in a TurretAgent, and all agents are updated once per frame. The
 * spider list follows the engine's SpiderAdded and SpiderRemoved events, while turrets are
 * gathered only at construction. The path planner is static and shared by all SpiderAgents, and it
 * is set here only if the engine has at least one spider at construction. Agents reach the engine
 * through this class for ray tests, debug shapes and player state.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC
{
    using System;
    using System.Collections.Generic;
    using AlriVik.SOLVEDOR.Framework;
    using AlriVik.SOLVEDOR.GameCore.NPC.Spider;
    using AlriVik.SOLVEDOR.GameCore.NPC.Turret;
    using Microsoft.Xna.Framework;

    public sealed class AIEngine : IAIEngine
	{
		/// <summary>
		/// Gates all debug drawing; debugLines is created in the constructor only when this is true
		/// at that point.
		/// </summary>
		private bool debug;
        /// <summary>
        /// For each spider agent, the path lines it currently has drawn, so they can be removed
        /// before its new path is drawn.
        /// </summary>
        private Dictionary<SpiderAgent, HashSet<DebugLine>> debugLines;

	    private IGameEngine engine;
		private IEnumerable<ITile> tiles;
        private List<SpiderAgent> spiderAgents;
        private List<TurretAgent> turretAgents;

        public AIEngine(IGameEngine gameEngine)
        {
            if (debug)
            {
                this.debugLines = new Dictionary<SpiderAgent, HashSet<DebugLine>>();
            }
            spiderAgents = new List<SpiderAgent>();
            turretAgents = new List<TurretAgent>();
            this.engine = gameEngine;
			this.tiles = this.engine.Cubes;

            // Spiders already present are wrapped first; spiders added later arrive through the
            // SpiderAdded handler subscribed below.
            foreach (var spider in this.engine.Spiders)
            {
                this.AddSpider(spider);
            }

            if (this.spiderAgents.Count > 0)
            {
                // One planner is built from the level's tiles and shared by every spider agent.
                SpiderAgent.SetPlanner(new SpiderPathPlanner(this.tiles));
            }

            this.engine.SpiderAdded += this.AddSpiderHandler;
            this.engine.SpiderRemoved += this.RemoveSpider;

            foreach (var turret in this.engine.SixSidedTurrets)
            {
                AddTurret(turret);
            }

            foreach (var turret in this.engine.RotatingTurrets)
            {
                AddTurret(turret);
            }

            if (this.debug)
            {
                // Debug mode draws the whole navigation graph once: a sphere of radius 2 at each
                // node and a line for each edge.
                foreach (var node in SpiderAgent.PathPlanner.navGraph.Vertices)
                {
                    this.engine.AddDebugShape(new DebugSphere(node.Position, 2.0f));
                }

                foreach (var edge in SpiderAgent.PathPlanner.navGraph.Edges)
                {
                    this.engine.AddDebugShape(new DebugLine(edge.Source.Position, edge.Target.Position));
                }
            }
            
        }

        // turretAgents are created from the engines IRotatingTurret, ISixSidedTurret etc.
        // The AIEngine is also responsible to change the TurretAgents state.
        private void AddTurret(ITurret turret)
        {
            TurretAgent turretAgent = null;
            
            // Does not need to have a value, some turret do not need an AiEngine those are already controlled by the GameEngine.
            if (turret is IRotatingTurret)
            {
                // Rotating is tested first, so a turret implementing both interfaces gets a
                // rotating agent.
                turretAgent = new RotatingTurretAgent((IRotatingTurret)turret, this);
            }
            else if(turret is ISixSidedTurret)
            {
                turretAgent = new SixSidedTurretAgent((ISixSidedTurret)turret, this);
            }
            // Turrets of neither kind get no agent and are never updated here.
            if(turretAgent != null)
                this.turretAgents.Add(turretAgent);
        }


		private void AddSpider(ISpider spider)
		{
            var spiderAgent = new SpiderAgent(spider, this);
            this.spiderAgents.Add(spiderAgent);
        }

		private void AddSpiderHandler(object sender, EventArgs args)
		{
			// The cast throws InvalidCastException if the event passes any other argument type.
			var spiderArgs = (ItemAddedEventArgs<ISpider>)args;
			this.AddSpider(spiderArgs.Item);
        }

        private void RemoveSpider(object sender, EventArgs args)
        {
            // Each agent's spider is compared against the removed spider and the first match is
            // removed; at most one agent goes per event.
            var tile = (ItemRemovedEventArgs<ISpider>) args;

            for (int i = 0; i < spiderAgents.Count; i++)
            {
                // A removed spider with no matching agent leaves the list unchanged.
                if (spiderAgents[i].Spider.Equals(tile.Item))
                {
                    this.spiderAgents.RemoveAt(i);
                    break;
                }
            }
        }

        public IEnumerable<ITile> Tiles
        {
            get { return this.tiles; }
        }

        /// <summary>
        /// Turret agents run before spider agents, and only the spiders receive the game time.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // update TurretAgents
            foreach (var turretAgent in turretAgents)
            {
                turretAgent.Update();
            }

            foreach (var spiderAgent in this.spiderAgents)
            {
                spiderAgent.Update(gameTime);

                // On each frame with a path, the agent's old lines are removed and its current
                // path is drawn anew, so the display follows replanning.
                if (this.debug && spiderAgent.Path != null)
                {
                    
                    // The line set is created on the first frame this agent has a path.
                    if (!this.debugLines.ContainsKey(spiderAgent))
                    {
                        this.debugLines.Add(spiderAgent, new HashSet<DebugLine>());
                    }

                    foreach (var debugLine in this.debugLines[spiderAgent])
                    {
                        this.engine.RemoveDebugShape(debugLine);
                    }

                    this.debugLines[spiderAgent].Clear();

                    foreach (var edge in spiderAgent.Path)
                    {
                        var line = new DebugLine(edge.Source.Position, edge.Target.Position);
                        this.debugLines[spiderAgent].Add(line);
                        this.engine.AddDebugShape(line);
                    }
                }
            }
        }

        /// <summary>
        /// Does not require an agent, already bound to an NPC.
        /// </summary>
		public void AddDebugShape(DebugShape shape)
		{
			// Only lines and spheres are forwarded, each cast to its concrete type; any other
			// DebugShape subclass is ignored.
			if (shape is DebugLine)
				this.engine.AddDebugShape((DebugLine)shape);
			else if (shape is DebugSphere)
				this.engine.AddDebugShape((DebugSphere)shape);
		}

        /// <summary>
        /// Does not require an agent, already bound to an NPC.
        /// </summary>
		public void RemoveDebugShape(DebugShape shape)
		{
			if (shape is DebugLine)
				this.engine.RemoveDebugShape((DebugLine)shape);
			else if (shape is DebugSphere)
				this.engine.RemoveDebugShape((DebugSphere)shape);
		}

        internal List<SpiderAgent> SpiderAgents
        {
            get { return this.spiderAgents; }
        }
        
		//  Given a ray returns the closest point that intersects with a wall.
		public RayCollisionResult? Intersects(Ray ray)
		{
			// Normalizes this local copy of the ray, so the engine gets a unit direction and the
			// caller's ray is unchanged.
			ray.Direction.Normalize();
			return this.engine.Intersects(ray);
		}

		internal bool PlayerIsOnGround()
		{
			return this.engine.Player.IsOnGround;
		}

	    public Vector3 GetPlayerPosition()
	    {
	        // Turret range checks measure from this eye position, not from the player's center.
	        return this.engine.Player.EyePosition;
	    }
	}
}
