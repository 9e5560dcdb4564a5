/*
 * Moves a skinned fish model along a Catmull-Rom curve in the X/Y plane at a fixed depth, drawing
 * fresh random control points as each segment ends. The constructors load the model, start its
 * "idle" clip and call SetupStartPos to fill the four-point window. Each Update advances a shared
 * progress value along the movement[1]-to-movement[2] segment, tilts the fish toward the climb or
 * dive of the path, and turns it around with a smooth yaw when the next segment reverses
 * direction. When the segment end is reached, the next Update shifts the window forward and resets
 * progress; Draw then renders with the skin transforms Update produced.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SkinnedModel;
using Microsoft.Xna.Framework.Input;

namespace BRIRIVO
{
    class Fish:Entity
    {
        public string Filename { get; set; }

        public int MaxHeight { get; set; }

        /// <summary>
        /// MinHeight is the upper Y bound and MaxHeight the lower one: RandomPosition clamps Y into
        /// [MaxHeight, MinHeight], and Random.Next in SetupStartPos needs MaxHeight not greater
        /// than MinHeight.
        /// </summary>
        public int MinHeight { get; set; }

        public int MaxAngle { get; set; }

        public int MinAngle { get; set; }

        public int MaxHeightChange { get; set; }

        public float Speed { get; set; }

        public float TurnSpeed { get; set; }

        public int MaxDistance { get; set; }

        public int MaxSpeed { get; set; }

        /// <summary>
        /// Set by Update when the fish reaches movement[2]; the next Update reacts to it before
        /// moving again.
        /// </summary>
        private bool actionCompleted = false;
        private bool isFacingRight = true;
        
        public Vector2 startPosition;
        private Vector2 targetPosition;


        private enum Action { dropIn, eat, twich, normal, fright, follow };

        private Action action;

        /// <summary>
        /// Progress from 0 to 1 along the current spline segment, from movement[1] to movement[2].
        /// </summary>
        private float amount;
        /// <summary>
        /// Sliding window of four control points: the fish travels between the middle two, and the
        /// outer two shape the curve and the tilt.
        /// </summary>
        public Vector3[] movement = new Vector3[4];

        /// <summary>
        /// Progress per second is twice this value; Random.Next(5, 20) / 200 gives 0.025 to 0.095,
        /// so a segment takes roughly 5 to 20 seconds.
        /// </summary>
        private float randomSpeed;

        private float CurrentAngle;
        private float NextAngle;
        /// <summary>
        /// Yaw in radians: 0 faces right, 180 degrees faces left.
        /// </summary>
        private float rotationTurn = 0.0f;

        /// <summary>
        /// Roll in radians fed to the world matrix, tilting the fish to match the path slope.
        /// </summary>
        private float outAngle;
        /// <summary>
        /// Progress from 0 to 1 of an ongoing 180-degree turn.
        /// </summary>
        private float turnAmount;
        private Vector3 lastPos;

        public bool needsToTurnLeft = false;
        public bool needsToTurnRight = false;

        public Texture2D[] helpers;

        public Fish(Game game, string filename)
        {
            MaxSpeed = 20;
            isAlive = true;

            MinHeight = 300;
            MaxHeight = -250;

            MaxAngle = 50;
            MinAngle = -60;

            // Depth is chosen before SetupStartPos because every control point copies Position.Z
            // and the far-depth check reads it; Next(-1000, 0) gives -1000 to -1.
            Position = new Vector3(0,0,GameHelper.Random.Next(-1000,0));

            model = game.Content.Load<Model>(filename);

            SkinningData skinningData = model.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            animation = new AnimationPlayer(skinningData);

            // The model must contain an "idle" clip; a missing key throws from the dictionary
            // lookup.
            AnimationClip clip = skinningData.AnimationClips["idle"];
            animation.StartClip(clip);

            MaxDistance = 500;

            // MaxDistance and the heights must be set before this call, since it builds the first
            // path from them.
            SetupStartPos();

            Speed = 200;
            TurnSpeed = 25;

            // Speed is assigned first because it is the divisor here.
            randomSpeed = GameHelper.Random.Next(5, MaxSpeed) / Speed;

            AnimSpeed = 3.0f;
        }

        public Fish(Game game,Model model, int minHeight, int maxHeight, int Zpos)
        {
            MaxSpeed = 20;
            // A zero argument selects the same default heights as the filename constructor.
            // MaxAngle and MinAngle are never set here, so they stay 0 and the tilt clamp in
            // Update keeps fish from this constructor level.
            if (minHeight == 0)
                minHeight = 300;
            if (maxHeight == 0)
                maxHeight = -250;


            isAlive = true;

            MinHeight = minHeight;
            MaxHeight = maxHeight;

            Position = new Vector3(0, 0, Zpos);

            this.model = model;

            SkinningData skinningData = model.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            animation = new AnimationPlayer(skinningData);

            AnimationClip clip = skinningData.AnimationClips["idle"];
            animation.StartClip(clip);

            MaxDistance = 300; 

            SetupStartPos();

            Speed = 200;
            TurnSpeed = 25;

            randomSpeed = GameHelper.Random.Next(5, MaxSpeed) / Speed;

            AnimSpeed = 3.0f;
        }

        public void SetupStartPos()
        {
            // Fish further back than -700 get a narrower band, with Y limited to -50 to 300.
            if (Position.Z < -700)
            {
                MinHeight = 300;
                MaxHeight = -50;
            }
            movement = new Vector3[4];
            // The first point gets X from -500 to 499; each later point is a bounded random step
            // from the point before it.
            movement[0] = new Vector3(-500+GameHelper.Random.Next(1000), GameHelper.Random.Next(MaxHeight, MinHeight), Position.Z);
            movement[1] = RandomPosition(movement[0], MaxDistance, 200);
            movement[2] = RandomPosition(movement[1], MaxDistance, 200);
            movement[3] = RandomPosition(movement[2], MaxDistance, 200);

            // Initial facing matches the direction of the first travelled segment, so no turn
            // plays at the start.
            if (movement[2].X < movement[1].X)
            {
                rotationTurn = MathHelper.ToRadians(180);
            }
            else
            {
                rotationTurn = 0;
            }
            
            Rotation = new Vector3(0, 0, 0);

            action = Action.normal;
        }
        

        /// <summary>
        /// Applies the XNA Catmull-Rom to each component; at amount 0 the result is the second
        /// point, at 1 the third.
        /// </summary>
        Vector2 CatmullRom2D(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, float amount)
        {
            return new Vector2
            {
                X = MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                Y = MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount)
            };
            
        }
        Vector3 CatmullRom3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float amount)
        {
            return new Vector3
            {
                X = MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                Y = MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                Z = MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount)
            };
        }

        /// <summary>
        /// Yaw in degrees, 0 or 180 once any turn has finished.
        /// </summary>
        public float FacingAngle
        {
            get {
                return MathHelper.ToDegrees(rotationTurn);
            }
        }

        /// <summary>
        /// Drops the oldest point and appends a new random one past the last, so the segment just
        /// finished becomes movement[0] to movement[1].
        /// </summary>
        public void MoveDown()
        {
            movement[0] = movement[1];
            movement[1] = movement[2];
            movement[2] = movement[3];
            movement[3] = RandomPosition(movement[2],MaxDistance,200);
        }

        /// <summary>
        /// Random.Next's upper bound is exclusive, so X steps are -maxDistance to maxDistance-1;
        /// results are clamped to X in [-500, 500] and Y in [MaxHeight, MinHeight], and keep the
        /// fish's depth.
        /// </summary>
        public Vector3 RandomPosition(Vector3 currentPos,int maxDistance,int maxHeightChange)
        {
            int posX;
            int posY;

            posX = (int)currentPos.X + GameHelper.Random.Next(-maxDistance, maxDistance);
            posY = (int)currentPos.Y + GameHelper.Random.Next(-maxHeightChange, maxHeightChange);

            if (posY < MaxHeight)
                posY = MaxHeight;

            if (posY > MinHeight)
                posY = MinHeight;

            if (posX < -500)
                posX = -500;

            if (posX > 500)
                posX = 500;

            return new Vector3(posX, posY, Position.Z);
            
        }

        public override void Update(GameTime gameTime,bool isRemoving,Vector3 pos)
        {
            // Only the normal action does work; every action clears the flag.
            if (actionCompleted)
            {
                switch (action)
                {
                    case Action.dropIn:
                        break;
                    case Action.eat:
                        break;
                    case Action.twich:
                        break;
                    case Action.normal:
                        randomSpeed = GameHelper.Random.Next(5, MaxSpeed) / Speed;
                        Rotation = new Vector3(0, 0, 0);
                        MoveDown();
                        // Progress restarts so the new movement[1]-to-movement[2] segment begins
                        // where the fish now is.
                        amount = 0; 
                        break;
                    case Action.fright:
                        break;
                    case Action.follow:
                        break;
                }
                actionCompleted = false;
            }


            amount += randomSpeed * 2 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The clamp lets the curve land on movement[2], which the end-of-segment check needs.
            if (amount > 1)
                amount = 1;


            lastPos = Position;

            Vector3 newPosition = CatmullRom3D(movement[0], movement[1], movement[2], movement[3], amount);

            outAngle = 0;

            // Atan2 over the absolute X difference keeps angles between -90 and 90 degrees
            // whichever way the fish swims. The added offsets cancel out. Example: a step of -100
            // in X and +100 in Y gives 45 degrees.
            if ((movement[3].X - movement[2].X) > 0)
                NextAngle = (float)Math.Atan2((movement[3].Y + 340 - (movement[2].Y + 340)), ((movement[3].X + 600) - (movement[2].X + 600)));
            else
                NextAngle = (float)Math.Atan2((movement[3].Y + 340 - (movement[2].Y + 340)), ((movement[2].X + 600) - (movement[3].X + 600)));

            if ((movement[2].X - movement[1].X) > 0)
                CurrentAngle = (float)Math.Atan2((movement[2].Y + 340 - (movement[1].Y + 340)), ((movement[2].X + 600) - (movement[1].X + 600)));
            else
                CurrentAngle = (float)Math.Atan2((movement[2].Y + 340 - (movement[1].Y + 340)), ((movement[1].X + 600) - (movement[2].X + 600)));

            NextAngle = MathHelper.ToDegrees(NextAngle);
            CurrentAngle = MathHelper.ToDegrees(CurrentAngle);

            // Clamped to MinAngle..MaxAngle degrees (-60 to 50 by default) so steep segments do
            // not flip the fish.
            if (NextAngle > MaxAngle)
                NextAngle = MaxAngle;

            if (NextAngle < MinAngle)
                NextAngle = MinAngle;

            if (CurrentAngle > MaxAngle)
                CurrentAngle = MaxAngle;

            if (CurrentAngle < MinAngle)
                CurrentAngle = MinAngle;

            outAngle = MathHelper.ToRadians(CurrentAngle);

            if (amount > 0.7f)
            {
                // Over the last 30 percent of the segment the tilt eases toward the next segment's
                // angle; (amount - 0.7) * 3.3 maps 0.7 to 1 onto 0 to 0.99, so amount 0.85 gives
                // about 0.5.
                outAngle = MathHelper.SmoothStep(MathHelper.ToRadians(CurrentAngle), MathHelper.ToRadians(NextAngle), (amount-0.7f)*3.3f);
            }

            // A turn starts only when none is running and the segment is past 75 percent, and only
            // when the next segment's X direction opposes the current facing.
            if (!(needsToTurnRight || needsToTurnLeft))
            {
                if (amount > 0.75f)
                {
                    if (movement[3].X < movement[2].X)
                    {
                        if (rotationTurn == 0)
                            needsToTurnLeft = true;
                    }
                    else
                    {
                        if (MathHelper.ToDegrees(rotationTurn) == 180)
                            needsToTurnRight = true;
                    }
                }
            }

            if (needsToTurnRight || needsToTurnLeft)
            {
                // Turns advance 1.75 times faster than segment progress, so one started at 75
                // percent runs slightly past the segment end.
                turnAmount += randomSpeed * 3.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (needsToTurnLeft)
                    rotationTurn = MathHelper.ToRadians(MathHelper.SmoothStep(0, 180, turnAmount));
                if (needsToTurnRight)
                    rotationTurn = MathHelper.ToRadians(MathHelper.SmoothStep(180, 0, turnAmount));

                // SmoothStep clamps its amount, so the yaw settles on exactly 0 or 180 degrees
                // before the flags clear.
                if (turnAmount > 1)
                {
                    needsToTurnLeft = false;
                    needsToTurnRight = false;
                    turnAmount = 0;
                }
            }

            
            
            // A fish marked for deletion leaves its path: while removing it is pinned 580 units
            // below the given position, otherwise it holds still. Its animation plays faster, and
            // actionCompleted is never set here.
            if (toDelete)
            {
                if (isRemoving)
                {
                    Position = new Vector3(Position.X, pos.Y - 580, Position.Z);

                }
                else
                    Position = new Vector3(Position.X, Position.Y, newPosition.Z);
                AnimSpeed = 10.0f;
            }
            else
            {
                Position = new Vector3(newPosition.X, newPosition.Y, newPosition.Z);
                // Reaching movement[2] ends the segment; the next Update shifts the window.
                if (newPosition.X == movement[2].X && newPosition.Y == movement[2].Y)
                {
                    actionCompleted = true;
                }
            }

            // AnimSpeed scales elapsed time, so 3 plays the clip three times faster than real
            // time.
            TimeSpan ts = new TimeSpan((long)(AnimSpeed * gameTime.ElapsedGameTime.Ticks));

           
            // Yaw turns the fish around, pitch comes from Rotation.X in degrees, and the roll is
            // the path tilt; scale and then translation are applied after the rotation.
            worldMatrix =
                 Matrix.CreateFromYawPitchRoll(rotationTurn, MathHelper.ToRadians(Rotation.X), outAngle)
                 * Matrix.CreateScale(Scale)
                 * Matrix.CreateTranslation(Position);
            
            
            animation.Update(ts, true, worldMatrix);

            
           
        }

        public override void Draw(Camera camera)
        {
            if (isAlive)
            {
                Matrix[] bones = animation.GetSkinTransforms();
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        // Each mesh effect must expose Bones, View and Projection parameters; the
                        // world placement is already inside the skin transforms from Update.
                        effect.Parameters["Bones"].SetValue(bones);
                        effect.Parameters["View"].SetValue(camera.ViewMatrix);
                        effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);
                    }

                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// True when the direction from start to finish opposes the current facing; equal X counts
        /// as leftward.
        /// </summary>
        private bool TurnLeft(Vector2 start, Vector2 finish)
        {
            if (start.X < finish.X)
                if (isFacingRight)
                    return false;
                else
                    return true;
            else
                if (isFacingRight)
                    return true;
                else
                    return false;
        }

        /// <summary>
        /// Unsigned angle between the two points taken as directions from the origin, made negative
        /// unless pointA lies to the right of pointB.
        /// </summary>
        private float AngleBetweenTwoPoints(Vector2 pointA, Vector2 pointB)
        {
            return (pointA.X - pointB.X > 0 ? 1 : -1) * (float)Math.Acos(Vector2.Dot(Vector2.Normalize(pointB), Vector2.Normalize(pointA)));
        }
    }
}
