/*
 * Moves one projectile from a turret to an enemy and applies its damage. For ballistic shots, Init
 * predicts an intercept point along the enemy's upcoming path. Update then either flies the bullet
 * straight to that point or, for missiles, eases it along a curve toward the live target. On
 * arrival, Hit damages the target and any splash victims through the stage, removes the bullet and
 * credits the turret with experience.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    class Bullet : ReusableEntity
    {
        #region Attributes

        private Vector2 speed;
        private Vector2 targetPosition;

        private Turret parent;
        private Enemy target;
        private float timeToHit;
        private float timeAlive;
        /// <summary>
        /// Whether the target was alive when last checked; once false, the missile stops following
        /// it.
        /// </summary>
        private bool targetAlive = true;

        #endregion

        #region Properties

        public Vector2 TargetPosition { get { return targetPosition; } }

        public Turret Turret { get { return parent; } }

        public Enemy Target { get { return target; } }

        #endregion

        public Bullet(Stage stage)
            : base(stage)
        {
        }

        public void Init(Turret parent, Enemy target)
        {
            this.parent = parent;
            this.target = target;
            this.position = parent.Position;

            // Ballistic shots aim ahead of the enemy. The other branch aims at where the enemy is
            // now, with flight time set to distance over bullet speed.
            if (parent.ProjectileType == Turret.ProjectileTypes.Ballistic)
            {
                SetTargetPoint(position, target);
            }
            else
            {
                targetPosition = target.Position;
                speed = GameMath.VectorSetLength(target.Position - position, parent.BulletSpeed);
                timeToHit = (target.Position - position).Length() / parent.BulletSpeed;
            }

            timeAlive = 0;
            this.targetAlive = target.IsAlive;

            Init();
        }

        private void SetTargetPoint(Vector2 turretPosition, Enemy targetEnemy)
        {
            // Walks the enemy's path one straight segment at a time. For each segment, it
            // estimates the flight time to the segment start, subtracts the time the enemy reaches
            // that segment, and extrapolates the enemy by the remainder. If the next direction
            // change comes no earlier than the resulting flight time, that point is used. Example:
            // speed 20, enemy 40 away moving straight away at 5 per second gives 40/20 = 2 s, a
            // point 10 further out, and a time of 50/20 = 2.5 s.
            float turretBulletSpeed = parent.BulletSpeed;

            bool pointFound = false;
            Vector2 measurePoint;

            Vector2 targetPos = targetEnemy.Position;
            Vector2 targetMovement = targetEnemy.CurrentSpeed;

            float timeOffset = 0;
            float time;
            int getEnemyStep = 0;
            do
            {
                // Calculate time if enemy continues with current speed
                Vector2 relativeDistance = (targetPos - turretPosition);
                float distance = relativeDistance.Length();
                distance /= turretBulletSpeed;
                distance -= timeOffset;
                // If the enemy reaches this segment later than the bullet would reach its start,
                // the segment start itself is used.
                if (distance < 0)
                    distance = 0;
                measurePoint = targetPos + targetMovement * distance;
                time = (measurePoint - turretPosition).Length() / turretBulletSpeed;

                Enemy.DirectionChangeData data = targetEnemy.GetNextDirectionChange(getEnemyStep);
                if (data.Time >= time)
                    pointFound = true;
                else
                {
                    timeOffset = data.Time;
                    targetPos = data.Position;
                    targetMovement = data.Speed;
                    ++getEnemyStep;
                }
            }
            while (!pointFound);

            timeToHit = time;
            targetPosition = measurePoint;
            speed = GameMath.VectorSetLength(targetPosition - turretPosition, turretBulletSpeed);
        }

        public void Update()
        {
            switch (parent.ProjectileType)
            {
                case Turret.ProjectileTypes.Ballistic:
                    position += speed * stage.Timer.LastIntervalSeconds;
                    timeAlive += stage.Timer.LastIntervalSeconds;

                    if (timeAlive >= timeToHit)
                        HitSplash();
                    break;
                case Turret.ProjectileTypes.Missile:
                    timeAlive += stage.Timer.LastIntervalSeconds;

                    if (targetAlive)
                    {
                        if (!target.IsAlive)
                            targetAlive = false;
                        else
                            targetPosition = target.Position;
                    }

                    // Progress is elapsed time over flight time, clamped to 0..1 and raised to
                    // 1.75, so the missile starts slow and speeds up. Halfway through the time, it
                    // has covered about 30% of the way (0.5^1.75 ≈ 0.30).
                    float lerpValue = GameMath.InterpolateClamp(0, 1, timeAlive / timeToHit);
                    lerpValue = (float)Math.Pow(lerpValue, 1.75);
                    position = Vector2.Lerp(parent.Position, targetPosition, lerpValue);

                    if (lerpValue >= 1)
                    {
                        // A missile whose target died falls back to splash damage at the last
                        // known position.
                        if (targetAlive)
                            HitTarget();
                        else
                            HitSplash();
                    }
                    break;
            }
        }

        private void HitTarget()
        {
            Hit(true);
        }

        private void Hit(bool target)
        {
            int totalDamageCaused = 0;

            if (target)
            {
                int damageCaused;
                stage.BulletHit(this, this.target, parent.Damage, out damageCaused);
                totalDamageCaused += damageCaused;
            }

            if (parent.SplashRange > 0)
            {
                int damageCaused;
                
                List<ReusableEntity> nearEntities = stage.EntityHash.GetNearEntities(targetPosition, parent.SplashRange);
                foreach (ReusableEntity r in nearEntities)
                {
                    Enemy e = r as Enemy;
                    // When the direct target has already been damaged, it is skipped here so it is
                    // not hit twice.
                    if (!target || e != this.target)
                    {
                        if (e != null && e.IsAlive)
                        {
                            stage.BulletHit(this, e, parent.Damage, out damageCaused);
                            totalDamageCaused += damageCaused;
                        }
                    }
                }
            }

            // The XP is the sum of the damage reported by every BulletHit call for this bullet.
            stage.RemoveBullet(this);
            parent.IncXp(totalDamageCaused);
        }

        private void HitSplash()
        {
            Hit(false);
        }
    }
}
