using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// Keeps each gamer's progress towards each award, unlocks the awards and announces them, and
    /// saves the progress as XML in the file the game names.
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
        /// Writes each gamer's progress towards each award as XML: the award's name, icon asset,
        /// description and progress needed, the gamertag and the progress. Loading goes by the name.
        /// </summary>
        public void SaveAwardProgress(string file)
        {
            using (Stream stream = File.Create(file))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<AwardProgress>));
                serializer.Serialize(stream, progress);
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
                using (Stream stream = File.OpenRead(file))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<AwardProgress>));
                    foreach (AwardProgress p in (List<AwardProgress>)serializer.Deserialize(stream))
                    {
                        // Each entry points at the game's own award of that name; names the game
                        // no longer has are dropped.
                        p.Award = Awards.Find(a => a.Name == p.Award.Name);
                        if (p.Award != null)
                            loaded.Add(p);
                    }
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
