/*
 * Turns one LevelData into a running level and keeps it in step with a physics engine. The
 * constructor builds the physics objects: collision and rubber triangles, end and kill zones,
 * gravity-button quads, spider crawlers, lava spheres, turrets and static portals. It keeps
 * dictionaries from physics handles back to game objects, so zone callbacks, bullet hits and ray
 * hits can be mapped to what they touched. Update steps physics only while no world rotation is
 * running, and advances gameplay only while isRunning holds; player death or the player reaching
 * the end zone clears it, and whichever comes first raises its event once. Left and right portal
 * shots each set one end of a single dynamic portal, and the engine rebuilds its physics portal
 * pair whenever both ends exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Physics;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
    /// <summary>
    /// Public collections are exposed as enumerations over the internal lists and dictionaries, so
    /// callers see later additions and removals without re-querying.
    /// </summary>
    internal sealed class GameEngine : IGameEngine
    {
        /// <summary>
        /// Raised by Player_Died, at most once, and only if the end zone has not already completed
        /// the game.
        /// </summary>
        public event EventHandler GameLost;
        /// <summary>
        /// Raised from EndZone_EllipsoidEntered only for the player's ellipsoid; after it, neither
        /// this nor GameLost fires again, since both paths clear isRunning.
        /// </summary>
        public event EventHandler GameCompleted;
        /// <summary>
        /// AddSpider also raises this for level spiders, but during construction no handler can be
        /// attached yet.
        /// </summary>
        public event EventHandler<ItemAddedEventArgs<ISpider>> SpiderAdded;
        /// <summary>
        /// Raised when UpdateGameplay finds a spider close enough to a lava ball.
        /// </summary>
        public event EventHandler<ItemRemovedEventArgs<ISpider>> SpiderRemoved;
        public event EventHandler<ItemAddedEventArgs<ITile>> CubeAdded;
        public event EventHandler<ItemRemovedEventArgs<ITile>> CubeRemoved;
        public event EventHandler<ItemAddedEventArgs<ILavaBall>> LavaBallAdded;
        public event EventHandler<ItemRemovedEventArgs<ILavaBall>> LavaBallRemoved;
        /// <summary>
        /// Raised by AddPortal, both for level portals during construction and each time the
        /// dynamic portal is rebuilt.
        /// </summary>
        public event Action<IStaticPortal> StaticPortalAdded;
        public event Action<IStaticPortal> StaticPortalRemoved;
        public event Action<ILaserBullet> LaserBulletShot;
        public event Action<IPortalBullet> PortalBulletShot;
        /// <summary>
        /// Only the player's ellipsoid is wired to this event, in the constructor.
        /// </summary>
        public event Action<ICharacter> Portaled;

        /// <summary>
        /// The three rotation events pass subscriptions straight through to the GravityRotation
        /// instance, so handlers attach to that object and get whatever sender it passes.
        /// </summary>
        public event EventHandler<RotationEventArgs> RotationStarted
        {
            add
            {
                rotation.RotationStarted += value;
            }
            remove
            {
                rotation.RotationStarted -= value;
            }
        }

        public event EventHandler<RotationEventArgs> RotationUpdated
        {
            add
            {
                rotation.RotationUpdated += value;
            }
            remove
            {
                rotation.RotationUpdated -= value;
            }
        }

        public event EventHandler<RotationEventArgs> RotationEnded
        {
            add
            {
                rotation.RotationEnded += value;
            }
            remove
            {
                rotation.RotationEnded -= value;
            }
        }

        public Vector3 SpawnPoint
        {
            get { return spawnPoint; }
        }

        public BoundingBox EndZone
        {
            get { return endZone.Bounds; }
        }

        public ICharacter Player
        {
            get { return player; }
        }

        /// <summary>
        /// In the shown code this holds only the player, added in the constructor.
        /// </summary>
        public IEnumerable<ICharacter> Characters
        {
            get { return characters.Values; }
        }

        /// <summary>
        /// Holds both ordinary and rubber triangles, but not the gravity-button triangles, which
        /// are never put in triangles.
        /// </summary>
        public IEnumerable<ICollisionTriangle> CollisionTriangles
        {
            get { return triangles.Values; }
        }

        public IEnumerable<ITile> Cubes
        {
            // Slab tiles with the Lava texture are left out here; the constructor represents
            // lava tiles as the spheres in lavaBalls. Each enumeration wraps the tiles in new Tile
            // objects.
            get { return levelData.Tiles.Where((p) => p.Shape != TileShape.Slab || p.Texture != TileTexture.Lava).Select((p) => new Tile(p)); }
        }

        public IEnumerable<IGravityButton> GravityButtons
        {
            get { return gravityButtons; }
        }

        public IEnumerable<ISpider> Spiders
        {
            get { return spiders; }
        }

        public bool IsRotating
        {
            get { return rotation.IsRotating; }
        }

        public BoundingBox KillZone
        {
            get { return killZone.Bounds; }
        }

        /// <summary>
        /// Leaves out the StaticPortal built for the dynamic portal, so that one is reachable only
        /// through DynamicPortals; while portal.Portal is null nothing is filtered, since the list
        /// never holds null.
        /// </summary>
        public IEnumerable<IStaticPortal> StaticPortals
        {
            get { return staticPortals.Where((p) => p != portal.Portal); }
        }

        public IEnumerable<IDynamicPortal> DynamicPortals
        {
            // Builds a new one-element array on each call, always wrapping the same dynamic
            // portal.
            get { return new IDynamicPortal[] { portal }; }
        }

        public IEnumerable<ILavaBall> LavaBalls
        {
            get { return lavaBalls.Values; }
        }

        public IEnumerable<DebugSphere> DebugSpheres
        {
            get { return debugSpheres; }
        }

        public IEnumerable<DebugLine> DebugLines
        {
            get { return debugLines; }
        }

        public IEnumerable<IPortalBullet> PortalBullets
        {
            get { return portalBullets.Values; }
        }

        public IEnumerable<ISixSidedTurret> SixSidedTurrets
        {
            get { return sixSidedTurrets; }
        }

        public IEnumerable<ILaserBullet> LaserBullets
        {
            get { return laserBullets.Values; }
        }

        public IEnumerable<IRotatingTurret> RotatingTurrets
        {
            get { return rotatingTurrets; }
        }

        private readonly LevelData levelData;
        private readonly Vector3 spawnPoint;
        private readonly IPhysicsEngine physics;
        /// <summary>
        /// The single player Character; it is also stored in characters under its ellipsoid.
        /// </summary>
        private readonly Character player;
        /// <summary>
        /// Runs world rotations; Update skips physics steps while it reports IsRotating.
        /// </summary>
        private readonly GravityRotation rotation = new GravityRotation();
        private readonly IPhysicsBoxZone endZone;
        /// <summary>
        /// Keyed by physics sphere so that zone callbacks, ray hits and TryGetCharacter can map a
        /// sphere back to its Character.
        /// </summary>
        private readonly Dictionary<IPhysicsSphere, Character> characters = new Dictionary<IPhysicsSphere, Character>();
        /// <summary>
        /// Maps each registered physics triangle to its wrapper; Intersects returns null for
        /// triangles missing here.
        /// </summary>
        private readonly Dictionary<IPhysicsTriangle, CollisionTriangle> triangles = new Dictionary<IPhysicsTriangle, CollisionTriangle>();
        private readonly List<GravityButton> gravityButtons = new List<GravityButton>();
        private readonly List<GameCore.NPC.Spider.Spider> spiders = new List<GameCore.NPC.Spider.Spider>();
        private readonly Dictionary<IPhysicsSphere, LavaBall> lavaBalls = new Dictionary<IPhysicsSphere, LavaBall>();
        /// <summary>
        /// Holds the level portals plus the StaticPortal currently built for the dynamic portal.
        /// </summary>
        private readonly List<StaticPortal> staticPortals = new List<StaticPortal>();
        /// <summary>
        /// Starts true and is only ever set to false, by death or completion; it gates
        /// UpdateGameplay and both end handlers.
        /// </summary>
        private bool isRunning = true;
        /// <summary>
        /// Snapshot of ellipsoid rotations taken at RotationStarted and reused for every later
        /// update of that rotation.
        /// </summary>
        private readonly List<SavedRotation> savedRotations = new List<SavedRotation>();
        private readonly IPhysicsBoxZone killZone;
        private readonly List<DebugSphere> debugSpheres = new List<DebugSphere>();
        private readonly List<DebugLine> debugLines = new List<DebugLine>();
        private readonly DynamicPortal playerPortal = new DynamicPortal();
        /// <summary>
        /// An entry means the bullet is still live. Each handler removes the entry and the physics
        /// bullet together, so after the first event for a bullet, later ones find nothing and do
        /// nothing.
        /// </summary>
        private readonly Dictionary<IPhysicsBullet, PortalBullet> portalBullets = new Dictionary<IPhysicsBullet, PortalBullet>();
        private readonly Dictionary<IPhysicsBullet, LaserBullet> laserBullets = new Dictionary<IPhysicsBullet, LaserBullet>();
        /// <summary>
        /// Triangles a portal bullet may place a portal on; hits are looked up by
        /// args.Triangle.Points through Triangle's own equality.
        /// </summary>
        public readonly HashSet<Triangle> portalTriangles = new HashSet<Triangle>();
        private readonly List<SixSidedTurret> sixSidedTurrets = new List<SixSidedTurret>();
        private readonly List<RotatingTurret> rotatingTurrets = new List<RotatingTurret>();
        /// <summary>
        /// The one dynamic portal; left shots set End1 and right shots set End2.
        /// </summary>
        private DynamicPortal portal = new DynamicPortal();

        /// <summary>
        /// Construction order matters: spawnPoint is stored before CreateCharacter reads it, and
        /// rotation handlers are attached after the world is built.
        /// </summary>
        public GameEngine(LevelData levelData)
        {
            if (levelData == null)
            {
                throw new ArgumentNullException("levelData");
            }
            this.levelData = levelData;
            this.spawnPoint = levelData.SpawnPoint;
            this.physics = PhysicsFactory.CreateEngine();
            this.player = CreateCharacter();
            this.player.Died += Player_Died;
            this.characters.Add(player.Ellipsoid, player);
            // The lambda ignores its argument and always reports the player as the character that
            // went through a portal.
            this.player.Ellipsoid.Portaled += p => RaisePortaled(this.player);
            this.endZone = physics.AddZone(levelData.EndZone);
            this.endZone.EllipsoidEntered += EndZone_EllipsoidEntered;

            // Triangle collisions
            IPhysicsTriangle triangle;
            // Plain level triangles get almost no bounce (0.01), against full bounce (1) for
            // rubber triangles below.
            foreach (Triangle p in levelData.GetCollisionTriangles())
            {
                triangle = physics.AddTriangle(p.P1, p.P2, p.P3);
                triangle.Bounciness = 0.01f;
                this.triangles.Add(triangle, new CollisionTriangle(triangle));
            }

            // Rubber triangles
            IPhysicsTriangle triangle2;
            foreach (Triangle p in levelData.GetRubberTriangles())
            {
                triangle2 = physics.AddTriangle(p.P1, p.P2, p.P3);
                triangle2.Bounciness = 1;
                this.triangles.Add(triangle2, new CollisionTriangle(triangle2));
            }

            // Leaving this zone kills characters and removes bullets, so it bounds the playable
            // volume.
            this.killZone = physics.AddZone(levelData.GetKillZone());
            this.killZone.EllipsoidExited += KillZone_EllipsoidExited;
            this.killZone.BulletExited += KillZone_BulletExited;

            // Buttons may be null, and then no buttons are made; Spiders below is treated the same
            // way.
            if (levelData.Buttons != null)
            {
                foreach (ButtonData b in levelData.Buttons)
                {
                    Quad q = b.Surface;
                    // The quad is split along its P1–P3 diagonal into P1,P2,P3 and P3,P4,P1. These
                    // triangles are not in triangles, so a ray hitting a button makes Intersects
                    // return null.
                    IPhysicsTriangle buttonTriangle1 = physics.AddTriangle(q.P1, q.P2, q.P3);
                    IPhysicsTriangle buttonTriangle2 = physics.AddTriangle(q.P3, q.P4, q.P1);
                    // For example, P1=(0,0,0), P2=(1,0,0), P3=(1,1,0) gives Cross((1,1,0),(1,0,0))
                    // = (0,0,-1), so the normal's side depends on the quad's winding.
                    Vector3 normal = Vector3.Normalize(Vector3.Cross(q.P3 - q.P1, q.P2 - q.P1));
                    Quaternion rotation = b.GravityRotation;
                    this.gravityButtons.Add(new GravityButton(
                        this, b.Translation, q,
                        normal,
                        rotation,
                        b.Action,
                        buttonTriangle1, buttonTriangle2));
                }
            }

            if (levelData.Spiders != null)
            {
                foreach (SpiderData s in levelData.Spiders)
                {
                    AddSpider(CreateSpider(s.SpawnPoint));
                }
            }

            this.rotation.RotationStarted += Rotation_RotationStarted;
            this.rotation.RotationUpdated += Rotation_RotationUpdated;
            this.rotation.RotationEnded += Rotation_RotationEnded;
           {
               // A fixed seed makes the lava jitter come out the same every time the level is
               // built.
               Random random = new Random(1);
               // Every Lava-textured tile, whatever its shape, is turned into a 2x2x2 grid of
               // 8 spheres. Translation is treated as the tile center, since subtracting half of
               // Size gives the minimum corner. Only Size.X is used for all three axes.
               foreach (TileData d in (from p in levelData.Tiles where p.Texture == TileTexture.Lava select p))
               {
                   const int density = 2;
                   float r = TileData.Size.X / density;
                   float r_2 = r / 2;

                    for (int x = 0; x < density; ++x)
                    {
                        for (int y = 0; y < density; ++y)
                        {
                            for (int z = 0; z < density; ++z)
                            {
                                // Taking Size.X as 8 for example, r=4 and r_2=2, so the sphere
                                // centers sit 2 units either side of the tile center on each axis,
                                // before a jitter of 0.1 times NextUnitVector3.
                                Vector3 position = GameMath.ToVector3(d.Translation) - GameMath.ToVector3(TileData.Size) / 2 + new Vector3(r_2) + new Vector3(r * x, r * y, r * z) + GameMath.NextUnitVector3(random) * 0.1f;
                                // The radius is 90% of half a cell, so with r=4 the radius is 1.8
                                // and neighboring balls 4 apart start with a 0.4 gap before
                                // jitter.
                                IPhysicsSphere ellipsoid = physics.AddEllipsoid(position, r_2 * 0.9f, 20, 0, 0.99f);

                                this.lavaBalls.Add(ellipsoid, new LavaBall(this, ellipsoid));
                            }
                        }
                    }
                }
                // Each SixSidedTurret or RotatingTurret tile gives one turret at the tile's
                // Translation, always colored White.
                foreach(TileData d in (from p in levelData.Tiles where p.Texture == TileTexture.SixSidedTurret select p))
                {
                    this.sixSidedTurrets.Add(new SixSidedTurret(this, GameMath.ToVector3(d.Translation), Color.White));
                }

                foreach (TileData d in (from p in levelData.Tiles where p.Texture == TileTexture.RotatingTurret select p))
                {
                    this.rotatingTurrets.Add(new RotatingTurret(this, GameMath.ToVector3(d.Translation), Color.White));
                }

                // Unlike Buttons and Spiders, StaticPortals is iterated without a null check, so
                // the level must supply it. Level portals are added with flipGravity true, whereas
                // dynamic portals use false.
                foreach (var p in levelData.StaticPortals)
                {
                    this.AddPortal(p.Portal1.Transformation, p.Portal2.Transformation, true);
                }

                this.portalTriangles.UnionWith(levelData.GetPortalTriangles());
            }
        }

        /// <summary>
        /// Creates the physics portal pair, wraps it, assigns a color, adds it to staticPortals and
        /// raises StaticPortalAdded, in that order, so handlers find it already listed.
        /// </summary>
        private StaticPortal AddPortal(Matrix t1, Matrix t2, bool flipGravity)
        {
            var iPortal = physics.AddPortal(t1, t2, 10, 10, flipGravity);
            // This local named portal is the new StaticPortal and hides the engine's dynamic
            // portal field for the rest of the method.
            StaticPortal portal = new StaticPortal(physics, iPortal, new StaticPortalEnd(iPortal.PortalEnd1), new StaticPortalEnd(iPortal.PortalEnd2));
            // The color cycles by how many static portals exist now, so the seventh gets Red
            // again. Removals lower the count, so colors can repeat among live portals. The
            // dynamic portal's StaticPortal also counts.
            portal.Color = new DataContracts.StaticPortalData.StaticPortalColor[]
            {
                DataContracts.StaticPortalData.StaticPortalColor.Red,
                DataContracts.StaticPortalData.StaticPortalColor.Indigo,
                DataContracts.StaticPortalData.StaticPortalColor.Blue,
                DataContracts.StaticPortalData.StaticPortalColor.Green,
                DataContracts.StaticPortalData.StaticPortalColor.Pink,
                DataContracts.StaticPortalData.StaticPortalColor.Yellow
            }[this.staticPortals.Count % 6];
            this.staticPortals.Add(portal);
            var a = StaticPortalAdded;
            if (a != null)
            {
                a(portal);
            }
            return portal;
        }

        /// <summary>
        /// Returns false and does nothing if the portal is not listed. Otherwise
        /// StaticPortalRemoved fires after the list removal and before portal.Remove is called.
        /// </summary>
        private bool RemovePortal(StaticPortal portal)
        {
            if (this.staticPortals.Remove(portal))
            {
                var a = StaticPortalRemoved;
                if (a != null)
                {
                    a(portal);
                }
                portal.Remove();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null transformation means the end is not placed. The Transformation getter throws
        /// until it is, so callers check Placed first. Surface always throws.
        /// </summary>
        private class DynamicPortalEnd : IDynamicPortalEnd
        {
            public Matrix? transformation = null;
            public Matrix Transformation
            {
                get
                {
                    if (transformation == null)
                    {
                        throw new InvalidOperationException();
                    }
                    return transformation.Value;
                }
                set
                {
                    transformation = value;
                }
            }

            public Quad Surface
            {
                get { throw new NotSupportedException(); }
            }

            public bool Placed
            {
                get { return transformation != null; }
            }
        }

        /// <summary>
        /// Each end setter does nothing when the value is unchanged. Otherwise it stores the value,
        /// raises that end's Changed event, and then raises Opened or Closed if IsOpen flipped. For
        /// example, setting End1 while End2 is null raises only PortalEnd1Changed; then setting
        /// End2 raises PortalEnd2Changed followed by Opened.
        /// </summary>
        private class DynamicPortal : IDynamicPortal
        {
            public Matrix? End1
            {
                get
                {
                    return end1.transformation;
                }
                set
                {
                    if (end1.transformation != value)
                    {
                        // IsOpen is read before the assignment, so the check after it can tell
                        // whether this change opened or closed the portal.
                        bool wasOpened = this.IsOpen;
                        end1.transformation = value;
                        this.RaisePortalEnd1Changed();
                        if (!wasOpened && IsOpen)
                        {
                            this.RaiseOpened();
                        }
                        if (wasOpened && !IsOpen)
                        {
                            this.RaiseClosed();
                        }
                    }
                }
            }

            public Matrix? End2
            {
                get
                {
                    return end2.transformation;
                }
                set
                {
                    if (end2.transformation != value)
                    {
                        bool wasOpened = this.IsOpen;
                        end2.transformation = value;
                        this.RaisePortalEnd2Changed();
                        if (!wasOpened && IsOpen)
                        {
                            this.RaiseOpened();
                        }
                        if (wasOpened && !IsOpen)
                        {
                            this.RaiseClosed();
                        }
                    }
                }
            }

            DynamicPortalEnd end1 = new DynamicPortalEnd();
            DynamicPortalEnd end2 = new DynamicPortalEnd();

            public bool IsOpen
            {
                get { return End1 != null && End2 != null; }
            }

            /// <summary>
            /// The StaticPortal built from both ends; AddDynamicPortal clears and replaces it.
            /// </summary>
            public StaticPortal Portal
            {
                get;
                set;
            }

            public event EventHandler<PortalEventArgs> Opened;

            public event EventHandler<PortalEventArgs> Closed;

            public event EventHandler<PortalEventArgs> PortalEnd1Changed;

            public event EventHandler<PortalEventArgs> PortalEnd2Changed;

            public IDynamicPortalEnd PortalEnd1
            {
                get { return end1; }
            }

            public IDynamicPortalEnd PortalEnd2
            {
                get { return end2; }
            }

            private void RaiseOpened()
            {
                var o = Opened;
                if (o != null)
                {
                    o(this, new PortalEventArgs(this));
                }
            }

            private void RaiseClosed()
            {
                var e = Closed;
                if (e != null)
                {
                    e(this, new PortalEventArgs(this));
                }
            }

            private void RaisePortalEnd1Changed()
            {
                var e = PortalEnd1Changed;
                if (e != null)
                {
                    e(this, new PortalEventArgs(this));
                }
            }

            private void RaisePortalEnd2Changed()
            {
                var e = PortalEnd2Changed;
                if (e != null)
                {
                    e(this, new PortalEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Portal bullets are checked first and return early. Once a bullet is dropped from its
        /// dictionary, any later collision callback for it is ignored.
        /// </summary>
        private void KillZone_BulletExited(IPhysicsBullet bullet)
        {
            {
                PortalBullet p;
                if (portalBullets.TryGetValue(bullet, out p))
                {
                    physics.RemoveBullet(bullet);
                    portalBullets.Remove(bullet);
                    return;
                }
            }

            {
                LaserBullet p;
                if (laserBullets.TryGetValue(bullet, out p))
                {
                    physics.RemoveBullet(bullet);
                    laserBullets.Remove(bullet);
                }
            }
        }

        /// <summary>
        /// Only zeroes Health for a known character; what follows from that is left to Character.
        /// </summary>
        private void KillZone_EllipsoidExited(IPhysicsSphere obj)
        {
            Character character;
            if (characters.TryGetValue(obj, out character))
            {
                character = characters[obj];
                character.Health = 0;
            }
        }

        /// <summary>
        /// Clears the previous snapshot, then records every ellipsoid physics lists at this moment.
        /// Ellipsoids added during the rotation are not rotated.
        /// </summary>
        private void Rotation_RotationStarted(object sender, RotationEventArgs e)
        {
            savedRotations.Clear();
            foreach (IPhysicsSphere i in physics.Ellipsoids)
            {
                savedRotations.Add(new SavedRotation()
                {
                    Body = i,
                    OriginalRotation = i.Rotation
                });
            }
        }

        /// <summary>
        /// Each update applies the delta to the saved starting rotation instead of the current one,
        /// so the delta is taken as the total rotation so far and steps do not build on each other.
        /// </summary>
        private void Rotation_RotationUpdated(object sender, RotationEventArgs e)
        {
            foreach (SavedRotation r in savedRotations)
            {
                r.Body.Rotation = r.OriginalRotation * e.DeltaRotation;
            }
        }

        /// <summary>
        /// The final rotation is computed the same way, then passed through
        /// GameMath.SnapRotationMatrix.
        /// </summary>
        private void Rotation_RotationEnded(object sender, RotationEventArgs e)
        {
            foreach (SavedRotation r in savedRotations)
            {
                r.Body.Rotation = GameMath.SnapRotationMatrix(r.OriginalRotation * e.DeltaRotation);
            }
        }

        /// <summary>
        /// foreach hands out copies of this struct, but Body is a reference, so setting
        /// r.Body.Rotation still reaches the real body.
        /// </summary>
        private struct SavedRotation
        {
            public IPhysicsBody Body;
            public Matrix OriginalRotation;
        }

        /// <summary>
        /// The isRunning guard keeps a death after completion, or a repeated death, from raising
        /// GameLost.
        /// </summary>
        private void Player_Died(object sender, EventArgs e)
        {
            if (!isRunning)
            {
                return;
            }
            this.isRunning = false;
            var ev = GameLost;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }

        private GameCore.NPC.Spider.Spider CreateSpider(Vector3 position)
        {
            IPhysicsCrawler crawler = physics.AddCrawler(position);
            return new GameCore.NPC.Spider.Spider(this, crawler);
        }

        private void AddSpider(GameCore.NPC.Spider.Spider spider)
        {
            this.spiders.Add(spider);
            var e = SpiderAdded;
            if (e != null)
            {
                e(this, new ItemAddedEventArgs<ISpider>(spider));
            }
        }

        /// <summary>
        /// Removes the spider only from the engine's list and raises SpiderRemoved; it returns
        /// false without raising anything if the spider was not listed.
        /// </summary>
        private bool RemoveSpider(GameCore.NPC.Spider.Spider spider)
        {
            if (this.spiders.Remove(spider))
            {
                var e = SpiderRemoved;
                if (e != null)
                {
                    e(this, new ItemRemovedEventArgs<ISpider>(spider));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The player is a radius-4 sticky ellipsoid placed at spawnPoint, which must already be
        /// set.
        /// </summary>
        private Character CreateCharacter()
        {
            IPhysicsSphere ellipsoid = physics.AddEllipsoid(spawnPoint, 4, 100, 1, 0.8f);
            ellipsoid.IsSticky = true;
            return new Character(physics, this, ellipsoid);
        }

        /// <summary>
        /// Physics keeps stepping after the game ends, but gameplay does not. Because
        /// rotation.Update runs only inside UpdateGameplay, a rotation still running when the game
        /// ends never advances again, and physics stays paused.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!rotation.IsRotating)
            {
                physics.Update();
            }
            if (isRunning)
            {
                UpdateGameplay(gameTime);
            }
        }

        /// <summary>
        /// Order per frame: rotation, spiders, six-sided turrets, characters, then the lava check
        /// against spiders.
        /// </summary>
        private void UpdateGameplay(GameTime gameTime)
        {
            this.rotation.Update(gameTime);

            foreach (GameCore.NPC.Spider.Spider spider in spiders)
            {
                spider.Update(gameTime);
            }

            foreach (SixSidedTurret t in sixSidedTurrets)
            {
                t.Update(gameTime);
            }

            foreach (Character character in characters.Values)
            {
                character.Update(gameTime);
            }

            foreach (LavaBall b in lavaBalls.Values)
            {
                foreach(var s in spiders)
                {
                    // This kills a spider within twice the ball's radius of its center: with
                    // radius 1.8 that is under 3.6 units, compared as 12.96 squared.
                    if ((s.Position - b.Center).LengthSquared() < b.Radius * 2 * b.Radius * 2)
                    {
                        this.RemoveSpider(s);
                        // Removing from spiders ends this inner foreach, since continuing over a
                        // changed list would throw; so each ball removes at most one spider per
                        // frame.
                        break;
                    }
                }
            }
        }

        private void EndZone_EllipsoidEntered(IPhysicsSphere ellipsoid)
        {
            if (!isRunning)
            {
                return;
            }

            // Other ellipsoids in the end zone, such as lava balls, are ignored.
            if (this.player.Ellipsoid == ellipsoid)
            {
                this.isRunning = false;
                var e = GameCompleted;
                if (e != null)
                {
                    e(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only starts the rotation; physics pauses from the next Update while it runs.
        /// </summary>
        internal void RotateWorld(Quaternion rotation)
        {
            this.rotation.Rotate(rotation);
        }

        internal bool TryGetCharacter(IPhysicsSphere ellipsoid, out Character character)
        {
            return this.characters.TryGetValue(ellipsoid, out character);
        }

        internal bool TryGetLavaBall(IPhysicsSphere ellipsoid, out LavaBall lavaBall)
        {
            return this.lavaBalls.TryGetValue(ellipsoid, out lavaBall);
        }

        /// <summary>
        /// Maps a physics ray hit to a game-level result: registered triangles give
        /// ICollisionTriangle and characters give ICharacter. Hits on button triangles, lava balls,
        /// other unregistered bodies or other object types give null.
        /// </summary>
        public RayCollisionResult? Intersects(Ray ray)
        {
            var result = physics.Intersects(ray);
            if (result != null)
            {
                RayCollisionResult r = result.Value;
                {
                    var trianglePhysics = r.CollisionObject as IPhysicsTriangle;
                    if (trianglePhysics != null)
                    {
                        CollisionTriangle triangle;
                        if (this.triangles.TryGetValue(trianglePhysics, out triangle))
                        {
                            RayCollisionResult<ICollisionTriangle> result2;
                            result2.CollisionObject = triangle;
                            result2.Normal = result.Value.Normal;
                            result2.Point = result.Value.Point;
                            return result2;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                {
                    var spherePhysics = r.CollisionObject as IPhysicsSphere;
                    if (spherePhysics != null)
                    {
                        Character character;
                        if (this.characters.TryGetValue(spherePhysics, out character))
                        {
                            RayCollisionResult<ICharacter> result2;
                            result2.CollisionObject = character;
                            result2.Normal = result.Value.Normal;
                            result2.Point = result.Value.Point;
                            return result2;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Debug shapes are only stored for display; the same shape may be added twice, and each
        /// Remove takes out one occurrence.
        /// </summary>
        public void AddDebugShape(DebugLine line)
        {
            this.debugLines.Add(line);
        }

        public void AddDebugShape(DebugSphere sphere)
        {
            this.debugSpheres.Add(sphere);
        }

        public bool RemoveDebugShape(DebugLine line)
        {
            return this.debugLines.Remove(line);
        }

        public bool RemoveDebugShape(DebugSphere sphere)
        {
            return this.debugSpheres.Remove(sphere);
        }

        /// <summary>
        /// Fires a black portal bullet at speed 300 from the player's center along Forward; where
        /// it lands can set End1.
        /// </summary>
        public void ShootLeftPortal()
        {
            var p = this.physics.AddBullet(this.player.Center, this.player.Forward, 300);
            PortalBullet portalBullet = new PortalBullet(p, DynamicPortalColor.Black);
            this.portalBullets.Add(p, portalBullet);

            p.IntersectedTriangle += Left_IntersectedTriangle;

            this.RaisePortalBulletShot(portalBullet);
        }

        /// <summary>
        /// The position is the midpoint of an edge picked by comparing P1–P2 against P2–P3; on a
        /// tie it uses P1–P3. For example, with P1=(0,0,0), P2=(4,0,0), P3=(4,4,0) both lengths
        /// squared are 16, so the position is (2,2,0), the hypotenuse midpoint.
        /// </summary>
        private static Matrix GetPortalTransformation(IPhysicsTriangle triangle)
        {
            Vector3 position;
            Vector3 t;
            if ((triangle.P2 - triangle.P1).LengthSquared() > (triangle.P3 - triangle.P2).LengthSquared())
            {
                position = (triangle.P2 + triangle.P1) / 2;
            }
            else if ((triangle.P3 - triangle.P2).LengthSquared() > (triangle.P2 - triangle.P1).LengthSquared())
            {
                position = (triangle.P3 + triangle.P2) / 2;
            }
            else
            {
                position = (triangle.P1 + triangle.P3) / 2;
            }
            position = GameMath.Round(position);
            Matrix translation = Matrix.CreateTranslation(position);

            Vector3 normal = triangle.Points.NormalizedNormal();
            Quaternion rotation = GameMath.GetRotationBetweenVectors(Matrix.Identity.Forward, normal);
            // The rotation turns Matrix.Identity.Forward onto the triangle's normal and is
            // snapped; rotation times translation rotates first, then moves to position.
            Matrix rotationMatrix = GameMath.SnapRotationMatrix(Matrix.CreateFromQuaternion(rotation));

            return rotationMatrix * translation;
        }

        /// <summary>
        /// The bullet is spent on any triangle hit, even one that cannot take a portal. A spot is
        /// rejected if it already holds either end, by full matrix or by position alone, so End1
        /// cannot be placed on top of End2.
        /// </summary>
        private void Left_IntersectedTriangle(BulletTriangleCollisionArgs args)
        {
            PortalBullet pb;
            if (this.portalBullets.TryGetValue(args.Bullet, out pb))
            {
                this.portalBullets.Remove(args.Bullet);
                this.physics.RemoveBullet(args.Bullet);
                args.Bullet.IntersectedTriangle -= Left_IntersectedTriangle;

                if (!this.portalTriangles.Contains(args.Triangle.Points))
                {
                    return;
                }

                var p = GetPortalTransformation(args.Triangle);
                if (this.portal.End1 == p || this.portal.End2 == p)
                {
                    return;
                }

                if (this.portal.End1 != null && this.portal.End1.Value.Translation == p.Translation)
                {
                    return;
                }

                if (this.portal.End2 != null && this.portal.End2.Value.Translation == p.Translation)
                {
                    return;
                }

                // Setting End1 raises its events, including Opened if End2 already exists, before
                // the physics portal is rebuilt.
                this.portal.End1 = p;
                AddDynamicPortal(this.portal);
            }
        }

        /// <summary>
        /// Tears down any existing pair first and builds a new one only when both ends are set.
        /// During StaticPortalAdded, p.Portal is still null, so StaticPortals still lists the new
        /// portal.
        /// </summary>
        private void AddDynamicPortal(DynamicPortal p)
        {
            if(p.Portal != null)
            {
                this.RemovePortal(p.Portal);
                p.Portal = null;
            }

            if (p.End1 != null && p.End2 != null)
            {
                var portal = this.AddPortal(p.End1.Value, p.End2.Value, false);
                p.Portal = portal;
            }
        }

        /// <summary>
        /// Same as ShootLeftPortal but white, and a valid hit sets End2.
        /// </summary>
        public void ShootRightPortal()
        {
            var p = this.physics.AddBullet(this.player.Center, this.player.Forward, 300);
            PortalBullet portalBullet = new PortalBullet(p, DynamicPortalColor.White);
            this.portalBullets.Add(p, portalBullet);

            p.IntersectedTriangle += Right_IntersectedTriangle;

            RaisePortalBulletShot(portalBullet);
        }

        private void Right_IntersectedTriangle(BulletTriangleCollisionArgs args)
        {
            PortalBullet pb;
            if (this.portalBullets.TryGetValue(args.Bullet, out pb))
            {
                this.portalBullets.Remove(args.Bullet);
                this.physics.RemoveBullet(args.Bullet);
                args.Bullet.IntersectedTriangle -= Right_IntersectedTriangle;

                if (!this.portalTriangles.Contains(args.Triangle.Points))
                {
                    return;
                }

                var p = GetPortalTransformation(args.Triangle);
                if (this.portal.End1 == p || this.portal.End2 == p)
                {
                    return;
                }

                if (this.portal.End1 != null && this.portal.End1.Value.Translation == p.Translation)
                {
                    return;
                }

                if (this.portal.End2 != null && this.portal.End2.Value.Translation == p.Translation)
                {
                    return;
                }

                this.portal.End2 = p;
                AddDynamicPortal(this.portal);
            }
        }

        /// <summary>
        /// Laser bullets are slower than portal bullets (100 against 300) and are checked against
        /// both triangles and spheres.
        /// </summary>
        public void ShootLaserBullet(Vector3 position, Vector3 direction, Color color)
        {
            IPhysicsBullet bullet = this.physics.AddBullet(position, direction, 100);
            LaserBullet p = new LaserBullet(bullet, color);
            this.laserBullets.Add(bullet, p);

            bullet.IntersectedTriangle += LaserBullet_IntersectedTriangle;
            bullet.IntersectedSphere += LaserBullet_IntersectedSphere;
            this.RaiseLaserBulletShot(p);
        }

        private void RaiseLaserBulletShot(ILaserBullet bullet)
        {
            var e = LaserBulletShot;
            if (e != null)
            {
                e(bullet);
            }
        }

        private void RaisePortalBulletShot(IPortalBullet bullet)
        {
            var e = PortalBulletShot;
            if (e != null)
            {
                e(bullet);
            }
        }

        private void RaisePortaled(ICharacter character)
        {
            var e = this.Portaled;
            if (e != null)
            {
                e(character);
            }
        }

        /// <summary>
        /// Any sphere stops the bullet, but only the player takes damage, 2 Health per hit.
        /// </summary>
        private void LaserBullet_IntersectedSphere(BulletSphereCollisionArgs args)
        {
            LaserBullet laserBullet;
            if (this.laserBullets.TryGetValue(args.Bullet, out laserBullet))
            {
                this.laserBullets.Remove(args.Bullet);
                this.physics.RemoveBullet(args.Bullet);

                if (args.Sphere == player.Ellipsoid)
                {
                    player.Health -= 2;
                }
            }
        }

        /// <summary>
        /// A laser bullet that hits any triangle is removed with no other effect.
        /// </summary>
        private void LaserBullet_IntersectedTriangle(BulletTriangleCollisionArgs args)
        {
            LaserBullet laserBullet;
            if (this.laserBullets.TryGetValue(args.Bullet, out laserBullet))
            {
                this.laserBullets.Remove(args.Bullet);
                this.physics.RemoveBullet(args.Bullet);
            }
        }
    }
}
