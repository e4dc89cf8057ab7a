namespace AlriVik.SOLVEDOR.GameCore.NPC
{
	/// <summary>
	/// Marks the characters the AI drives: spiders and turrets.
	/// </summary>
	public interface INPC
	{
	}
}
