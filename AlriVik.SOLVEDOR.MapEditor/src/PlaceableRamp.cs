/*
 * Offers ramps as a placeable choice: placing and erasing call the level editor's ramp methods,
 * textures apply, direction does not, and focus changes do nothing.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableRamp : IPlaceableEntity {
        public string Name { get { return "Ramp"; } }
        public bool UsesTextures { get { return true; } }
        public bool UsesDirection { get { return false; } }

        public void Place(GameLevelEditor levelEditor) { levelEditor.PlaceRamp(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.EraseRamp(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
