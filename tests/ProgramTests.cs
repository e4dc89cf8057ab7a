/*
 * End-to-end tests that drive the shared running program through frames, key presses and menu
 * choices, checking screen flow, menu wrap-around, settings and level saving. A final pair of
 * tests builds InputService directly from lambdas over local keyboard and mouse states, so each
 * reassignment before Update feeds it a new frame.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using AlriVik.SOLVEDOR.Framework.Input;
using AlriVik.SOLVEDOR.GameState;
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one at a time, so no two tests drive the single program
    /// window at once.
    /// </summary>
    [Collection("Window")]
    public class ProgramTests
    {
        /// <summary>
        /// Every test shares this one program, so most tests first return it to the main menu
        /// rather than assume where the last test left it.
        /// </summary>
        private readonly ProgramFixture program;

        public ProgramTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void TheProgramStartsAtTheOpeningAndReachesTheMainMenu()
        {
            program.Frames(1);
            Assert.Equal(typeof(OpeningScreen), program.FirstScreen);

            program.ToMainMenu();
            Assert.Equal(new[] { "Play Game", "Level Editor", "Options", "Credits", "Quit" }, ((MenuScreenBase)program.Top).MenuItems.Select(m => m.Text));
        }

        [Fact]
        public void MenuFocusWrapsAroundBothEnds()
        {
            program.ToMainMenu();
            var menu = (MenuScreenBase)program.Top;
            Assert.Equal("Play Game", menu.FocusedItem.Text);

            // Up from the first item wraps to the last, and Down from the last wraps back to the
            // first.
            program.Press(Keys.Up);
            Assert.Equal("Quit", menu.FocusedItem.Text);
            program.Press(Keys.Down);
            Assert.Equal("Play Game", menu.FocusedItem.Text);
        }

        [Fact]
        public void LeavingTheAudioScreenStoresTheVolumes()
        {
            program.ToMainMenu();
            program.Choose("Options");
            program.Choose("Audio Settings");
            var audio = (MenuScreenBase)program.Top;
            string game = audio.MenuItems.First().Text;
            // Enter then Right on the first item must change its label, proving a volume really
            // changed before it is checked on disk.
            program.Press(Keys.Enter, Keys.Right);
            Assert.NotEqual(game, audio.MenuItems.First().Text);

            // Leaving through Back is what writes the volumes into .Settings.xml, which the next
            // lines read back.
            program.Choose("Back");

            string settings = File.ReadAllText(Path.Combine(program.DataFolder, ".Settings.xml"));
            Assert.Contains("<DefaultVolume>" + Sound.Instance.GetVolume("Default") + "</DefaultVolume>", settings);
            Assert.Contains("<MusicVolume>" + Sound.Instance.GetVolume("Music") + "</MusicVolume>", settings);
        }

        [Fact]
        public void SavingFromTheEditorPauseMenuTellsWhetherItWorked()
        {
            program.ToMainMenu();
            program.Choose("Level Editor");
            program.Choose("New Level");
            Assert.IsType<LevelEditorScreen>(program.Top);
            program.Press(Keys.Escape);
            // The pause screen is only checked after 30 frames.
            program.Frames(30);
            var pause = Assert.IsType<LevelEditorPauseScreen>(program.Top);
            // The editor is read from the pause screen's private levelEditor field, so renaming
            // that field breaks this test at run time.
            var editor = (MapEditor.GameLevelEditor)typeof(LevelEditorPauseScreen).GetField("levelEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pause);
            // A folder in the level file's place makes the save fail.
            string file = Path.Combine(program.DataFolder, "Levels", editor.LevelName + ".xml");
            Directory.CreateDirectory(file);

            program.Choose("Save");
            Assert.Contains("Save failed", pause.MenuItems.Select(m => m.Text));

            Directory.Delete(file);
            // With the folder gone, choosing the "Save failed" item saves again, and the label
            // returns to "Save" once the file is written.
            program.Choose("Save failed");
            Assert.Contains("Save", pause.MenuItems.Select(m => m.Text));
            Assert.True(File.Exists(file));
            // Returns the shared program to the main menu so later tests do not start inside the
            // editor.
            program.ToMainMenu();
        }

        [Fact]
        public void TextInputTakesNewKeysWhileAnotherIsHeld()
        {
            var keyboard = new KeyboardState();
            var input = new InputService(() => keyboard, () => new MouseState(), (x, y) => { });
            var control = new ControlFacade(input);
            var text = new TextInput();

            // Each frame presses one new key while the earlier ones stay held, then all are
            // released. Only the new key of each frame is typed, giving "set".
            foreach (var keys in new[] { new[] { Keys.S }, new[] { Keys.S, Keys.E }, new[] { Keys.S, Keys.E, Keys.T }, new Keys[0] })
            {
                keyboard = new KeyboardState(keys);
                input.Update();
                text.Update(control);
            }
            Assert.Equal("set", text.Input);
        }

        [Fact]
        public void InputTellsHeldFromPressedAndCentersThePointer()
        {
            var keyboard = new KeyboardState();
            var mouse = new MouseState();
            Point? movedTo = null;
            var input = new InputService(() => keyboard, () => mouse, (x, y) => movedTo = new Point(x, y));

            keyboard = new KeyboardState(Keys.W);
            mouse = new MouseState(10, 20, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.Update();
            // In the first frame W is both newly pressed and down.
            Assert.True(input.IsKeyPressed(Keys.W) && input.IsKeyDown(Keys.W));
            Assert.True(input.IsMouseButtonPressed(MouseButton.Left));
            Assert.Equal(new[] { Keys.W }, input.GetPressedKeys());

            mouse = new MouseState(10, 20, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.Update();
            // Held for a second frame, W is still down but no longer counts as pressed.
            Assert.False(input.IsKeyPressed(Keys.W));
            Assert.True(input.IsKeyDown(Keys.W));
            Assert.True(input.IsMouseButtonReleased(MouseButton.Left));
            // Without a centre set, Update never moves the pointer.
            Assert.Null(movedTo);

            input.CenterMousePosition = new Point(100, 100);
            mouse = new MouseState(130, 90, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.Update();
            Assert.Equal(new Point(100, 100), movedTo);
            // The delta is measured from the centre, not from the earlier (10, 20) reading: (130 −
            // 100, 90 − 100) = (30, −10).
            Assert.Equal(new Point(30, -10), input.MousePosition - input.PreviousMousePosition);
        }
    }
}
