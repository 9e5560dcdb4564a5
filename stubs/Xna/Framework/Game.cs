// Stand-in for XNA 3.1's Game (Microsoft.Xna.Framework): no window. Start makes the device and initialises,
// Tick runs one fixed 1/60 s step, Run loops Tick at 60 Hz real time until Exit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        // 1/60 s, rounded up to whole ticks, so that 60 steps make a full second.
        static readonly TimeSpan Step = TimeSpan.FromTicks(166667);

        TimeSpan total;
        bool exitRequested;
        bool exited;

        public Game()
        {
            Instance = this;
            GameClock.Now = TimeSpan.Zero;
            Services = new GameServiceContainer();
            Components = new GameComponentCollection(this);
            Content = new ContentManager(Services);
        }

        public static Game Instance { get; private set; }

        public ContentManager Content { get; private set; }

        public GameComponentCollection Components { get; private set; }

        public GameServiceContainer Services { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return DeviceManager.GraphicsDevice; }
        }

        /// <summary>
        /// This is always true here, whereas XNA reports true only while the game window has focus.
        /// </summary>
        public bool IsActive
        {
            get { return true; }
        }

        internal bool IsInitialized { get; private set; }

        GraphicsDeviceManager DeviceManager
        {
            get { return (GraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceService)); }
        }

        public void Start()
        {
            DeviceManager.CreateDevice();
            Initialize();
        }

        public bool Tick()
        {
            if (!exitRequested)
            {
                GameThread.RunPending();
            }
            if (!exitRequested)
            {
                Controller.NextFrame();
                total += Step;
                GameClock.Now = total;
                GameTime gameTime = new GameTime(total, Step, total, Step);
                Update(gameTime);
                Draw(gameTime);
                ScreenText.EndFrame();
            }
            if (exitRequested && !exited)
            {
                exited = true;
                OnExiting(this, EventArgs.Empty);
            }
            return !exitRequested;
        }

        public void Run()
        {
            Controller.StartConsoleInput();
            Start();
            Stopwatch clock = Stopwatch.StartNew();
            for (long frame = 1; Tick(); frame++)
            {
                TimeSpan wait = TimeSpan.FromTicks(frame * Step.Ticks) - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            IsInitialized = true;
            foreach (IGameComponent component in new List<IGameComponent>(Components))
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Enabled components are updated in collection order here, with no sorting by UpdateOrder
        /// as XNA does. Draw below likewise never calls Present.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(Components))
            {
                IUpdateable updateable = component as IUpdateable;
                if (updateable != null && updateable.Enabled)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(Components))
            {
                IDrawable drawable = component as IDrawable;
                if (drawable != null && drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        protected virtual void OnExiting(object sender, EventArgs args)
        {
        }

        public void Dispose()
        {
            UnloadContent();
        }
    }
}
