using System;
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;


namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	#region GravityRotation
	internal sealed class GravityRotation
	{
		#region Events
		/// <summary>
		/// Occurs when a rotation is started.
		/// </summary>
		public event EventHandler<RotationEventArgs> RotationStarted;

		/// <summary>
		/// Occurs when a rotation is updated.
		/// </summary>
		public event EventHandler<RotationEventArgs> RotationUpdated;

		/// <summary>
		/// Occurs when a rotation is ended.
		/// </summary>
		public event EventHandler<RotationEventArgs> RotationEnded;
		#endregion

		#region Members
		/// <summary>
		/// A whole gravity turn lasts two seconds of game time.
		/// </summary>
		private const float TotalLerpTime = 2.0f;
		/// <summary>
		/// Starting at the full time means a new instance is idle until Rotate is called.
		/// </summary>
		private float currentTime = TotalLerpTime;

		private Matrix currentRotation;
		private Matrix startRotation;
		private Matrix endRotation;
		private Matrix deltaRotation;

		private Quaternion startQ;
		private Quaternion endQ;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the interpolated rotation.
		/// </summary>
		public Matrix CurrentRotation
		{
			get { return currentRotation; }
		}

		/// <summary>
		/// Gets the start rotation.
		/// </summary>
		public Matrix StartRotation
		{
			get { return startRotation; }
		}

		/// <summary>
		/// Gets the end rotation.
		/// </summary>
		public Matrix EndRotation
		{
			get { return endRotation; }
		}

		/// <summary>
		/// Gets a value indicating whether the world is currently rotating.
		/// </summary>
		public bool IsRotating
		{
			// Rotating holds from Rotate, which resets the time to zero, until Update has added up
			// two seconds.
			get { return currentTime < TotalLerpTime; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the GravityRotation class.
		/// </summary>
		public GravityRotation()
			: this(Matrix.Identity)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GravityRotation class.
		/// </summary>
		/// <param name="initialRotation">The initial rotation.</param>
		public GravityRotation(Matrix initialRotation)
		{
			currentRotation = initialRotation;
			startRotation = initialRotation;
			endRotation = initialRotation;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Advances the current rotation.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public void Update(GameTime gameTime)
		{
			if (IsRotating)
			{
				// The clamp makes the last frame land exactly on the end, so the finish branch
				// below runs once.
				currentTime = Math.Min(currentTime + (float)gameTime.ElapsedGameTime.TotalSeconds, TotalLerpTime);
				// SmoothStep eases in and out: at one second of two the fraction is 0.5, near
				// either end it changes slowly.
				Quaternion q = Quaternion.Slerp(startQ, endQ, MathHelper.SmoothStep(0.0f, 1.0f, currentTime / TotalLerpTime));

				currentRotation = Matrix.CreateFromQuaternion(q);
				// The delta is the turn made so far relative to the start orientation.
				deltaRotation = Matrix.CreateFromQuaternion(q / startQ);

				if (RotationUpdated != null)
				{
					RotationUpdated(this,
						new RotationEventArgs(startRotation, endRotation, currentRotation, deltaRotation));
				}

				if (!IsRotating)
				{
					// The final matrix is snapped so float drift from interpolation does not pile
					// up over several turns.
					currentRotation = GameMath.SnapRotationMatrix(currentRotation);

					if (RotationEnded != null)
					{
						RotationEnded(this,
							new RotationEventArgs(startRotation, endRotation, currentRotation, deltaRotation));
					}
				}
			}
		}

		/// <summary>
		/// Rotates the world.
		/// </summary>
		/// <param name="rotation">The quaternion representing the rotation.</param>
		public void Rotate(Quaternion rotation)
		{
			// A second turn cannot start while one is running; callers must check IsRotating
			// first.
			if (IsRotating)
			{
				throw new InvalidOperationException();
			}
      
			this.startRotation = currentRotation;
			this.startQ = Quaternion.CreateFromRotationMatrix(currentRotation);
			// The new rotation is composed onto the current orientation, so turns accumulate.
			this.endQ = startQ * rotation;

			// The end matrix is snapped, while the eased path still follows the unsnapped
			// quaternion.
			this.endRotation = GameMath.SnapRotationMatrix(Matrix.CreateFromQuaternion(endQ));
			this.currentTime = 0.0f;

			if (RotationStarted != null)
			{
				// The start event carries an identity delta because no turn has happened yet.
				RotationStarted(this,
					new RotationEventArgs(startRotation, endRotation, currentRotation, Matrix.Identity));
			}
		}
		#endregion
	}
	#endregion
}
