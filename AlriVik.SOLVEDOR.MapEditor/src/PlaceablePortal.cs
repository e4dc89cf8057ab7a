/*
 * Places a static portal over two Place calls. The first call stores the cursor position and
 * standing orientation. The second passes those stored values to the level editor and resets the
 * pending state. Focus narrows the cursor marker to its TOP face, and Blur restores the full box.
 */
using AlriVik.SOLVEDOR.DataContracts;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.MapEditor {
    class PlaceablePortal : IPlaceableEntity {
        public string Name { get { return "Static Portal"; } }
        public bool UsesTextures { get { return false; } }
        public bool UsesDirection { get { return false; } }

        private bool placedFirst;
        private Vector3 firstPosition;
        private Quaternion firstOrientation;

        public void Place(GameLevelEditor levelEditor) {
            if (!placedFirst) {
                firstPosition = levelEditor.CursorPosition;
                firstOrientation = levelEditor.StandingOrientation;
                placedFirst = true;
            } else {
                // Only the stored first position and orientation are passed, and the color is
                // always Blue.
                levelEditor.PlaceStaticPortal(firstPosition, firstOrientation, StaticPortalData.StaticPortalColor.Blue);
                placedFirst = false;
            }
        }

        public void Erase(GameLevelEditor levelEditor) { levelEditor.EraseStaticPortal(); }

        public void Focus(GameLevelEditor levelEditor) {
            levelEditor.cursor.PaintingFace = LevelEditorCursor.PaintingFaces.TOP;
        }

        public void Blur(GameLevelEditor levelEditor) {
            levelEditor.cursor.PaintingFace = LevelEditorCursor.PaintingFaces.NONE;
            // Clearing the flag here means switching away and back always starts a fresh pair
            // instead of finishing one with a stale first point.
            placedFirst = false;
        }
    }

}
