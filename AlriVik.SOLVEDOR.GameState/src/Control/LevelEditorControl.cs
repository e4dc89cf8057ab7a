/*
 * Turns keyboard and mouse input into level editor actions on Model.Engine on each update. Held
 * keys pan or rotate continuously, pressed keys step the cursor, the orientation and the entity
 * choice, and mouse motion moves the cursor once it passes a threshold that adapts to speed. The
 * mouse is kept centered while the editor runs and released on Escape or exit; a covered screen
 * does nothing.
 */
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState.Control
{
	sealed class LevelEditorControl : ControlBase<LevelEditorScreen>
	{
		/// <summary>
		/// Counts updates since centering began; it is reset to zero whenever centering is off, so
		/// mouse deltas are ignored again after a pause.
		/// </summary>
		int centerCount;
		/// <summary>
		/// The effective threshold is (int)(mouseThresh * threshmult), and the multiplier stays
		/// between 1 and 8, so the threshold runs from 16 to 128 pixels.
		/// </summary>
		int mouseThresh = 16;
		float threshmult = 1.0f;

		public LevelEditorControl(IControlFacade facade, LevelEditorScreen model)
			: base(facade, model)
		{

		}

		/// <summary>
		/// Absolute mouse travel accumulated on each axis until it passes the threshold.
		/// </summary>
		int mouse_h;
		int mouse_v;

		public override void Update(GameTime gameTime, bool coveredByScreen)
		{
			if (coveredByScreen)
				return;

			centerCount++;

			Facade.IsCenteringMouse = true;
			var player = Model.Engine.Player;
			Vector3 vect = Vector3.Zero;

			// rot is set by either Control key, ctrl by either Alt key and place by either Shift
			// key.
			var rot = Facade.IsKeyDown(Keys.LeftControl) || Facade.IsKeyDown(Keys.RightControl);
			var ctrl = Facade.IsKeyDown(Keys.LeftAlt) || Facade.IsKeyDown(Keys.RightAlt);
			var place = Facade.IsKeyDown(Keys.LeftShift) || Facade.IsKeyDown(Keys.RightShift);

			// Held movement keys are ignored while Control is down, so Control+E cycles entities
			// instead of moving along Z.
			if (!rot)
			{
				if (Facade.IsKeyDown(Keys.A))
					vect.X -= 1;
				if (Facade.IsKeyDown(Keys.D))
					vect.X += 1;
				if (Facade.IsKeyDown(Keys.S))
					vect.Y += 1;
				if (Facade.IsKeyDown(Keys.W))
					vect.Y -= 1;
				if (Facade.IsKeyDown(Keys.Q))
					vect.Z -= 1;
				if (Facade.IsKeyDown(Keys.E))
					vect.Z += 1;

				if (vect != Vector3.Zero)
				{
					// Normalizing keeps diagonal input at unit length, for example A+W gives
					// (-0.707, -0.707, 0).
					vect.Normalize();
					if (ctrl)
						Model.Engine.Rotate(vect);
					else
						Model.Engine.Pan(vect);
				}
			}

			// Also continuous mouse detection.
			if (centerCount > 4)
			{
				// centerCount rises twice per update until it passes 4, so deltas are first read
				// on the third update after centering starts. A delta is previous minus current,
				// so moving the mouse right gives a negative X.
				var mouse_xd = Facade.PreviousMousePosition.X - Facade.MousePosition.X;
				var mouse_yd = Facade.PreviousMousePosition.Y - Facade.MousePosition.Y;

				mouse_h += System.Math.Abs(mouse_xd);
				mouse_v += System.Math.Abs(mouse_yd);
				var thresh = (int)(mouseThresh * threshmult);

				// Only axes whose accumulation passes the threshold move, by their raw delta.
				// Example: with threshmult 1 the threshold is 16, and 20 pixels of X travel moves
				// the cursor, leaves mouse_h at 4 and raises threshmult to 1.5, so the next step
				// needs 24.
				if ((mouse_xd != 0 || mouse_yd != 0) && (mouse_h > thresh || mouse_v > thresh))
				{
					Model.Engine.MoveCursor(new Vector3(mouse_h > thresh ? mouse_xd : 0, mouse_v > thresh ? mouse_yd : 0, 0));
					mouse_h %= thresh;
					mouse_v %= thresh;
					threshmult = System.Math.Min(threshmult * 1.5f, 8);
				}
				else
				{
					// Idle updates decay the multiplier toward 1 and drain the accumulators by the
					// drop in threshold: threshmult 1.5 becomes 1.425, the threshold falls from 24
					// to 22, and 2 is subtracted, floored at zero.
					threshmult *= 0.95f;
					if (threshmult < 1)
						threshmult = 1;
					var rem = thresh - (int)(mouseThresh * threshmult);
					mouse_h = System.Math.Max(mouse_h - rem, 0);
					mouse_v = System.Math.Max(mouse_v - rem, 0);
				}
			}
			else
				centerCount++;

			if (Facade.IsKeyPressed(Keys.Escape))
			{
				// Resets the warm-up and releases the mouse before pausing; the rest of this
				// update still runs.
				centerCount = 0;
				Facade.IsCenteringMouse = false;
				Model.Pause();
			}

			vect = Vector3.Zero;
			// Pressed keys step once per press; Left gives +X and Right gives -X.
			if (Facade.IsKeyPressed(Keys.Left))
				vect.X += 1;
			if (Facade.IsKeyPressed(Keys.Right))
				vect.X -= 1;
			if (Facade.IsKeyPressed(Keys.Up))
				vect.Y += 1;
			if (Facade.IsKeyPressed(Keys.Down))
				vect.Y -= 1;
			if (Facade.IsKeyPressed(Keys.Add))
				vect.Z += 1;
			if (Facade.IsKeyPressed(Keys.Subtract))
				vect.Z -= 1;
			if (vect != Vector3.Zero)
			{
				if (rot)
					Model.Engine.Rotate(vect);
				else
				{
					// With Shift held, an entity is placed at the cursor before each step, so the
					// cells the cursor leaves keep a placed entity.
					if (place)
						Model.Engine.PlaceEntity();
				
					Model.Engine.MoveCursor(vect);
				}
			}

			// rotate orientation!
			vect = Vector3.Zero;
			if (Facade.IsKeyPressed(Keys.I))
				vect.Y -= 1;
			if (Facade.IsKeyPressed(Keys.K))
				vect.Y += 1;
			if (Facade.IsKeyPressed(Keys.J))
				vect.X -= 1;
			if (Facade.IsKeyPressed(Keys.L))
				vect.X += 1;
			if (Facade.IsKeyPressed(Keys.U))
				vect.Z -= 1;
			if (Facade.IsKeyPressed(Keys.O))
				vect.Z += 1;
			if (vect != Vector3.Zero)
				Model.Engine.RotateOrientation(vect);

			if (!Facade.IsCenteringMouse)
				centerCount = 0;

			if (Facade.IsKeyPressed(Keys.Enter) || Facade.IsKeyPressed(Keys.Space) || Facade.IsMouseButtonPressed(MouseButton.Left))
				Model.Engine.PlaceEntity();
			if (Facade.IsKeyPressed(Keys.Delete) || Facade.IsKeyPressed(Keys.Back) || Facade.IsMouseButtonPressed(MouseButton.Right))
				Model.Engine.EraseEntity();
			// With Control held, M and E cycle texture or entity, and Shift is passed on as the
			// flag.
			if (rot)
			{
				if (Facade.IsKeyPressed(Keys.M))
					Model.Engine.CycleTexture(place);
				if (Facade.IsKeyPressed(Keys.E))
					Model.Engine.CycleEntity(place);
			}

			base.Update(gameTime, coveredByScreen);
		}

		/// <summary>
		/// Releases mouse centering so the cursor is freed when the editor screen exits.
		/// </summary>
		public override void OnExit()
		{
			Facade.IsCenteringMouse = false;
			base.OnExit();
		}

		/// <summary>
		/// Replaces the engine's placeholder tokens with key labels for the on-screen help text.
		/// </summary>
		public string GetOverlayText()
		{
			var x = Model.Engine.GetOverlayText();
			x = x.Replace("{{MATERIAL}}", "Ctrl-M");
			x = x.Replace("{{NAME}}", "Ctrl-N");
			x = x.Replace("{{BOUNDS}}", "Ctrl-B");
			x = x.Replace("{{ENTITY}}", "Ctrl-(Shift)-E");	
			return x;
		}
	}
}
