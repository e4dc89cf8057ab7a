/*
 * Declares an entity the level editor can place, erase, focus and blur, reporting its name and
 * whether textures and a direction apply to it.
 */
namespace AlriVik.SOLVEDOR.MapEditor
{
    interface IPlaceableEntity
    {
        string Name
        {
            get;
        }
        bool UsesTextures
        {
            get;
        }
        bool UsesDirection
        {
            get;
        }
        void Place(GameLevelEditor levelEditor);
        void Erase(GameLevelEditor levelEditor);
        void Focus(GameLevelEditor levelEditor);
        void Blur(GameLevelEditor levelEditor);
    }
}
