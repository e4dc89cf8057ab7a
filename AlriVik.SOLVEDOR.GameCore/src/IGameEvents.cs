/*
 * Defines two immutable event-argument types that carry the affected character plus either a
 * single amount or the health before and after a change. Each value is fixed in the constructor
 * and exposed read-only.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    public class HealedEventArgs : System.EventArgs
    {
        private readonly ICharacter character;
        private readonly int amount;

        public ICharacter Character
        {
            get { return this.character; }
        }

        public int Amount
        {
            get { return this.amount; }
        }

        public HealedEventArgs(ICharacter character, int amount)
        {
            this.character = character;
            this.amount = amount;
        }
    }

    public class HealthEventArgs : System.EventArgs
    {
        readonly ICharacter character;
        readonly int oldHealth;
        readonly int newHealth;

        public int OldHealth
        {
            get { return this.oldHealth; }
        }

        public int NewHealth
        {
            get { return this.newHealth; }
        }

        public ICharacter Character
        {
            get { return this.character; }
        }

        /// <summary>
        /// Values are stored as given; nothing checks that the character is non-null or that the
        /// two health values differ.
        /// </summary>
        public HealthEventArgs(ICharacter character, int oldHealth, int newHealth)
        {
            this.character = character;
            this.oldHealth = oldHealth;
            this.newHealth = newHealth;
        }
    }
}
