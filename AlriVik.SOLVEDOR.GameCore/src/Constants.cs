/*
 * Holds shared player size and jump constants, named health levels from Max 100 down to None 0,
 * and two dynamic portal colors.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
    public static class Constants
    {
        public const int PLAYER_HEIGHT = 100;
        public const int PLAYER_WIDTH = 20;
        public const int PLAYER_JUMP_HEIGHT = 210;
    }

    public enum HealthValues
    {
        Max = 100, Third = 36, Half = 55, Quarter = 28, TinyAndRapid = 2, None = 0
    }

    public enum DynamicPortalColor
    {
        White, Black, 
    }

}
