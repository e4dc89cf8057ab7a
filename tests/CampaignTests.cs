/*
 * Drives the game end to end through a shared program fixture. One test loads each campaign level
 * from content and lets an engine with an AI walk it to completion, counting world turns. The
 * other two go through the completed-level screen, the menus and the save file in the fixture's
 * data folder. Tests in the "Window" collection run one after another, so they share the fixture's
 * screen stack: the second restores the main menu when done, and the third starts from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.GameCore.NPC;
using AlriVik.SOLVEDOR.GameState;
using AlriVik.SOLVEDOR.GameState.Model;

namespace AlriVik.SOLVEDOR.Tests
{
    [Collection("Window")]
    public class CampaignTests
    {
        private static readonly string[] campaign = { "Bienvenue!", "What is going on", "Oooh a button", "Lava Hurts", "Button Intro", "Portal Intro", "Hot Spider", "Spiders", "Gravity", "StaticPortals", "Relativity", "Lava Falls", "Placement", "Level A" };

        private readonly ProgramFixture program;

        public CampaignTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Each level, loaded through the content pipeline, is finished by walking ahead; the walk
        /// stops while the world turns, as a player lets go.
        /// </summary>
        [Fact]
        public void EveryCampaignLevelLoadsAndWalkingAheadFinishesIt()
        {
            foreach (var name in campaign)
            {
                LevelData level = null;
                program.Run(g => level = g.Content.Load<LevelData>("Levels/" + name));
                var engine = GameCoreFactory.CreateEngine(level);
                var ai = new AIEngine(engine);
                bool completed = false, lost = false;
                int turns = 0;
                Matrix? lastEnd = null;
                bool startsWhereTheLastEnded = true;
                engine.GameCompleted += (s, e) => completed = true;
                engine.GameLost += (s, e) => lost = true;
                // Checks that each turn begins at the orientation the previous one ended in,
                // summing the Up and Forward distances against 0.01; the first turn has nothing to
                // compare with.
                engine.RotationStarted += (s, e) =>
                {
                    engine.Player.MoveDirection = Vector2.Zero;
                    startsWhereTheLastEnded &= lastEnd == null || Vector3.Distance(lastEnd.Value.Up, e.StartRotation.Up) + Vector3.Distance(lastEnd.Value.Forward, e.StartRotation.Forward) < 0.01f;
                };
                engine.RotationEnded += (s, e) => { turns++; lastEnd = e.EndRotation; };
                // One step with no stop condition, before any move direction is set.
                GameCoreTests.Run(engine, 1, null, ai);
                engine.Player.MoveDirection = new Vector2(0, -1);

                // Fails if Run returns false within its limit of 20, or if the level was lost
                // rather than completed.
                Assert.True(GameCoreTests.Run(engine, 20, () => completed || lost, ai) && completed, name);
                // One turn per button, except "Relativity", which must show exactly two turns
                // whatever its button count.
                Assert.Equal(name == "Relativity" ? 2 : level.Buttons.Count, turns);
                Assert.True(startsWhereTheLastEnded, name);
            }
        }

        [Fact]
        public void AnUnreadableSaveIsNotOverwrittenWhenALevelIsCompleted()
        {
            string path = Path.Combine(program.DataFolder, "FakeUser.xml");
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            // The unclosed root element makes the save unreadable; the file must still hold
            // exactly this text after the completed screen appears.
            File.WriteAllText(path, "<GameProgressData");
            try
            {
                // Reaches the private modelFacade field by reflection to open the first level's
                // completed screen without playing it.
                program.Run(g => ((IModelFacade)typeof(GameStateManager).GetField("modelFacade", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g)).GoToLevelCompletedScreen("Bienvenue!"));
                program.Frames(2);
                Assert.IsType<LevelCompletedScreen>(program.Top);
                Assert.Equal("<GameProgressData", File.ReadAllText(path));
            }
            finally
            {
                // Puts back any earlier save, or deletes the file if there was none.
                if (saved == null)
                    File.Delete(path);
                else
                    File.WriteAllText(path, saved);
            }
            program.ToMainMenu();
        }

        [Fact]
        public void CompletingALevelUnlocksTheNextAndIsSaved()
        {
            program.ToMainMenu();
            program.Choose("Play Game");
            Assert.Equal(new[] { "Bienvenue!", "Back" }, ((MenuScreenBase)program.Top).MenuItems.Select(m => m.Text));

            program.Choose("Bienvenue!");
            program.Keyboard = new KeyboardState(Keys.W);
            // Holding W walks ahead for at most 600 frames, stopping early once the completed
            // screen is on top.
            for (int i = 0; i < 600 && !(program.Top is LevelCompletedScreen); i++)
                program.Frames(1);
            program.Keyboard = new KeyboardState();
            Assert.IsType<LevelCompletedScreen>(program.Top);
            Assert.Contains("<Name>Bienvenue!</Name>", File.ReadAllText(Path.Combine(program.DataFolder, "FakeUser.xml")));

            program.Choose("Main Menu");
            program.Choose("Play Game");
            // Back in the level list, the second campaign level now appears before Back.
            Assert.Equal(new[] { "Bienvenue!", "What is going on", "Back" }, ((MenuScreenBase)program.Top).MenuItems.Select(m => m.Text));
        }
    }
}
