using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// An award: what it is called, its icon and how much progress unlocks it. It counts as
    /// unlocked for the whole console once any gamer's progress reaches ProgressNeeded.
    /// </summary>
    public class Award
    {
        private string _name;
        private string _textureAssetName;
        private string _description;
        private int _progressNeeded = 1;
        private Texture2D _texture;
        private bool _isUnlocked;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string TextureAssetName
        {
            get { return _textureAssetName; }
            set { _textureAssetName = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int ProgressNeeded
        {
            get { return _progressNeeded; }
            set { _progressNeeded = value; }
        }

        /// <summary>
        /// The icon, loaded from TextureAssetName by the AwardsComponent; not saved with the progress.
        /// </summary>
        [XmlIgnore]
        public Texture2D Texture
        {
            get { return _texture; }
            internal set { _texture = value; }
        }

        /// <summary>
        /// Set by the AwardsComponent before it announces the unlock, and from the loaded progress.
        /// </summary>
        [XmlIgnore]
        public bool isUnlocked
        {
            get { return _isUnlocked; }
            internal set { _isUnlocked = value; }
        }

        public Award() { }
    }
}
