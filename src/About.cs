/*
 * Shows a full-screen about image. The constructor loads the "About" texture once, and Draw paints
 * it over a 1280x720 rectangle only while isEnabled is true. Update does nothing, and
 * isMenuEnabled is only stored for callers to read and write.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

#endregion

namespace BRIRIVO
{
    class About
    {
        #region fields

        Texture2D about;

        bool enabled;
        bool enablemenu;

        #endregion
        #region properties

        public bool isEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        public bool isMenuEnabled
        {
            get { return enablemenu; }
            set { enablemenu = value; }
        }

        #endregion

        public About(Game game)
        {
            about = game.Content.Load<Texture2D>("About");

        }

        public void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// The caller must call this between SpriteBatch Begin and End. The font argument is not
        /// used, and nothing is drawn while the flag is false.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            if (isEnabled)
                spriteBatch.Draw(about, new Rectangle(0, 0, 1280, 720), Color.White);
        }
    }
}
