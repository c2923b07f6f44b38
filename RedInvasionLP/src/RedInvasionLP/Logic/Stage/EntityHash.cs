using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    /// <summary>
    /// Sorts the enemies and turrets of the stage into square buckets of the map, so that the
    /// entities near a point are found without walking all of them.
    /// </summary>
    class EntityHash
    {
        #region Attributes

        /// <summary>
        /// Buckets are two cells wide.
        /// </summary>
        private const float BucketSize = GameGlobals.CellSize * 2;

        private Stage stage;
        private Dictionary<Int2, List<ReusableEntity>> buckets = new Dictionary<Int2, List<ReusableEntity>>();
        private List<ReusableEntity> nearEntities = new List<ReusableEntity>();

        #endregion

        public EntityHash(Stage stage)
        {
            this.stage = stage;
        }

        /// <summary>
        /// Sorts the entities again, where they are now.
        /// </summary>
        public void Update()
        {
            // The lists are emptied but kept, so rebuilding every frame reuses them instead of
            // allocating new ones.
            foreach (List<ReusableEntity> bucket in buckets.Values)
            {
                bucket.Clear();
            }

            foreach (Enemy enemy in stage.Enemies)
            {
                Add(enemy);
            }

            foreach (Turret turret in stage.Turrets)
            {
                Add(turret);
            }
        }

        private void Add(ReusableEntity entity)
        {
            List<ReusableEntity> bucket;
            Int2 key = BucketOf(entity.Position);
            if (!buckets.TryGetValue(key, out bucket))
            {
                bucket = new List<ReusableEntity>();
                buckets.Add(key, bucket);
            }
            bucket.Add(entity);
        }

        private static Int2 BucketOf(Vector2 position)
        {
            // Floor, not a cast, so that small negative coordinates land in bucket -1 rather than
            // sharing bucket 0.
            return new Int2((int)System.Math.Floor(position.X / BucketSize), (int)System.Math.Floor(position.Y / BucketSize));
        }

        /// <summary>
        /// Fills the list with the entities of the type within the range of the position.
        /// </summary>
        public void GetNearEntities<T>(List<T> result, Vector2 position, float range) where T : ReusableEntity
        {
            // The result is overwritten, and the search fills the shared list that the other
            // overload returns.
            result.Clear();
            foreach (ReusableEntity entity in GetNearEntities(position, range))
            {
                T item = entity as T;
                if (item != null)
                    result.Add(item);
            }
        }

        /// <summary>
        /// Returns the entities within the range of the position. The list is reused by the next call.
        /// </summary>
        public List<ReusableEntity> GetNearEntities(Vector2 position, float range)
        {
            nearEntities.Clear();
            // Every bucket that touches the square around the range; the distance test below cuts
            // it down to the circle.
            Int2 min = BucketOf(position - new Vector2(range));
            Int2 max = BucketOf(position + new Vector2(range));
            float rangeSquared = range * range;

            for (int x = min.X; x <= max.X; x++)
                for (int y = min.Y; y <= max.Y; y++)
                {
                    List<ReusableEntity> bucket;
                    if (!buckets.TryGetValue(new Int2(x, y), out bucket))
                        continue;
                    foreach (ReusableEntity entity in bucket)
                    {
                        // Released entities can still sit in a bucket until the next Update, so
                        // they are skipped here.
                        if (!entity.Released && Vector2.DistanceSquared(entity.Position, position) <= rangeSquared)
                            nearEntities.Add(entity);
                    }
                }

            return nearEntities;
        }
    }
}
