/*
 * Offers cubes as a placeable choice: placing and erasing call the level editor's cube methods,
 * textures apply, direction does not, and focus changes do nothing.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableCube : IPlaceableEntity {
        public string Name { get { return "Cube"; } }
        public bool UsesTextures { get { return true; } }
        public bool UsesDirection { get { return false; } }

        public void Place(GameLevelEditor levelEditor) { levelEditor.PlaceCube(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.EraseCube(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
