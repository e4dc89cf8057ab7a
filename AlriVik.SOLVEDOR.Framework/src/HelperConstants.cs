/*
 * Holds PI as a float so float math needs no cast from double.
 */
namespace AlriVik.SOLVEDOR.Framework
{
    public static class HelperConstants
    {
        public const float PI = (float)System.Math.PI;
    }
}
