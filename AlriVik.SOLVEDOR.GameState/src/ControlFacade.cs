/*
 * Gives controls access to the input service: key and mouse queries are forwarded unchanged, and
 * mouse centering becomes a boolean backed by the service's CenterMousePosition.
 */
using System;
using AlriVik.SOLVEDOR.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState
{
	sealed class ControlFacade : IControlFacade
	{
		readonly IInputService inputService;

		public Point MousePosition
		{
			get { return inputService.MousePosition; }
		}

		public Point PreviousMousePosition
		{
			get { return inputService.PreviousMousePosition; }
		}

		/// <summary>
		/// Centering is on whenever CenterMousePosition holds a point; turning it on sets the point
		/// to (100, 100).
		/// </summary>
		public bool IsCenteringMouse
		{
			get { return inputService.CenterMousePosition != null; }
			set
			{
				// Only update if actually changed
				if (value != IsCenteringMouse)
				{
					if (value)
						inputService.CenterMousePosition = new Point(100, 100);
					else
						inputService.CenterMousePosition = null;
				}
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null service; every member reads from or forwards to
		/// it.
		/// </summary>
		public ControlFacade(IInputService inputService)
		{
			if (inputService == null)
				throw new ArgumentNullException("inputService");

			this.inputService = inputService;
		}

		public bool IsKeyDown(Keys key)
		{
			return inputService.IsKeyDown(key);
		}

		public bool IsKeyPressed(Keys key)
		{
			return inputService.IsKeyPressed(key);
		}

		public Keys[] GetPressedKeys()
		{
			return inputService.GetPressedKeys();
		}

		public bool IsMouseButtonDown(MouseButton mouseButton)
		{
			return inputService.IsMouseButtonDown(mouseButton);
		}

		public bool IsMouseButtonPressed(MouseButton mouseButton)
		{
			return inputService.IsMouseButtonPressed(mouseButton);
		}
	}
}
