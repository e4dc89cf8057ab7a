/*
 * Builds a table that pairs each TileTexture member's name with its value, so textures can be
 * listed by name; the private Focus and Blur do nothing.
 */
using System;
using AlriVik.SOLVEDOR.DataContracts;

namespace AlriVik.SOLVEDOR.MapEditor {
    class TextureManager {
        public struct TexInfo {
            public string name;
            public TileTexture texture;
            public TexInfo(string n, TileTexture t) {
                name = n;
                texture = t;
            }
        }

        public TexInfo[] textures;

        public TextureManager() {
            string[] names = Enum.GetNames(typeof(TileTexture));
            Array values = Enum.GetValues(typeof(TileTexture));
            textures = new TexInfo[values.Length];
            // GetNames and GetValues both order members by underlying value, so index i in each
            // array refers to the same member.
            for (int i = 0; i < names.Length; i++) {
                textures[i] = new TexInfo(names[i], (TileTexture)values.GetValue(i));
            }
        }

        private void Focus(GameLevelEditor levelEditor) { }
        private void Blur(GameLevelEditor levelEditor) { }
    }
}
