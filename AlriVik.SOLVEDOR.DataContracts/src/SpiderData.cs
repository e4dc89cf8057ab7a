/*
 * Gives a spider's spawn position and its orientation matrix; Rotation holds default(Matrix), all
 * zeros, until it is set.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public class SpiderData
    {
        private Vector3 spawnPoint = new Vector3();
        private Matrix rotation;

        public Vector3 SpawnPoint { get { return spawnPoint; } set { spawnPoint = value; } }
        public Matrix Rotation { get { return rotation; } set { rotation = value; } }
    }
}
