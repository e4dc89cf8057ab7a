/*
 * Offers gravity buttons as a placeable choice: placing and erasing call the level editor, and
 * this is the one choice here that reports it uses a direction.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableGravityButton : IPlaceableEntity {
        public string Name { get { return "Gravity Button"; } }
        public bool UsesTextures { get { return false; } }
        public bool UsesDirection { get { return true; } }

        public void Place(GameLevelEditor levelEditor) { levelEditor.PlaceGravityButton(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.EraseGravityButton(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
