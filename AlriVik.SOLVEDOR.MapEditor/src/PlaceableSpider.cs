/*
 * Offers spiders as a placeable choice: placing and erasing call the level editor's spider
 * methods, with no textures, no direction and empty focus and blur handlers.
 */
namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceableSpider : IPlaceableEntity {
        public string Name { get { return "Spider"; } }
        public bool UsesTextures { get { return false; } }
        public bool UsesDirection { get { return false; } }

        public void Place(GameLevelEditor levelEditor) { levelEditor.PlaceSpider(); }
        public void Erase(GameLevelEditor levelEditor) { levelEditor.EraseSpider(); }
        public void Focus(GameLevelEditor levelEditor) { }
        public void Blur(GameLevelEditor levelEditor) { }
    }
}
