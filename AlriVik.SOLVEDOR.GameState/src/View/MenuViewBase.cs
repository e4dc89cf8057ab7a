/*
 * Draws and drives a menu screen made of a title, a window of entry views built from the model's
 * items, a scrollbar when there are more entries than fit, and a mouse cursor. Update recomputes
 * entriesPerScreen and transitionFactor from the viewport, advances enter and exit transitions,
 * and handles hover, click and scrollbar dragging. Draw then positions the visible entries and
 * renders everything in one sprite batch. visibleEntryStartIndex is shared: focus changes from the
 * model and scrollbar drags both move it, and scrollvalue mirrors it for drawing the grip.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.GameState.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.GameState.View
{
	internal abstract class MenuViewBase<TModel> : ViewBase<TModel>
		where TModel : MenuScreenBase
	{
		/// <summary>
		/// Modifies the scale of the game title.
		/// </summary>
		protected const float TitleScale = 1.25f;
		/// <summary>
		/// Scroll values run from 0 (top) to this maximum (bottom).
		/// </summary>
		private const int scrollMax = 100;
		#region State

		protected List<MenuEntryView> menuEntries;
		protected float menuItemsPosition;
		private Color titleColor = Color.DodgerBlue;
		private Color focusedItemColor = Color.DarkOrange;
		private Color itemColor = Color.Black;

		public Color FocusedItemColor
		{
			get { return focusedItemColor; }
			set { focusedItemColor = value; }
		}
		
		public Color ItemColor
		{
			get { return itemColor; }
			set { itemColor = value; }
		}
		
		public float MenuItemsPosition 
		{
			get { return menuItemsPosition; }
			set { menuItemsPosition = value; }
		}
		
		public Color TitleColor 
		{
			get { return titleColor; }
			set { titleColor = value; }
		}
		public float TitlePosition 
		{
			get { return titlePosition; }
			set { titlePosition = value; }
		}
		public string TitleText 
		{
			get { return titleText; }
			set { titleText = value; }
		}

		public int TransitionFactor
		{
			get { return transitionFactor; }
			set { transitionFactor = value; }
		}

		/// <summary>
		/// Set to (-1,-1) while covered, which lies outside a viewport starting at the origin, so
		/// the cursor is not drawn.
		/// </summary>
		Point cursorPoint;
		Rectangle gameWindow;

		float titlePosition;
		string titleText;
		/// <summary>
		/// Recomputed on each Update as viewport height / 95, for example 720 / 95 = 7, and 0
		/// before the first Update.
		/// </summary>
		int entriesPerScreen;
		int transitionFactor;
		/// <summary>
		/// Index in menuEntries of the first entry shown. VisibleItems clamps it so the window
		/// never runs past the end.
		/// </summary>
		int visibleEntryStartIndex;
		float scrollvalue;
		/// <summary>
		/// True from a left press on the grip until the left button is released.
		/// </summary>
		bool scrollBarActive;

		#endregion

		#region Initialize
		public MenuViewBase(IViewFacade facade, TModel model, string titleText)
			: base(facade, model)
		{
			// Stays None until OnEnter starts the entering transition.
			State = ScreenState.None;

			if (titleText == null)
			{
				throw new ArgumentNullException("titleText");
			}

			this.titleText = titleText;

			// For a 720-pixel viewport, the title sits at 240 and the entries start at 432.
			titlePosition = Facade.GraphicsDevice.Viewport.Height / 3;
			menuItemsPosition = Facade.GraphicsDevice.Viewport.Height * 3 / 5;

			menuEntries = new List<MenuEntryView>();

			foreach (MenuItem item in Model.MenuItems)
			{
				MenuEntryView entry = new MenuEntryView(item, Facade);
				menuEntries.Add(entry);
			}

			TransitionOnTime = TimeSpan.FromSeconds(0.3);
			TransitionOffTime = TimeSpan.FromSeconds(0.3);

			// Keeps the visible window following focus however it changes, whether by keyboard,
			// mouse or scrollbar.
			model.FocusedItemChanged += model_FocusedItemChanged;
		}

		/// <summary>
		/// Scrolls only when the new focus falls outside the window. The first item snaps to the
		/// top, the last to the bottom, and otherwise moving up puts the focus at the top and
		/// moving down puts it at the bottom. With 10 entries and 7 per screen, moving focus from 6
		/// to 7 gives a start of 7 - 7 + 1 = 1.
		/// </summary>
		void model_FocusedItemChanged(object sender, PropertyChangedEventArgs<MenuItem> e)
		{
			if (menuEntries.Count <= entriesPerScreen)
			{
				visibleEntryStartIndex = 0;
			}
			else
			{
				int index = getIndexOf(e.NewValue);
				if (index >= visibleEntryStartIndex + entriesPerScreen
				    || index < visibleEntryStartIndex)
				{
					if (index == 0)
					{
						visibleEntryStartIndex = 0;
					}
					else if (index == menuEntries.Count - 1)
					{
						visibleEntryStartIndex = menuEntries.Count - entriesPerScreen;
					}
					else
					{
						int oldIndex = getIndexOf(e.OldValue);
						if (index < oldIndex)
						{
							visibleEntryStartIndex = index;
						}
						else
						{
							visibleEntryStartIndex = index - entriesPerScreen + 1;
						}
					}
				}
			}
			if (menuEntries.Count > entriesPerScreen)
			{
				// Float division here: a start of 1 out of 3 possible gives a scroll value of
				// about 33.3.
				scrollvalue = scrollMax * ((float)visibleEntryStartIndex / (menuEntries.Count - entriesPerScreen));
			}
		}

		/// <summary>
		/// Compares by reference and returns menuEntries.Count when the item is not found, for
		/// example when it is null.
		/// </summary>
		private int getIndexOf(MenuItem menuItem)
		{
			int foundIndex;
			for (foundIndex = 0; foundIndex < menuEntries.Count; foundIndex++)
			{
				if (menuItem == menuEntries[foundIndex].Model)
				{
					break;
				}
			}
			return foundIndex;
		}
		#endregion

		#region State

		public enum ScreenState
		{
			None,
			Entering,
			Active,
			Exiting
		}

		public ScreenState State { get; protected set; }

		/// <summary>
		/// The start is clamped to Count - entriesPerScreen. With 10 entries, 7 per screen and a
		/// start of 5, entries 3 to 9 are returned. With fewer entries than fit, all of them are
		/// returned.
		/// </summary>
		private List<MenuEntryView> VisibleItems
		{
			get
			{
				int entryCount = Math.Min(menuEntries.Count, entriesPerScreen);
				return menuEntries
					.GetRange(Math.Max(0, Math.Min(menuEntries.Count - entriesPerScreen, visibleEntryStartIndex)),
							  entryCount);
			}
		}

		#endregion

		/// <summary>
		/// Draws the entire screen.  Also draws the background, title,
		/// and menu entries.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Draw(GameTime gameTime)
		{
			// Positions are refreshed every frame because the transition offset changes while
			// entering or exiting.
			UpdateMenuEntryLocations();

			Facade.SpriteBatch.Begin();

			DrawTitle(titleText);

			if (menuEntries.Count > entriesPerScreen)
			{
				DrawScrollbar(Facade.ContentProvider.ScrollbarBackgroundTexture, Facade.ContentProvider.ScrollbarGripTexture, scrollvalue);
			}
			foreach (MenuEntryView view in VisibleItems)
			{
				bool isSelected = Model.FocusedItem == view.Model;
				view.Draw(TransitionAlpha, isSelected, gameTime, focusedItemColor, itemColor);
			}

			// The cursor texture is drawn only while the last active mouse position lies inside
			// the viewport.
			if (gameWindow.Contains(cursorPoint))
			{
				Vector2 drawPosition = new Vector2(cursorPoint.X, cursorPoint.Y);
				Facade.SpriteBatch.Draw(Facade.ContentProvider.CursorTexture, drawPosition, Color.White);
			}
			Facade.SpriteBatch.End();

			base.Draw(gameTime);
		}

		public override void OnEnter()
		{
			State = ScreenState.Entering;
		}

		public override void OnExit()
		{
			State = ScreenState.Exiting;
		}

		public override void Update(GameTime gameTime, bool coveredByScreen)
		{
			// With a 1280-pixel-wide viewport, transitionFactor is 256 pixels, the largest
			// sideways shift during a transition.
			entriesPerScreen = Facade.GraphicsDevice.Viewport.Height / 95;
			transitionFactor = Facade.GraphicsDevice.Viewport.Width / 5;

			if (State == ScreenState.Entering)
			{
				// A false result from UpdateTransition ends the phase: Entering becomes Active,
				// and Exiting becomes None.
				if (UpdateTransition(gameTime, TransitionOnTime, -1) == false)
				{
					State = ScreenState.Active;
				}
			}
			else if (State == ScreenState.Exiting)
			{
				if (UpdateTransition(gameTime, TransitionOffTime, 1) == false)
				{
					State = ScreenState.None;
					// Once the exit transition ends, the screen removes itself.
					Facade.RemoveScreen(this);
				}
			}
			
			// A covered menu returns before base.Update and processes no mouse input.
			if (coveredByScreen)
			{
				UpdateAsCovered(gameTime);
				return;
			}
			else
			{
				UpdateAsActive(gameTime);
			}

			base.Update(gameTime, coveredByScreen);
		}

		#region Helpers

		/// <summary>
		/// Centers the title horizontally by using half its measured size as the origin. It is
		/// shifted by transitionFactor times the squared TransitionPosition, to the left while
		/// exiting and to the right otherwise. For example, 0.5 squared times 256 gives 64 pixels.
		/// </summary>
		protected virtual void DrawTitle(string titleText)
		{
			SpriteBatch batch = Facade.SpriteBatch;
			SpriteFont font = Facade.ContentProvider.GameTitleFont;
			float titleHeight = font.MeasureString(titleText).Y;
			Vector2 drawPosition = new Vector2(Facade.GraphicsDevice.Viewport.Width / 2, TitlePosition);
			Vector2 titleDrawOffset = font.MeasureString(titleText) / 2;

			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

			if (State == ScreenState.Exiting)
			{
				drawPosition.X -= transitionFactor * transitionOffset;
			}
			else
			{
				drawPosition.X += transitionFactor * transitionOffset;
			}

			batch.DrawString(font, titleText, drawPosition, titleColor*TransitionAlpha, 0, titleDrawOffset, TitleScale, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Stacks the visible entries downward from menuItemsPosition, each one centered
		/// horizontally and followed by a gap of its own height.
		/// </summary>
		protected virtual void UpdateMenuEntryLocations()
		{
			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
			Vector2 position = new Vector2(0f, menuItemsPosition);

			foreach (MenuEntryView view in VisibleItems)
			{
				position.X = Facade.GraphicsDevice.Viewport.Width / 2 - view.Width / 2;

				// The direction is the reverse of the title's: entries shift left while entering
				// and right otherwise.
				if (State == ScreenState.Entering)
				{
					position.X -= transitionFactor * transitionOffset;
				}
				else
				{
					position.X += transitionFactor * transitionOffset;
				}

				view.Position = position;
				position.Y += view.Height;
			}
		}

		/// <summary>
		/// Refreshes each visible entry, then moves focus to the entry under the cursor and selects
		/// on a left click. It also updates the scrollbar when the list overflows.
		/// </summary>
		private void UpdateAsActive(GameTime gameTime)
		{
			gameWindow = Facade.GraphicsDevice.Viewport.Bounds;
			cursorPoint = Facade.InputService.MousePosition;
			Vector2 drawPosition = new Vector2(cursorPoint.X, cursorPoint.Y);
			// Hover changes focus only when the mouse has moved, so a still cursor does not undo
			// keyboard navigation.
			bool isMouseActive = Facade.InputService.MousePosition != Facade.InputService.PreviousMousePosition && gameWindow.Contains(cursorPoint);
			bool isMouseSelect = Facade.InputService.IsMouseButtonPressed(Framework.Input.MouseButton.Left);

			foreach (MenuEntryView view in VisibleItems)
			{
				bool isSelected = Model.FocusedItem == view.Model;
				view.Update(isSelected, gameTime);
				// The hit box spans half an entry height above and below Position.Y, so Position.Y
				// counts as the entry's vertical middle.
				Rectangle rect = new Rectangle((int)view.Position.X, (int)(view.Position.Y - view.Height/2), view.Width, view.Height);
				bool cursorOverItem = rect.Contains(Facade.InputService.MousePosition);
				if (isMouseActive && cursorOverItem)
				{
					if (Model.CanFocus(view.Model))
					{
						Model.Focus(view.Model);
					}
				}
				// Select acts on the model's focused item, which the hover check above will
				// usually just have set to this entry.
				if (isMouseSelect && cursorOverItem)
				{
					Model.Select();
				}
			}
			if (menuEntries.Count > entriesPerScreen)
			{
				scrollvalue = UpdateScrollbar(Facade.ContentProvider.ScrollbarBackgroundTexture, Facade.ContentProvider.ScrollbarGripTexture, scrollvalue);
			}
		}

		/// <summary>
		/// Returns the new scroll value and handles grip dragging. While dragging, the cursor's
		/// place on the bar sets the start index, and focus jumps to the first visible entry if it
		/// has scrolled out of view. Otherwise the value is derived from the current start index.
		/// </summary>
		public float UpdateScrollbar(Texture2D scrollbarTexture, Texture2D gripTexture,float value)
		{
			// The bar is entriesPerScreen - 0.5 entry heights tall: at 40 pixels and 7 per screen,
			// that is 260.
			int size = (int)(menuEntries[0].Height*(entriesPerScreen-0.5));
			Rectangle barRect = new Rectangle(
					  Facade.GraphicsDevice.Viewport.Width * 3 / 4,
					  (int)menuItemsPosition,
					  Facade.ContentProvider.ScrollbarBackgroundTexture.Width, 
					  size);

			value = MathHelper.Clamp(value, 0, scrollMax);
			// The grip is centered on the point value / scrollMax of the way down the bar.
			int gripPositionY = barRect.Top + (int)(barRect.Height * (value / scrollMax));
			Rectangle gripRect = new Rectangle(
					  barRect.Left + (barRect.Width / 2) - Facade.ContentProvider.ScrollbarGripTexture.Width / 2,
					  gripPositionY - Facade.ContentProvider.ScrollbarGripTexture.Height / 2,
					  Facade.ContentProvider.ScrollbarGripTexture.Width,
					  Facade.ContentProvider.ScrollbarGripTexture.Height);

			bool cursorOverGrip = gripRect.Contains(Facade.InputService.MousePosition);
			if (Facade.InputService.IsMouseButtonReleased(Framework.Input.MouseButton.Left))
			{
				scrollBarActive = false;
			}
			else if (cursorOverGrip && Facade.InputService.IsMouseButtonPressed(Framework.Input.MouseButton.Left))
			{
				scrollBarActive = true;
			}
			if (scrollBarActive)
			{
				float positionY = Facade.InputService.MousePosition.Y;
				// A cursor above or below the bar leaves the window where it is and returns its
				// current value.
				if (positionY < barRect.Top || positionY > barRect.Bottom) 
				{
					return scrollMax * visibleEntryStartIndex / (menuEntries.Count-entriesPerScreen);
				}
				value = positionY*(scrollMax / (barRect.Top - barRect.Bottom));
				// Maps the cursor to 0 to 100: 130 pixels into a 260-pixel bar gives 50.
				value = scrollMax * (Facade.InputService.MousePosition.Y - barRect.Top) / barRect.Height;
				// Truncates: a value of 50 with 10 entries and 7 per screen gives int(1.5) = 1.
				visibleEntryStartIndex = Math.Max(0, (int)(value / scrollMax * (menuEntries.Count - entriesPerScreen)));
				int focusedItemIndex = getIndexOf(Model.FocusedItem);
				// Focus moves to the first visible entry when the drag has scrolled the focused
				// entry out of view.
				if (focusedItemIndex < visibleEntryStartIndex
				     || focusedItemIndex >= visibleEntryStartIndex + entriesPerScreen)
				{
					visibleEntryStartIndex = Math.Min(visibleEntryStartIndex, menuEntries.Count - 1);
					Model.Focus(menuEntries[visibleEntryStartIndex].Model);
				}
			}
			else
			{
                // Integer division: a start of 1 out of 3 gives 33, not 33.3.
                value = scrollMax * visibleEntryStartIndex / (menuEntries.Count - entriesPerScreen);
			}
			return value;
		}

		/// <summary>
		/// Uses the same bar and grip geometry as UpdateScrollbar, so the hit testing there matches
		/// what is drawn here. A change to one needs the same change to the other.
		/// </summary>
		private void DrawScrollbar(Texture2D scrollbarTexture, Texture2D gripTexture, float value)
		{
			int size = (int)(menuEntries[0].Height*(entriesPerScreen-0.5));
			Rectangle barRect = new Rectangle(
					  Facade.GraphicsDevice.Viewport.Width * 3 / 4,
					  (int)menuItemsPosition,
					  Facade.ContentProvider.ScrollbarBackgroundTexture.Width, 
					  size);

			value = MathHelper.Clamp(value, 0, scrollMax);

			// Multiplying by TransitionAlpha fades the scrollbar in and out together with the rest
			// of the screen.
			Color color = Color.White*TransitionAlpha;

			Facade.SpriteBatch
				  .Draw(Facade.ContentProvider.ScrollbarBackgroundTexture, barRect, color);

			int gripPositionY = barRect.Top + (int)(barRect.Height * (value / scrollMax));

			Rectangle gripRect = new Rectangle(
					  barRect.Left + (barRect.Width / 2) - Facade.ContentProvider.ScrollbarGripTexture.Width / 2,
					  gripPositionY - Facade.ContentProvider.ScrollbarGripTexture.Height / 2,
					  Facade.ContentProvider.ScrollbarGripTexture.Width,
					  Facade.ContentProvider.ScrollbarGripTexture.Height);

			Facade.SpriteBatch
				  .Draw(gripTexture, gripRect, color);
		}

		/// <summary>
		/// Hides the cursor and updates every entry as unselected, including entries outside the
		/// visible window.
		/// </summary>
		private void UpdateAsCovered(GameTime gameTime)
		{
			cursorPoint = new Point(-1, -1);

			foreach (MenuEntryView view in menuEntries)
			{
				view.Update(false, gameTime);
			}
		}

		#endregion
	}
}
