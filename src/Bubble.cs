/*
 * Models one rising bubble sprite that drifts sideways at random and floats upward by an amount
 * scaled to frame time. When it passes the top of the screen it snaps back to StartPosition, which
 * the owner keeps moving, so the same object is reused instead of recreated. Bubbles owns an array
 * of these and calls Update on each one every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Bubble
    {
        private Vector2 _StartPosition;

        public Vector2 StartPosition
        {
            get { return _StartPosition; }
            set { _StartPosition = value; }
        }
        private Vector2 _Position;

        public Vector2 Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        private Vector2 _Velocity;

        public Vector2 Velocity
        {
            get { return _Velocity; }
            set { _Velocity = value; }
        }

        private Color _Colour;

        public Color Colour
        {
            get { return _Colour; }
            set { _Colour = value; }
        }
        private bool _isEnabled;

        public bool isEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        private bool _isCreated;

        public bool isCreated
        {
            get { return _isCreated; }
            set { _isCreated = value; }
        }

        public void Update(GameTime gameTime)
        {
            // Frame time in milliseconds makes the motion independent of frame rate.
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Random.Next(3) yields 0 to 2, so X moves by the difference of two draws times
            // time*0.03. At a 16.67 ms frame the X jitter is at most ±1 pixel, and Y falls by
            // about 4.17 plus up to 1.67 pixels.
            Position = new Vector2(Position.X - GameHelper.Random.Next(3) * time * 0.03f + GameHelper.Random.Next(3) * time * 0.03f, Position.Y - 0.25f * time - GameHelper.Random.Next(3) * 0.05f * time);
            if (Position.Y < 0)
            {
                // A bubble with isCreated set is switched off after one rise. Other bubbles loop
                // forever.
                if (isCreated) isEnabled = false;
                Initialize();
            }
        }

        public void Initialize()
        {
            Position = StartPosition;
        }
    }
}
