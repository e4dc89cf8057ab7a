/*
 * Lists the five gravity rotations a button can carry: four quarter turns and one half turn.
 */
namespace AlriVik.SOLVEDOR.DataContracts
{
    public enum ButtonAction
    {
        RotateGravityForward90,
        RotateGravityBackward90,
        RotateGravityRight90,
        RotateGravityLeft90,
        RotateGravity180
    }
}
