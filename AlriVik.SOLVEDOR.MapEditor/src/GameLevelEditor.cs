/*
 * Holds an editable level in memory and presents it through the game-engine interface so a
 * graphics engine can draw it like a running game. The constructor loads a LevelData into
 * dictionaries keyed by world position. The public Place and Erase methods edit those dictionaries
 * at the cursor, and GetLevelData writes them back out. SetGraphicsEngine must run before any
 * method that touches the cursor or the graphics engine, since it creates the cursor and stores
 * the engine. Camera rotation is animated: Rotate records a start and end orientation, and each
 * Update call advances it until it snaps into place. Gameplay members such as shooting, bullets
 * and collision return empty results, do nothing or throw.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Graphics;
using System.Linq;

#endregion
namespace AlriVik.SOLVEDOR.MapEditor
{
	/// <summary>
	/// GameLevelEditor class.
	/// </summary>
	public class GameLevelEditor : IGameEngine
	{
		#region Events

		/// <summary>
		/// The accessors discard the handler, so subscribing to this event has no effect.
		/// </summary>
		public event EventHandler GameLost
		{
			add { }
			remove { }
		}

		public event EventHandler GameCompleted
		{
			add { }
			remove { }
		}

		public event EventHandler<RotationEventArgs> RotationStarted;
		public event EventHandler<RotationEventArgs> RotationUpdated;
		public event EventHandler<RotationEventArgs> RotationEnded;

		public event EventHandler<ItemAddedEventArgs<ITile>> CubeAdded;
		public event EventHandler<ItemRemovedEventArgs<ITile>> CubeRemoved;
		public event EventHandler<ItemAddedEventArgs<ILavaBall>> LavaBallAdded;
		public event EventHandler<ItemRemovedEventArgs<ILavaBall>> LavaBallRemoved;

		public event EventHandler<ItemAddedEventArgs<ISpider>> SpiderAdded;
		public event EventHandler<ItemRemovedEventArgs<ISpider>> SpiderRemoved;

		#endregion

		#region Constructor(s)

		/// <summary>
		/// Both arguments are checked before any state is set, and the exception names the null
		/// one.
		/// </summary>
		public GameLevelEditor(string levelName, LevelData levelData)
		{
			if (levelName == null)
			{
				throw new ArgumentNullException("levelName");
			}
			else if (levelData == null)
			{
				throw new ArgumentNullException("levelData");
			}
			this.levelName = levelName;

			// The graphics engine is still null at this point, so loading skips the static
			// rebuild.
			SetLevelData(levelData);
		}

		#endregion

		#region LevelEditor Interface

		public void SetGraphicsEngine(GraphicsEngine ge)
		{
			this.graphicsEngine = ge;

			// The cursor starts one tile below the origin, with the same 10-unit size as tileSize,
			// facing the way the camera stands.
			cursor = new LevelEditorCursor(ge,
				new Vector3(0, -10, 0),
				new Vector3(10, 10, 10),
				this.camera.StandingOrientation,
				this.camera);

			// The marker's box was already sized by the spawnPoint setter during construction, so
			// it is drawn at the loaded spawn point.
			graphicsEngine.AddBoxMarker(spawnMarker);
		}

		public void Update(GameTime gameTime)
		{
			// Each call advances the animation by one fixed step rather than by elapsed time.
			if (rotating)
			{
				UpdateRotation();
			}
		}

		/// <summary>
		/// Rebuilds every collection through the same add helpers used for editing, so loaded data
		/// follows the same rules. Tiles must be loaded before buttons, because addGravityButton
		/// skips any position that already holds a tile.
		/// </summary>
		private void SetLevelData(LevelData level)
		{
			Console.WriteLine("Loading...");
			// Assigning through the property also moves the spawn marker box.
			this.spawnPoint = level.SpawnPoint;
			this.endZone = level.EndZone;

			tiles.Clear();
			foreach (TileData tile in level.Tiles)
			{
				// Any shape other than Cube is rebuilt as a ramp with its stored rotation.
				if (tile.Shape == TileShape.Cube)
				{
					addCube(GameMath.ToVector3(tile.Translation), tile.Texture, tileSize);
				}
				else
				{
					addRamp(GameMath.ToVector3(tile.Translation), tile.Texture, tileSize, tile.Rotation);
				}
			}

			this.gravityButtons.Clear();
			foreach (ButtonData button in level.Buttons)
			{
				var position = GameMath.ToVector3(button.Translation);

				addGravityButton(position, button.Rotation, button.Action);
			}

			this.spiders.Clear();
			foreach (SpiderData spider in level.Spiders)
			{
				addSpider(spider.SpawnPoint, spider.Rotation);
			}

			this.staticPortals.Clear();
			this.iterableStaticPortals.Clear();
			foreach (StaticPortalData portalData in level.StaticPortals)
			{
				addStaticPortal(
					GameMath.ToVector3(portalData.Portal1.Translation),
					portalData.Portal1.Rotation,
					GameMath.ToVector3(portalData.Portal2.Translation),
					portalData.Portal2.Rotation,
					portalData.Color
				);
			}

			if (graphicsEngine != null)
			{
				this.graphicsEngine.RebuildStatics();
			}
		}


		/// <summary>
		/// Builds a new LevelData snapshot from the editor's collections. It does not share lists
		/// with the editor.
		/// </summary>
		public LevelData GetLevelData()
		{
			LevelData level = new LevelData();
			level.SpawnPoint = this.spawnPoint;
			level.EndZone = this.endZone;

			level.Tiles = new List<TileData>();
			foreach (var tile in this.tiles.Values)
			{
				level.Tiles.Add(new TileData(new IntVector3(tile.Translation), tile.TileType, tile.Shape, tile.Orientation));
			}

			level.Buttons = new List<ButtonData>();
			foreach (IGravityButton button in this.gravityButtons.Values)
			{
				ButtonData buttonData = new ButtonData();
				buttonData.Action = button.Action;
				buttonData.Translation = button.Translation;
				buttonData.Rotation = button.Rotation;
				level.Buttons.Add(buttonData);
			}

			level.Spiders = new List<SpiderData>();
			foreach (ISpider spider in this.spiders.Values)
			{
				SpiderData spiderData = new SpiderData();
				spiderData.SpawnPoint = spider.Position;
				spiderData.Rotation = spider.Rotation;
				level.Spiders.Add(spiderData);
			}

			level.StaticPortals = new List<StaticPortalData>();
			// Reads the set rather than the dictionary, which holds each portal under both of its
			// ends and would write it twice.
			foreach (IStaticPortal portal in this.iterableStaticPortals)
			{
				// Each end's orientation is recovered from the rotation part of its transformation
				// matrix.
				var portalData = new StaticPortalData(
					GameMath.ToVector3(portal.PortalEnd1.TileCoordinates),
					Quaternion.CreateFromRotationMatrix(portal.PortalEnd1.Transformation),

					GameMath.ToVector3(portal.PortalEnd2.TileCoordinates),
					Quaternion.CreateFromRotationMatrix(portal.PortalEnd2.Transformation),

					portal.Color
				);
				level.StaticPortals.Add(portalData);
			}

			return level;
		}

		#region Entity Helpers

		/// <summary>
		/// The current placeable entity decides what to do and is handed the editor so it can call
		/// back into the public methods. Static geometry is then rebuilt so the change is drawn.
		/// </summary>
		public void PlaceEntity()
		{
			currentEntity.Place(this);
			this.graphicsEngine.RebuildStatics();
		}

		public void EraseEntity()
		{
			currentEntity.Erase(this);
			this.graphicsEngine.RebuildStatics();
		}

		/// <summary>
		/// Cubes and ramps share the tiles dictionary, so placing one replaces whatever tile was
		/// already at the cursor.
		/// </summary>
		public void PlaceCube()
		{
			addCube(cursor.Position, tileTexture, this.tileSize);
			this.graphicsEngine.RebuildStatics();
		}

		/// <summary>
		/// Removes any tile at the cursor, ramp or cube alike; EraseRamp behaves the same way.
		/// </summary>
		public void EraseCube()
		{
			removeCube(cursor.Position);
			this.graphicsEngine.RebuildStatics();
		}

		public void PlaceRamp()
		{
			addRamp(cursor.Position, tileTexture, this.tileSize, camera.StandingOrientation);
			this.graphicsEngine.RebuildStatics();
		}

		public void EraseRamp()
		{
			removeRamp(cursor.Position);
			this.graphicsEngine.RebuildStatics();
		}

		public void PlaceGravityButton()
		{
			Quaternion rotation = camera.StandingOrientation;
			// The button's action comes from comparing the cursor's orientation with the camera's
			// standing orientation.
			addGravityButton(
				cursor.Position,
				rotation,
				ButtonData.ActionFromQuaternions(cursor.Orientation, rotation));

			this.graphicsEngine.RebuildStatics();
		}

		public void EraseGravityButton()
		{
			removeGravityButton(cursor.Position);
			this.graphicsEngine.RebuildStatics();
		}

		public void MarkEndZone()
		{
			// Makes a box one tile wide centred on the cursor. For example, a cursor at (20,0,0)
			// with tileSize 10 gives (15,-5,-5) to (25,5,5).
			endZone = new BoundingBox(cursor.Position - tileSize / 2f, cursor.Position + tileSize / 2f);
		}

		public void ResetEndZone()
		{
			// A default BoundingBox has both corners at zero.
			this.endZone = new BoundingBox();
		}

		public void MarkSpawnPoint()
		{
			spawnPoint = cursor.Position;
		}

		public void ResetSpawnPoint()
		{
			// Goes through the setter, so the spawn marker moves back to the origin as well.
			spawnPoint = Vector3.Zero;
		}

		public void PlaceSpider()
		{
			// Unlike the tile methods, this does not rebuild statics itself; PlaceEntity rebuilds
			// after calling it.
			addSpider(cursor.Position, Matrix.CreateFromQuaternion(camera.StandingOrientation));
		}

		public void EraseSpider()
		{
			removeSpider(cursor.Position);
		}

		public void PlaceStaticPortal(Vector3 destPosition, Quaternion destOrientation, StaticPortalData.StaticPortalColor color)
		{
			// The source end sits at the cursor and faces the way the camera stands; the
			// destination comes from the caller.
			addStaticPortal(
				cursor.Position,
				camera.StandingOrientation,
				destPosition,
				destOrientation,
				color
			);
		}

		public void EraseStaticPortal()
		{
			removeStaticPortal(cursor.Position);
		}

		#endregion

		#endregion

		#region Camera/Cursor control

		private void Rotate(Quaternion rotation)
		{
			// Ignored while a turn is running, so a new request cannot restart the animation
			// halfway.
			if (rotating)
				return;

			rotSrc = Quaternion.CreateFromRotationMatrix(camera.Rotation);
			// Multiplying on the right applies the quarter turn in the camera's own frame.
			rotDst = rotSrc * rotation;
			rotLerp = 0;
			// Stores the camera's offset from the cursor in the starting frame, so UpdateRotation
			// can rotate it with the camera and keep the cursor as the pivot.
			rotOrigPan = Vector3.Transform(camera.pan - cursor.Position, Quaternion.Inverse(rotSrc));
			rotating = true;
		}

		/// <summary>
		/// Rotates the world around the cursor in some axis
		/// </summary>
		/// <param name="direction">The axis to rotate in.
		/// Exactly one component of the direciton vector must be 1 in magnitude.
		/// </param>
		public void Rotate(Vector3 direction)
		{
			// Components are tested in the order X, Y, Z, and the first one equal to exactly ±1
			// wins. A vector with no such component does nothing. For example, (1,0,0) turns the
			// camera +90° about Y.
			if (direction.X == -1)
				Rotate(Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationY(-MathHelper.PiOver2)));
			else if (direction.X == 1)
				Rotate(Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationY(+MathHelper.PiOver2)));
			else if (direction.Y == -1)
				Rotate(Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationX(-MathHelper.PiOver2)));
			else if (direction.Y == 1)
				Rotate(Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationX(+MathHelper.PiOver2)));
			else if (direction.Z == -1)
				Rotate(Quaternion.CreateFromAxisAngle(Vector3.Forward, +MathHelper.PiOver2));
			else if (direction.Z == 1)
				Rotate(Quaternion.CreateFromAxisAngle(Vector3.Forward, -MathHelper.PiOver2));
		}

		private void UpdateRotation()
		{
			// Each call adds 1/60 and clamps at 1. SmoothStep eases the start and end, so after 30
			// calls rotLerp is 0.5 and the slerp is halfway.
			rotLerp = Math.Min(rotLerp + 1f / 60, 1);
			Quaternion quat = Quaternion.Slerp(rotSrc, rotDst, MathHelper.SmoothStep(0, 1, rotLerp));

			camera.Rotation = Matrix.CreateFromQuaternion(quat);
			camera.pan = Vector3.Transform(rotOrigPan, quat) + cursor.Position;

			if (rotLerp == 1)
			{
				rotating = false;
				
				// Snapping removes the small drift left by interpolation, so later axis-based
				// moves stay aligned to the grid.
				camera.Rotation = GameMath.SnapRotationMatrix(camera.Rotation);
				// The cursor marker is resized to the new camera axes once the turn ends.
				cursor.UpdateMarkerBounds();
			}
		}

		/// <summary>
		/// Pans the camera in the window's plane
		/// </summary>
		/// <param name="direction">Exactly one component of the direciton vector must be 1 in magnitude.</param>
		public void Pan(Vector3 direction)
		{
			// Both the input and the resulting shift are normalized, so each call pans exactly one
			// unit along the camera-relative direction.
			direction.Normalize();
			var shift = camera.Rotation.Down * direction.Y + camera.Rotation.Right * direction.X + camera.Rotation.Forward * direction.Z;
			shift.Normalize();
			camera.pan += shift;
		}

		/// <summary>
		/// Moves the cursor in 3n coordinate system, based on camera orientation
		/// </summary>
		/// <param name="direction">Exactly one component of the direciton vector must be 1 in magnitude.</param>
		public void MoveCursor(Vector3 direction)
		{
			// Cursor moves are ignored during a turn, so the cursor cannot shift while it acts as
			// the pivot.
			if (rotating)
				return;

			var shift = Vector3.Zero;

			if (direction.X != 0)
			{
				// The sideways axis is the cross product of the camera's down and forward vectors.
				// Moving along it, like the other axes, shifts by one tile size.
				var n = Vector3.Cross(camera.Rotation.Down, camera.Rotation.Forward);
				n.Normalize();
				// A positive component moves against the axis, and several nonzero components
				// combine into one diagonal step.
				shift += direction.X > 0 ? n * -tileSize.X : n * tileSize.X;
			}
			if (direction.Y != 0)
				shift += direction.Y > 0 ? camera.Rotation.Down * -tileSize.Y : camera.Rotation.Down * tileSize.Y;
			if (direction.Z != 0)
				shift += direction.Z > 0 ? camera.Rotation.Forward * -tileSize.Z : camera.Rotation.Forward * tileSize.Z;

			cursor.Position += shift;
		}

		public void RotateOrientation(Vector3 direction)
		{
			Quaternion q = this.cursor.Orientation;

			// Each nonzero component applies a quarter turn about a camera-relative axis.
			// Multiplying on the left applies it in world terms. Turns are applied in the order X,
			// Y, Z and then snapped to the grid.
			if (direction.X > 0)
			{
				q = Quaternion.CreateFromAxisAngle(camera.Down, -MathHelper.PiOver2) * q;
			}
			if (direction.X < 0)
			{
				q = Quaternion.CreateFromAxisAngle(camera.Down, +MathHelper.PiOver2) * q;
			}
			if (direction.Y > 0)
			{
				q = Quaternion.CreateFromAxisAngle(Vector3.Cross(camera.Forward, camera.Down), -MathHelper.PiOver2) * q;
			}
			if (direction.Y < 0)
			{
				q = Quaternion.CreateFromAxisAngle(Vector3.Cross(camera.Forward, camera.Down), +MathHelper.PiOver2) * q;
			}
			if (direction.Z > 0)
			{
				q = Quaternion.CreateFromAxisAngle(camera.Forward, +MathHelper.PiOver2) * q;
			}
			if (direction.Z < 0)
			{
				q = Quaternion.CreateFromAxisAngle(camera.Forward, -MathHelper.PiOver2) * q;
			}

			cursor.Orientation = GameMath.SnapQuaternion(q);
		}
		
		#endregion

		#region Placeable logic

		public void CycleEntity(bool reverse = false)
		{
			int len = placeableEntities.Length;
			placeableEntities[entityIndex].Blur(this);
			// Adding len - 1 instead of subtracting 1 keeps the index non-negative. With index 0
			// and 7 entities, reverse gives (0 + 6) % 7 = 6. The old entity is blurred before the
			// new one is focused.
			currentEntity = placeableEntities[entityIndex = (reverse ? entityIndex + len - 1 : entityIndex + 1) % len];
			placeableEntities[entityIndex].Focus(this);
		}

		public void CycleTexture(bool reverse = false)
		{
			// The texture index changes only when the current entity uses textures, and it wraps
			// the same way as the entity index.
			if (placeableEntities[entityIndex].UsesTextures)
			{
				textureIndex = (reverse ? textureIndex + tileTextures.textures.Length - 1 : textureIndex + 1) % tileTextures.textures.Length;
			}
		}

		public string GetOverlayText()
		{
			// The brace tokens are part of the returned text as written.
			string text = "Editing \"" + levelName + "\" ({{NAME}})\n";
			text += "Placing `" + currentEntity.Name + "` ({{ENTITY}})";
			if (currentEntity.UsesTextures)
			{
				text += " with texture '" + tileTexture + "' ({{MATERIAL}})";
			}
			return text;
		}

		#endregion

		#region Entity editing

		/// <summary>
		/// These shared empty lists are returned every time, so the editor reports no lava balls,
		/// portal bullets or dynamic portals.
		/// </summary>
		private List<ILavaBall> emptyLavaBallList = new List<ILavaBall>();
		private List<IPortalBullet> emptyPortalBulletList = new List<IPortalBullet>();
		private List<IDynamicPortal> emptyDynamicPortalList = new List<IDynamicPortal>();

		private LevelEditorCamera camera = new LevelEditorCamera();
		private Vector3 tileSize = new Vector3(10, 10, 10);
		/// <summary>
		/// Keys are exact Vector3 values, so a lookup only matches a position with identical
		/// components. Each position holds one tile.
		/// </summary>
		private Dictionary<Vector3, ITile> tiles = new Dictionary<Vector3, ITile>();
		private Dictionary<Vector3, IGravityButton> gravityButtons = new Dictionary<Vector3, IGravityButton>();
		private Dictionary<Vector3, ISpider> spiders = new Dictionary<Vector3, ISpider>();
		/// <summary>
		/// Each portal is stored twice here, once under each end; the HashSet below holds each
		/// portal once for enumeration.
		/// </summary>
		private Dictionary<Vector3, IStaticPortal> staticPortals = new Dictionary<Vector3, IStaticPortal>();
		private HashSet<IStaticPortal> iterableStaticPortals = new HashSet<IStaticPortal>();

		#region Cube

		private void addCube(Vector3 position, TileTexture texture, Vector3 size)
		{
			var block = LevelEditorHelper.CreateTile(new TileData(
					new IntVector3(position),
					texture,
					TileShape.Cube
			));
			// Indexer assignment replaces any tile already at this position rather than throwing.
			this.tiles[position] = block;
		}

		private void removeCube(Vector3 position)
		{
			this.tiles.Remove(position);
		}

		#endregion

		#region Ramp

		private void addRamp(Vector3 position, TileTexture texture, Vector3 size, Quaternion orientation)
		{
			var block = LevelEditorHelper.CreateTile(new TileData(
					new IntVector3(position),
					texture,
					TileShape.Ramp,
					orientation
			));
			this.tiles[position] = block;
		}

		private void removeRamp(Vector3 position)
		{
			this.tiles.Remove(position);
		}

		#endregion

		#region Button

		private void addGravityButton(Vector3 position, Quaternion rotation, ButtonAction action)
		{
			// A button is not placed inside an occupied tile position, but it does overwrite an
			// existing button.
			if (tiles.ContainsKey(position))
				return;

			this.gravityButtons[position] = LevelEditorHelper.CreateGravityButton(
				position,
				rotation,
				action
			);
		}

		private void removeGravityButton(Vector3 position)
		{
			this.gravityButtons.Remove(position);
		}

		#endregion

		#region Spider

		private void addSpider(Vector3 position, Matrix rotation)
		{
			// Removing first turns Add into a replace, since Add throws on a duplicate key.
			if (spiders.ContainsKey(position))
			{
				spiders.Remove(position);
			}
			this.spiders.Add(position, LevelEditorHelper.CreateSpider(position, rotation));
		}

		private void removeSpider(Vector3 position)
		{
			this.spiders.Remove(position);
		}

		#endregion

		#region Portal

		private void addStaticPortal(Vector3 sourcePosition, Quaternion sourceOrientation, Vector3 destPosition, Quaternion destOrientation, StaticPortalData.StaticPortalColor color)
		{
			// Rejected when either end is already taken or both ends coincide. This keeps each key
			// pointing at exactly one portal.
			if (staticPortals.ContainsKey(sourcePosition) || staticPortals.ContainsKey(destPosition) || sourcePosition == destPosition)
			{
				return;
			}
			var portal = LevelEditorHelper.CreateStaticPortal(sourcePosition, sourceOrientation, destPosition, destOrientation, color);
			staticPortals.Add(sourcePosition, portal);
			staticPortals.Add(destPosition, portal);
			iterableStaticPortals.Add(portal);
		}

		private void removeStaticPortal(Vector3 position)
		{
			if (!staticPortals.ContainsKey(position))
			{
				return;
			}
			var portal = staticPortals[position];

			// Both ends are removed using each end's rounded translation, so erasing either end
			// removes the whole portal.
			staticPortals.Remove(GameMath.Round(portal.PortalEnd1.Transformation.Translation));
			staticPortals.Remove(GameMath.Round(portal.PortalEnd2.Transformation.Translation));

			iterableStaticPortals.Remove(portal);
		}

		#endregion

		#region Textures

		public string LevelName
		{
			get { return this.levelName; }
		}

		/// <summary>
		/// Reads the texture at the current index on each access, so CycleTexture takes effect
		/// immediately.
		/// </summary>
		private TileTexture tileTexture { get { return tileTextures.textures[textureIndex].texture; } }

		private Vector3 spawnPoint
		{
			get { return this.spawnPointPrivate; }
			set
			{
				this.spawnPointPrivate = value;
				// The marker box spans one tile plus the cursor's mark border on each side of the
				// spawn point.
				this.spawnMarker.bbox = new BoundingBox(
					spawnPointPrivate - (tileSize / 2 + LevelEditorCursor.markBorder),
					spawnPointPrivate + (tileSize / 2 + LevelEditorCursor.markBorder)
				);
			}
		}

		#endregion

		public ICharacter Player
		{
			// The editor camera stands in as the player character.
			get { return camera; }
		}

		public IEnumerable<ICollisionTriangle> CollisionTriangles
		{
			get { throw new NotImplementedException(); }
		}

		public BoundingBox EndZone
		{
			get { return this.endZone; }
		}

		public Vector3 SpawnPoint
		{
			get { return this.spawnPoint; }
		}

		public IEnumerable<ITile> Cubes
		{
			get { return tiles.Values; }
		}

		public IEnumerable<IGravityButton> GravityButtons
		{
			get { return gravityButtons.Values; }
		}

		public IEnumerable<ISpider> Spiders
		{
			get { return spiders.Values; }
		}

		#endregion

		#region Tile Placing

		private static IPlaceableEntity[] placeableEntities = 
		{
			new PlaceableCube(),
			new PlaceableRamp(),
			new PlaceableGravityButton(),
			new PlaceableSpider(),
			new PlaceablePortal(),
			new PlaceableSpawnPoint(),
			new PlaceableEndZone()
		};

		private static TextureManager tileTextures = new TextureManager();

		private IPlaceableEntity currentEntity = placeableEntities[0];
		private int entityIndex = 0, textureIndex = 0;

		#endregion

		public LevelEditorCursor cursor;

		private readonly string levelName;
		private GraphicsEngine.MarkedBox spawnMarker
			= new GraphicsEngine.MarkedBox(Color.Green, new Color(0, 64, 0));

		private GraphicsEngine graphicsEngine;

		/// <summary>
		/// By default the end zone is a 10-unit box whose top face sits at the origin.
		/// </summary>
		private BoundingBox endZone = new BoundingBox(new Vector3(-5, -10, -5), new Vector3(5, 0, 5));
		Vector3 spawnPointPrivate;

		#region Camera rotation animation

		/// <summary>
		/// Animation state shared by Rotate and UpdateRotation; the last three fields are valid
		/// only while rotating is true.
		/// </summary>
		private bool rotating = false;
		private float rotLerp;
		private Quaternion rotSrc, rotDst;
		private Vector3 rotOrigPan;

		#endregion

		public Microsoft.Xna.Framework.BoundingBox KillZone
		{
			get { throw new NotImplementedException(); }
		}

		public IEnumerable<IStaticPortal> StaticPortals
		{
			get { return this.iterableStaticPortals; }
		}

		RayCollisionResult? IGameEngine.Intersects(Ray ray)
		{
			// Null means no hit, so rays never collide with anything in the editor.
			return null;
		}

		public IEnumerable<ILavaBall> LavaBalls
		{
			get { return this.emptyLavaBallList; }
		}

		public IEnumerable<IDynamicPortal> DynamicPortals
		{
			get { return emptyDynamicPortalList; }
		}

		public IEnumerable<IPortalBullet> PortalBullets
		{
			get { return emptyPortalBulletList; }
		}

		public void ShootLeftPortal()
		{
		}

		public void ShootRightPortal()
		{
		}

		public bool IsRotating
		{
			get { return rotating; }
		}

		public Vector3 CursorPosition
		{
			get { return cursor.Position; }
		}

		public Quaternion StandingOrientation
		{
			get { return camera.StandingOrientation; }
		}

		public IEnumerable<DebugSphere> DebugSpheres
		{
			// Each access returns a new empty list. The Add and Remove methods below keep nothing,
			// and Remove always reports false.
			get { return new List<DebugSphere>(); }
		}

		public IEnumerable<DebugLine> DebugLines
		{
			get { return new List<DebugLine>(); }
		}

		public void AddDebugShape(DebugLine line)
		{
		}

		public void AddDebugShape(DebugSphere sphere)
		{
		}

		public bool RemoveDebugShape(DebugLine line)
		{
			return false;
		}

		public bool RemoveDebugShape(DebugSphere sphere)
		{
			return false;
		}

		public event Action<IStaticPortal> StaticPortalAdded;
		public event Action<IStaticPortal> StaticPortalRemoved;

		public void ShootLaserBullet(Vector3 position, Vector3 direction, Color color)
		{
			throw new NotImplementedException();
		}

		public IEnumerable<ISixSidedTurret> SixSidedTurrets
		{
			get
			{
				// Builds new turret objects on each access from tiles with the SixSidedTurret
				// texture, so the list always matches the current tiles.
				List<ISixSidedTurret> turrets = new List<ISixSidedTurret>();

				foreach (ITile tile in this.Cubes.Where<ITile>((ITile p) => {
					return p.TileType == TileTexture.SixSidedTurret;
				}))
				{
					turrets.Add(LevelEditorHelper.CreateSixSidedTurret(tile.Translation));
				}

				return turrets;
			}
		}


		public IEnumerable<ILaserBullet> LaserBullets
		{
			// Always returns an empty array.
			get { return new ILaserBullet[0]; }
		}

		public IEnumerable<IRotatingTurret> RotatingTurrets
		{
			get {
				// Works like SixSidedTurrets, but for tiles with the RotatingTurret texture.
				List<IRotatingTurret> turrets = new List<IRotatingTurret>();

				foreach (ITile tile in this.Cubes.Where<ITile>((ITile p) => {
					return p.TileType == TileTexture.RotatingTurret;
				}))
				{
					turrets.Add(LevelEditorHelper.CreateRotatingTurret(tile.Translation));
				}
				
				return turrets; }
		}

		public event Action<ILaserBullet> LaserBulletShot;
		public event Action<IPortalBullet> PortalBulletShot;
		public event Action<ICharacter> Portaled;

	}

}
