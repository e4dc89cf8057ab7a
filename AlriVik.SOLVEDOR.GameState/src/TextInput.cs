/*
 * Turns the keyboard state polled each frame through IControlFacade into edits of a single-line
 * string with a cursor. Update swaps its key sets, reads Shift and Ctrl, and sends each newly
 * pressed key to one of the private helpers: a character insert, a deletion, a cursor move or a
 * flag change. Enter and Escape only raise the Submitted and Canceled flags, which callers read
 * and reset through their setters. Tab asks the replaceable TabCompleter for text to insert at the
 * cursor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace AlriVik.SOLVEDOR.GameState
{
    /// <summary>
    /// Keyboard text entry with a cursor. It is polled every frame, and each key press is acted on
    /// once.
    /// </summary>
    class TextInput
    {
        private string inputString = "";
        /// <summary>
        /// Update only ever sets these to true, so they stay raised until the caller resets them
        /// through the setters.
        /// </summary>
        private bool submitted = false;
        private bool canceled = false;

        public string Input { get { return inputString; } }
        public bool Submitted { get { return submitted; } set { submitted = value; } }
        public bool Canceled { get { return canceled; } set { canceled = value; } }

        /// <summary>
        /// Tracked only from CapsLock presses seen by Update, starting off, so it can differ from
        /// the keyboard's real lock state.
        /// </summary>
        private bool caps = false;
        /// <summary>
        /// Cursor index into inputString, from 0 to Length.
        /// </summary>
        private int strpos = 0;

        public class TabCompleteHandler
        {
            /// <summary>
            /// The default result is a single space, so Tab types a space unless another handler is
            /// assigned.
            /// </summary>
            public virtual String getCompletion(String input, int cursorpos) { return " "; }

        }

        /// <summary>
        /// previousKeys holds the keys down last frame and currentKeys the keys down this frame.
        /// Keys in currentKeys before Update runs, including those added by IgnoreKey, count as
        /// already held on the next call.
        /// </summary>
        private HashSet<Microsoft.Xna.Framework.Input.Keys> previousKeys = new HashSet<Microsoft.Xna.Framework.Input.Keys>();
        private HashSet<Microsoft.Xna.Framework.Input.Keys> currentKeys = new HashSet<Microsoft.Xna.Framework.Input.Keys>();

        public TabCompleteHandler TabCompleter = new TabCompleteHandler();

        public TextInput() { }
        /// <summary>
        /// For example, calling IgnoreKey(Keys.Enter) while Enter is still down keeps the next
        /// Update from setting Submitted.
        /// </summary>
        public void IgnoreKey(Microsoft.Xna.Framework.Input.Keys key) { currentKeys.Add(key); }
        public void Clear()
        {
            inputString = "";
            strpos = 0;
        }
        /// <summary>
        /// The cursor is clamped into the new text. SetInput("abc", 10) puts it at 3, and a
        /// negative pos puts it at 0.
        /// </summary>
        public void SetInput(String input, int pos=0)
        {
            inputString = input;
            strpos = Math.Min(inputString.Length, Math.Max(0, pos));
        }
        private int CursorPosition
        {
            get { return strpos; }
            set { strpos = Math.Min(inputString.Length, Math.Max(0, value)); }
        }
        public void Update(IControlFacade facade)
        {
            // Swaps the sets instead of allocating new ones, so last frame's keys become the
            // previous set.
            var tmpset = previousKeys;
            previousKeys = currentKeys;
            currentKeys = tmpset;
            // The set that held the keys from two frames ago is emptied and reused to collect this
            // frame's keys.
            currentKeys.Clear();
            Keys[] keys = facade.GetPressedKeys();

            // Shift changes digits and punctuation directly, while Caps Lock affects only letters
            // through uppercase.
            bool shift = facade.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift) || facade.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift);
            // Caps Lock and Shift cancel each other out for letters.
            bool uppercase = caps ^ shift;

            bool ctrl = (facade.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftControl) || facade.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightControl));

            foreach (Keys key in keys)
            {
                currentKeys.Add(key);
                // A key held since last frame is only recorded, so the other keys are still handled.
                if (previousKeys.Contains(key)) continue;
                if (key >= Keys.A && key <= Keys.Z)
                {
                    // The key's offset from A picks the letter. Keys.C with uppercase false gives
                    // 'a' + 2, which is 'c'.
                    insert((char)((uppercase ? 'A' : 'a') + (key - Keys.A)));
                }
                else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                {
                    // Numpad digits ignore Shift.
                    insert((char)('0' + (key - Keys.NumPad0)));
                }
                else if (key >= Keys.D0 && key <= Keys.D9)
                {
                    // With Shift, the digit indexes the symbol row. D0 gives ')' and D1 gives '!'.
                    int ch = (int)key - (int)Keys.D0;
                    if (shift)
                        insert(")!@#$%^&*("[ch]);
                    else
                        insert((char)('0' + ch));
                }
                else switch (key)
                {
                    // These keys fall through to a bare break, so they change nothing and are not
                    // reported as unknown.
                    case Keys.Insert:
                    case Keys.LeftWindows:
                    case Keys.RightWindows:
                    case Keys.LeftShift:
                    case Keys.RightShift:
                    case Keys.LeftControl:
                    case Keys.RightControl:
                    case Keys.LeftAlt:
                    case Keys.RightAlt:
                        break;

                    case Keys.Add: insert('+'); break;

                    case Keys.Back: backspace(); break;

                    case Keys.CapsLock:
                        caps = !caps;
                        break;

                    case Keys.OemComma:     insert(shift ? '<' : ','); break;
                    case Keys.OemPeriod:
                    case Keys.Decimal:      insert(shift ? '>' : '.'); break; 
	                case Keys.Delete:       delete(); break;
                    case Keys.Divide:       insert('/'); break;
                    // The input is a single line, so Down, End and PageDown all go to the end, and
                    // Up, Home and PageUp all go to the start.
                    case Keys.Down:         moveEnd(); break;
                    case Keys.End:          moveEnd(); break;
                    case Keys.Enter:        submitted = true; break;
                    case Keys.Escape:       canceled = true; break;
	                case Keys.Home:         moveHome(); break;
	                case Keys.Left:         moveBack(ctrl); break;
	                case Keys.Multiply:     insert('*'); break;
	                case Keys.PageDown:     moveEnd(); break;
	                case Keys.OemOpenBrackets: insert(shift ? '{' : '['); break;
	                case Keys.OemPipe:
	                case Keys.OemBackslash: insert(shift ? '|' : '\\'); break;
	                case Keys.OemCloseBrackets: insert(shift ? '}' : ']'); break;
	                case Keys.OemMinus:     insert(shift ? '_' : '-'); break;
	                case Keys.OemPlus:      insert(shift ? '+' : '='); break;
	                case Keys.OemQuestion:  insert(shift ? '?' : '/'); break;  
	                case Keys.PageUp:       moveHome(); break;
	                case Keys.OemQuotes:    insert(shift ? '"' : '\''); break;
	                case Keys.OemSemicolon: insert(shift ? ':' : ';'); break;
	                case Keys.OemTilde:     insert(shift ? '~' : '`'); break;
	                case Keys.Right:        moveNext(ctrl); break;
                    case Keys.Space:        insert(' '); break;
	                case Keys.Subtract:     insert('-'); break;
	                // The handler's result is inserted at the cursor, and the cursor moves past
	                // it.
	                case Keys.Tab:          insertString(TabCompleter.getCompletion(inputString, strpos)); break;
	                case Keys.Up:           moveHome(); break;
                    // Any key not listed is logged and leaves the text and cursor unchanged.
                    default:                Console.WriteLine("Unknown key"); break;
                }
            }
        }

        private void insert(char c)
        {
            // The post-increment inserts at the old position and then moves the cursor after the
            // new character.
            inputString = inputString.Insert(strpos++, c.ToString());
        }

        /// <summary>
        /// The cursor moves past the whole inserted text. With "se" and the cursor at 2, inserting
        /// "t " gives "set " with the cursor at 4.
        /// </summary>
        private void insertString(String str)
        {
            inputString = inputString.Insert(strpos, str);
            strpos += str.Length;
        }

        private void delete()
        {
            // This removes the character after the cursor, and the cursor stays where it is. At
            // the end of the text nothing happens.
            if(strpos < inputString.Length) inputString = inputString.Remove(strpos, 1);
        }

        private void backspace()
        {
            // The pre-decrement moves the cursor back first and then removes the character now
            // under it. "abc" with the cursor at 2 becomes "ac" with the cursor at 1.
            if (strpos > 0) inputString = inputString.Remove(--strpos, 1);
        }

        private void moveBack(bool bigincr)
        {
            // The cursor stops at 0 instead of going negative.
            if (strpos > 0) strpos--; 
        }
        private void moveNext(bool bigincr)
        {
            // The cursor stops at the text length, which is the position after the last character.
            if (strpos < inputString.Length) strpos++; 
        }
        private void moveHome()
        {
            strpos = 0;
        }
        private void moveEnd()
        {
            strpos = inputString.Length;
        }
    }


}
