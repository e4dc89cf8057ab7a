/*
 * Turns keyboard and mouse state into gameplay each frame: console use, movement relative to the
 * player's facing, jumping, mouse look, portal shots, pausing and the audio screen. While covered
 * it only stops mouse centering. While the console is open and waiting for input, keys go to the
 * console and gameplay input is skipped.
 */
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState.Control
{
	internal sealed class GameControl : ControlBase<GameScreen>
	{
		/// <summary>
		/// Counts frames since mouse centering began; mouse look waits until this passes 4. It
		/// starts at 0 and is reset by pause and audio.
		/// </summary>
		int centerCount;
		public GameControl(IControlFacade facade, GameScreen model)
			: base(facade, model)
		{
		}

		public override void Update(GameTime gameTime, bool coveredByScreen)
		{
			if (coveredByScreen)
			{
				Facade.IsCenteringMouse = false;
				return;
			}

			if (Facade.IsKeyPressed(Keys.OemTilde))
			{
				Model.ShowConsole = !Model.ShowConsole;
				Model.Console.Text.IgnoreKey(Keys.OemTilde);
			}

			if (Model.ShowConsole)
			{
				if (Model.Console.Text.Submitted)
				{
					Model.Console.Execute(Model.Console.Text.Input);
	                Model.Console.Text.Submitted = false;
	                Model.Console.Text.Canceled = false;
					Model.Console.Text.Clear();
					Model.ShowConsole = false;
				}
				else if (Model.Console.Text.Canceled)
				{
					Model.Console.Text.Clear();
					Model.Console.Text.Submitted = false;
					Model.Console.Text.Canceled = false;
					Model.ShowConsole = false;
				}
				else
				{
					Facade.GetPressedKeys();
					Model.Console.Text.Update(Facade);
					// Returning here skips gameplay input and base.Update while the console is
					// still taking text.
					return;
				}
			}

            // This always runs once the console is closed or has just finished, so gameplay input
            // resumes on that same frame.
            centerCount++;
			Facade.IsCenteringMouse = true;
			ICharacter player = Model.Engine.Player;
			Vector2 move = Vector2.Zero;
			if (Facade.IsKeyDown(Keys.A))
			{
				move.X -= 1;
			}
			if (Facade.IsKeyDown(Keys.D))
			{
				move.X += 1;
			}
			if (Facade.IsKeyDown(Keys.S))
			{
				move.Y += 1;
			}
			if (Facade.IsKeyDown(Keys.W))
			{
				move.Y -= 1;
			}
			if (move != Vector2.Zero)
			{
				// Makes diagonal speed match straight speed: W+D gives (1,-1), about 1.41 long,
				// which becomes about (0.71,-0.71).
				move.Normalize();
			}

			// The key vector is in screen terms, so it is rotated by the player's horizontal
			// facing to become a world direction.
			player.MoveDirection = GameMath.Rotate(move, player.HorizontalRotation);
			if (Facade.IsKeyPressed(Keys.Space) && player.IsOnGround)
			{
				player.Jump();
			}
			// Both increments run on frames up to the threshold, so after a reset the count goes
			// 2, 4, 5 and mouse look begins on the third frame.
			if (centerCount > 4)
			{
				player.HorizontalRotation -= (Facade.PreviousMousePosition.X - Facade.MousePosition.X) * 0.01f;
				player.VerticalRotation += (Facade.PreviousMousePosition.Y - Facade.MousePosition.Y) * 0.01f;
			}
			else
			{
				centerCount++;
			}
			if (Facade.IsMouseButtonPressed(MouseButton.Left))
			{
				Model.Engine.ShootLeftPortal();
	        }
			if (Facade.IsMouseButtonPressed(MouseButton.Right))
			{
				Model.Engine.ShootRightPortal();
			}
			if (Facade.IsKeyPressed(Keys.Escape))
			{
				// Resetting the counter makes mouse look wait again when this screen resumes.
				centerCount = 0;
                Model.PauseGame();
			}
			if (Facade.IsKeyPressed(Keys.F2))
			{
				centerCount = 0;
                Model.SetAudio();
			}
			base.Update(gameTime, coveredByScreen);
		}

		public override void OnExit()
		{
			Facade.IsCenteringMouse = false;
			base.OnExit();
		}
	}
}
