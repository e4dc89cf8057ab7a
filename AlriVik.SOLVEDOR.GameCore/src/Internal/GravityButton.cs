using System;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.Physics;
using AlriVik.SOLVEDOR.DataContracts;
using Microsoft.Xna.Framework;


namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	#region GravityButton
	internal sealed class GravityButton : IGravityButton
	{
		#region Events
		public event EventHandler<GravityButtonPressedArgs> ButtonPressed;
		#endregion
			
		#region Private Fields
		private readonly GameEngine gameEngine;
		private readonly IntVector3 translation;

		private readonly Quad surface;
		private readonly Vector3 up;

		private readonly Quaternion rotation;
		private readonly ButtonAction action;

		private readonly IPhysicsTriangle triangle1;
		private readonly IPhysicsTriangle triangle2;
		#endregion

		#region Public Properties
		public Quad Surface
		{
			get { return surface; }
		}

		public IntVector3 Translation
		{
			get { return translation; }
		}

		public Quaternion Rotation
		{
			get { return rotation; }
		}

		public ButtonAction Action
		{
			get { return action; }
		}
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the GravityButton class.
		/// </summary>
		/// <param name="gameEngine">The GameEngine.</param>
		/// <param name="translation">The position of the button.</param>
		/// <param name="surface">The surface of the button.</param>
		/// <param name="up">The vector representing the normal of the button.</param>
		/// <param name="rotation">The rotation applied to the world when pressed.</param>
		/// <param name="action">The action of the button's data.</param>
		/// <param name="triangle1">The first triangle of the surface.</param>
		/// <param name="triangle2">The second triangle of the surface.</param>
		public GravityButton(GameEngine gameEngine, IntVector3 translation, Quad surface, Vector3 up, Quaternion rotation, ButtonAction action, IPhysicsTriangle triangle1, IPhysicsTriangle triangle2)
		{
			this.gameEngine = gameEngine;
			this.translation = translation;
			this.surface = surface;
			this.up = up;
			this.rotation = rotation;
			this.action = action;
			this.triangle1 = triangle1;
			this.triangle2 = triangle2;
			// Both triangles of the quad share one handler, so a press on either half counts the
			// same.
			this.triangle1.EllipsoidCollided += new Action<TriangleSphereCollisionArgs>(Triangle_EllipsoidCollided);
			this.triangle2.EllipsoidCollided += new Action<TriangleSphereCollisionArgs>(Triangle_EllipsoidCollided);
		}
		#endregion

		#region Private Methods
		private void Triangle_EllipsoidCollided(TriangleSphereCollisionArgs args)
		{
			Character character;

			// ensure that the ellipsoid is touching the surface
			if (GameMath.Equals(args.Sphere.Rotation.Up, up, 0.01f))
			{
				// A press needs a hard landing, squared impact speed over 500, no turn already
				// running, and a sphere that belongs to a character.
				if (args.ImpactVelocity.LengthSquared() > 500 && !this.gameEngine.IsRotating && this.gameEngine.TryGetCharacter(args.Sphere, out character))
				{
					if (ButtonPressed != null)
					{
						// Listeners hear of the press before the world turn begins.
						ButtonPressed(this, new GravityButtonPressedArgs(this, character));
					}
					// The engine rotation check above prevents a second press from starting a turn
					// mid-rotation.
					gameEngine.RotateWorld(rotation);
				}
			}
		}
		#endregion
	}
	#endregion
}
