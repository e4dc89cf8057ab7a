using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.GameState.Model;
using AlriVik.SOLVEDOR.GameState.View;
using AlriVik.SOLVEDOR.GameState.View.HUD;
using AlriVik.SOLVEDOR.Graphics;

namespace AlriVik.SOLVEDOR.GameState.Control
{
    /// <summary>
    /// Level selection uses only the generic menu keys: arrows to move, Enter or Space to choose.
    /// </summary>
    internal sealed class LevelSelectorControl : MenuControlBase<LevelSelectorScreen>
    {
        public LevelSelectorControl(IControlFacade facade, Model.LevelSelectorScreen model)
            : base(facade, model)
        {

        }
    }
}
