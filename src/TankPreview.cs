/*
 * Holds one save slot's preview: a file name and a thumbnail texture. Both are plain read/write
 * properties that stay null until a caller sets them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;



namespace BRIRIVO
{
    class TankPreview
    {
        public TankPreview()
        {

        }

        string fileName;
        public string filename
        {
            get { return fileName; }
            set { fileName = value; }
        }

        Texture2D thumb;
        public Texture2D thumbnail
        {
            get { return thumb; }
            set { thumb = value; }
        }
    }
}
