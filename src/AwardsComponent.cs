using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// Keeps each gamer's progress towards each award, unlocks the awards and announces them, and
    /// saves the progress as plain lines in the file the game names.
    /// </summary>
    public class AwardsComponent : DrawableGameComponent
    {
        #region Fields

        private List<Award> _awards = new List<Award>();
        private List<AwardProgress> progress = new List<AwardProgress>();

        /// <summary>
        /// Full path of the progress file, set by the game once a storage device is chosen.
        /// </summary>
        public string filename;

        SpriteBatch spriteBatch;
        SpriteFont font;
        string notification;
        float notificationTimer;

        #endregion

        public List<Award> Awards
        {
            get { return _awards; }
        }

        /// <summary>
        /// Raised once per award, when it first becomes unlocked; isUnlocked is already true.
        /// </summary>
        public event EventHandler<AwardUnlockedEventArgs> AwardUnlocked;

        public AwardsComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Menu\\font");
            foreach (Award award in Awards)
                award.Texture = Game.Content.Load<Texture2D>(award.TextureAssetName);
        }

        public void UnlockAward(Award award, string gamertag)
        {
            AwardProgress awardProgress = GetProgress(award, gamertag);
            AddAwardProgress(award, gamertag, award.ProgressNeeded - awardProgress.Progress);
        }

        public void AddAwardProgress(Award award, string gamertag, int amount)
        {
            AwardProgress awardProgress = GetProgress(award, gamertag);
            awardProgress.Progress = Math.Min(awardProgress.Progress + amount, award.ProgressNeeded);

            if (awardProgress.IsUnlocked && !award.isUnlocked)
            {
                award.isUnlocked = true;
                notification = "Award unlocked: " + award.Name;
                notificationTimer = 4f;
                if (AwardUnlocked != null)
                    AwardUnlocked(this, new AwardUnlockedEventArgs(award, gamertag));
            }
        }

        AwardProgress GetProgress(Award award, string gamertag)
        {
            foreach (AwardProgress p in progress)
            {
                if (p.Award == award && p.Gamertag == gamertag)
                    return p;
            }
            AwardProgress newProgress = new AwardProgress { Award = award, Gamertag = gamertag };
            progress.Add(newProgress);
            return newProgress;
        }

        /// <summary>
        /// Writes three lines for each gamer and award: the award's name, the gamertag and the
        /// progress.
        /// </summary>
        public void SaveAwardProgress(string file)
        {
            using (StreamWriter writer = new StreamWriter(file))
            {
                foreach (AwardProgress p in progress)
                {
                    writer.WriteLine(p.Award.Name);
                    writer.WriteLine(p.Gamertag);
                    writer.WriteLine(p.Progress);
                }
            }
        }

        /// <summary>
        /// Replaces the progress with the file's and marks the awards it unlocks, without
        /// announcing them. A missing or unreadable file leaves the progress as it was.
        /// </summary>
        public void LoadAwardProgress(string file)
        {
            List<AwardProgress> loaded = new List<AwardProgress>();
            try
            {
                string[] lines = File.ReadAllLines(file);
                for (int i = 0; i + 2 < lines.Length; i += 3)
                {
                    // Names the game no longer has are dropped.
                    Award award = Awards.Find(a => a.Name == lines[i]);
                    if (award != null)
                        loaded.Add(new AwardProgress { Award = award, Gamertag = lines[i + 1], Progress = int.Parse(lines[i + 2]) });
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Unable to load awards: " + e.Message);
                return;
            }

            progress = loaded;
            foreach (AwardProgress p in progress)
            {
                if (p.IsUnlocked)
                    p.Award.isUnlocked = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (notificationTimer > 0)
                notificationTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public override void Draw(GameTime gameTime)
        {
            if (notificationTimer > 0)
            {
                spriteBatch.Begin();
                spriteBatch.DrawString(font, notification, new Vector2(130, 600), Color.White);
                spriteBatch.End();
            }
        }
    }
}
