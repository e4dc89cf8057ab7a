/*
 * Defines the game engine that a front end reads and drives. It exposes level geometry, the spawn
 * point and the end and kill zones, along with the player and every kind of tile, button, enemy,
 * portal and projectile. Each kind that can appear or disappear during play has add and remove
 * events. Update advances the game with a GameTime, and Intersects casts a ray against the world
 * and returns a nullable result. Debug lines and spheres can be added and removed for drawing.
 */
using System;
using System.Collections.Generic;
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IGameEngine
    {
        Vector3 SpawnPoint { get; }
        
        BoundingBox EndZone { get; }
        
        BoundingBox KillZone { get; }
        
        ICharacter Player { get; }
        
        IEnumerable<ICollisionTriangle> CollisionTriangles { get; }

        IEnumerable<ITile> Cubes { get; }
        
        IEnumerable<IGravityButton> GravityButtons { get; }
        
        IEnumerable<ISpider> Spiders { get; }
        
        IEnumerable<IStaticPortal> StaticPortals { get; }

        IEnumerable<IDynamicPortal> DynamicPortals { get; }

        IEnumerable<IPortalBullet> PortalBullets { get; }
        
        IEnumerable<ILavaBall> LavaBalls { get; }
        
        IEnumerable<ISixSidedTurret> SixSidedTurrets { get; }

        IEnumerable<ILaserBullet> LaserBullets { get; }

        IEnumerable<IRotatingTurret> RotatingTurrets { get; }

        /// <summary>
        /// Reports whether a rotation is under way, and the three Rotation events below also
        /// announce the start, progress and end of a rotation.
        /// </summary>
        bool IsRotating { get; }

        /// <summary>
        /// Debug shapes are kept in their own collections, which are filled and emptied through
        /// AddDebugShape and RemoveDebugShape.
        /// </summary>
        IEnumerable<DebugSphere> DebugSpheres { get; }
        IEnumerable<DebugLine> DebugLines { get; }

        event EventHandler GameLost;

        event EventHandler GameCompleted;

        event EventHandler<RotationEventArgs> RotationStarted;

        event EventHandler<RotationEventArgs> RotationUpdated;

        event EventHandler<RotationEventArgs> RotationEnded;

        event EventHandler<ItemAddedEventArgs<ISpider>> SpiderAdded;
        
        event EventHandler<ItemRemovedEventArgs<ISpider>> SpiderRemoved;

        event EventHandler<ItemAddedEventArgs<ITile>> CubeAdded;

        event EventHandler<ItemRemovedEventArgs<ITile>> CubeRemoved;
        
        event EventHandler<ItemAddedEventArgs<ILavaBall>> LavaBallAdded;
        
        event EventHandler<ItemRemovedEventArgs<ILavaBall>> LavaBallRemoved;

        /// <summary>
        /// Unlike the add and remove events above, the portal, bullet and teleport notifications
        /// use plain Action delegates and pass the item itself instead of an event-args object.
        /// </summary>
        event Action<IStaticPortal> StaticPortalAdded;

        event Action<IStaticPortal> StaticPortalRemoved;

        event Action<ILaserBullet> LaserBulletShot;

        event Action<IPortalBullet> PortalBulletShot;

        event Action<ICharacter> Portaled;

        void Update(GameTime gameTime);

        RayCollisionResult? Intersects(Ray ray);

        void AddDebugShape(DebugLine line);
        void AddDebugShape(DebugSphere sphere);
        bool RemoveDebugShape(DebugLine line);
        bool RemoveDebugShape(DebugSphere sphere);

        /// <summary>
        /// The left and right portal shots take no arguments, while a laser bullet needs an
        /// explicit origin, direction and color.
        /// </summary>
        void ShootLeftPortal();

        void ShootRightPortal();

        void ShootLaserBullet(Vector3 position, Vector3 direction, Color color);
    }
}
