/*
 * Offers the end zone as a placeable choice: Place marks it and Erase resets it through the level
 * editor, with no textures, no direction and empty focus handlers.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableEndZone : IPlaceableEntity {
        public string Name { get { return "End Zone"; } }
        public bool UsesTextures { get { return false; } }
        public bool UsesDirection { get { return false; } }
        public void Place(GameLevelEditor levelEditor) { levelEditor.MarkEndZone(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.ResetEndZone(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
