/*
 * Event data pairing a gravity button with a character; both references are set once at
 * construction and exposed read-only.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
	using System;

	public class GravityButtonPressedArgs : EventArgs
	{
		private readonly IGravityButton button;
		private readonly ICharacter character;

		public GravityButtonPressedArgs(IGravityButton button, ICharacter character)
		{
			this.button = button;
			this.character = character;
		}

		public IGravityButton Button
		{
			get { return this.button; }
		}

		public ICharacter Character
		{
			get { return this.character; }
		}
	}
}
