/*
 * Exception carrying just a message string, passed unchanged to Exception.
 */
using System;

namespace AlriVik.SOLVEDOR.GameState
{
    class AlriVikException : Exception
    {
        public AlriVikException(string errMessage)
            : base(errMessage) { }
    }
}
