/*
 * Offers the spawn point as a placeable choice: Place marks it and Erase resets it through the
 * level editor, with no textures, no direction and empty focus handlers.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableSpawnPoint : IPlaceableEntity {
        public string Name { get { return "Spawn Point"; } }
        public bool UsesTextures { get { return false; } }
        public bool UsesDirection { get { return false; } }

        public void Place(GameLevelEditor levelEditor) { levelEditor.MarkSpawnPoint(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.ResetSpawnPoint(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
