/*
 * Debug console overlay for the game screen that edits properties of DebugMode by reflection.
 * Initialize must be called with the view facade and game screen before Draw, since Draw reads
 * both. While the screen's ShowConsole is set, Draw fades in a dark backdrop, shows the typed line
 * and previews matching names or the current value. The tab completer suggests the "set" keyword
 * and property names, and Execute applies a typed "set Name=value" command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View.HUD
{
    class HUDSerialConsole : IHUDObject
    {
        private IViewFacade facade;
        private GameScreen model;

        public void Initialize(IViewFacade Facade, GameScreen Model)
        {
            facade = Facade;
            model = Model;
        }
        public TextInput Text = new TextInput();
        int alpha = 0;
        /// <summary>
        /// Returns the text to insert at the cursor, not the whole line.
        /// </summary>
        class TabCompleter : TextInput.TabCompleteHandler
        {
            public override string getCompletion(string input, int cursorpos)
            {
                // Typing "set" is completed letter by letter: an empty prefix gives "set ", "s"
                // gives "et ", "se" gives "t ", "set" gives a space, and any other prefix gives
                // nothing.
                if (cursorpos < 1) return "set ";
                if (cursorpos <= 3)
                {
                    string input_s = input.Substring(0, cursorpos);
                    if (input_s[0] != 's') return "";
                    if (input_s.Length < 2) return "et ";
                    if (input_s[1] != 'e') return "";
                    if (input_s.Length < 3) return "t ";
                    if (input_s[2] != 't') return "";
                    return " ";
                }
                else
                {
                    if (input.Substring(0, 3) == "set")
                    {
                        string input_s = input.Substring(3);
                        cursorpos -= 3;
                        // Skips spaces after "set" while shrinking cursorpos to match, so input_s
                        // ends up as the partial name typed before the cursor.
                        while (cursorpos > 0 && String.IsNullOrWhiteSpace(input_s.Substring(0, 1)))
                        {
                            input_s = input_s.Substring(1);
                            cursorpos--;
                        }
                        input_s = input_s.Substring(0, cursorpos);
                        if (input_s.Length == 0) return "";


                        List<string> completions = new List<string>();
                        foreach (PropertyInfo prop in typeof(DebugMode).GetProperties())
                            if (prop.Name.StartsWith(input_s)) completions.Add(prop.Name);
                        if (completions.Count == 0) return "";

                        // Extends the typed prefix by the longest part all matches share; with
                        // prefix "Ab" and matches "Abcd" and "Abce", it returns "c".
                        for (int i = cursorpos; i < completions.First().Length; i++)
                        {
                            char c = completions.First()[i];
                            foreach (string s in completions)
                            {
                                if (i >= s.Length || c != s[i])
                                {
                                    return completions.First().Substring(cursorpos, i - cursorpos);
                                }
                            }
                        }
                        // Reached when every match agrees up to the first match's length, so the
                        // rest of that name is inserted.
                        return(completions.First().Substring(cursorpos, completions.First().Length-cursorpos));
                    }
                    return "";
                }
            }
        }
        public HUDSerialConsole()
        {
            this.Text.TabCompleter = new TabCompleter();
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(GameTime gameTime)
        {
            if (model.ShowConsole == true)
            {
                // Opacity rises by 3 per frame up to 128, so the fade takes 43 frames; the input
                // band uses 7/4 of it, which is 224 at full.
                alpha += 3;
                alpha = Math.Min(alpha, 128);
                SpriteBatch spriteBatch = facade.SpriteBatch;
                spriteBatch.Begin();
                spriteBatch.Draw(facade.ContentProvider.BlankTexture,
                    new Rectangle(0, 0, 3000, 3000), new Color(0, 0, 0, alpha));
                spriteBatch.Draw(facade.ContentProvider.BlankTexture,
                    new Rectangle(0, 24, 3000, 64), new Color(0, 0, 0, alpha * 7 / 4));
                string input_s = Text.Input;
                SpriteFont font = facade.ContentProvider.MenuItemFont;
                spriteBatch.DrawString(font, input_s, new Vector2(4, 32), Color.OrangeRed);
                // The preview accepts a space or "=" after the name and splits into at most two
                // parts, so a value may itself contain those characters.
                if (input_s.Length > 3 && input_s.Substring(0, 3) == "set")
                {
                    string[] input_ss = input_s.Substring(3).Trim().Split(new char[] { ' ', '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    Color displayColor = new Color(240, 255, 245);
                    Vector2 displayPos = new Vector2(4, 72);
                    // Name only: lists every property whose name starts with the typed text.
                    if (input_ss.Length == 1)
                    {
                        string display = "";
                        string prop = input_ss[0];
                        foreach (PropertyInfo p in typeof(DebugMode).GetProperties())
                        {
                            if (p.Name.StartsWith(prop))
                            {
                                display = display + p.Name + "\n";
                            }
                        }
                        if (display.Length == 0) display = "No such property.";
                        spriteBatch.DrawString(font, display, displayPos, displayColor);
                    }
                    else if (input_ss.Length == 2)
                    {
                        int count = 0;
                        string name = input_ss[0];
                        PropertyInfo valProp = null;
                        foreach (PropertyInfo p in typeof(DebugMode).GetProperties())
                        {
                            if (p.Name.StartsWith(name))
                            {
                                count++;
                                valProp = p;
                            }
                        }
                        // The current value is shown only when the prefix matches exactly one
                        // property; zero or several matches both show not found.
                        if (count != 1)
                            spriteBatch.DrawString(font, "[Property not found]", displayPos, displayColor);
                        else
                            spriteBatch.DrawString(font, valProp.Name + " = " + valProp.GetValue(typeof(DebugMode), null).ToString() + " [currently]", displayPos, displayColor);
                    }
                }
                spriteBatch.End();
                return;
            }
            // Resetting while hidden makes the next opening fade in from zero.
            alpha = 0;
        }
        public void Execute(String cmd)
        {
            cmd = cmd.Trim();
            // Text after "set" is split at the first "=" only, so unlike the preview a space
            // cannot separate name and value, and input without "=" does nothing.
            if (cmd.Length > 3 && cmd.Substring(0, 3) == "set")
            {
                string[] cmd_s = cmd.Substring(3).Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (cmd_s.Length == 2)
                {
                    string name = cmd_s[0].Trim();
                    string valstr = cmd_s[1].Trim();
                    // Lookup here needs the exact property name, not a prefix.
                    PropertyInfo p = typeof(DebugMode).GetProperty(name);
                    if (p != null)
                    {
                        // Convert.ChangeType parses the text into the property's type and throws
                        // if it cannot, for example "abc" for an integer property.
                        p.SetValue(typeof(DebugMode), Convert.ChangeType(valstr, p.PropertyType), null);
                        Console.WriteLine("Set [" + name + "] = [" + valstr + "].");
                    }
                }
            }
            else Console.WriteLine("No such command");
        }
    }
}
