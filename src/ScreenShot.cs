#region Using
using System;
using System.IO;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

#endregion

namespace BRIRIVO
{
    /// <summary>
    /// Class used for capturing, storing, and saving screenshots.
    /// </summary>
    public class ScreenShot
    {
        /// <summary>
        /// A reference to the resolved back buffer.
        /// </summary>
        /// <remarks>
        /// Stored here so that it doesn't need to be recreated
        /// every time we resolve the back buffer.
        /// </remarks>
        ResolveTexture2D resolveTarget = null;
        RenderTarget2D renderTarget = null;

        /// <summary>
        /// The captured screenshot.
        /// </summary>
        public Texture2D ScreenImage;
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// Captures a screenshot of the current frontbuffer.
        /// </summary>
        /// <param name="game">Current game instance.</param>
        /// <param name="width">Width of the captured screenshot.</param>
        /// <param name="height">Height of the captured screenshot.</param>
        /// <param name="spriteBatch">Spritebatch to use for resizing.</param>

        public void TakeScreenshot(Game game, int width, int height, SpriteBatch spriteBatch)
        {
            // Store the BackBufferFormat in a variable
            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;

            // Check to make sure we haven't created our resolveTarget before.
            // We need to make sure it is properly re-initialized when we regain
            // control of our GraphicsDevice.
            if (resolveTarget == null || resolveTarget.IsContentLost)
            {
                // The resolve target is fixed at 1280x720, so the back buffer must have that size.
                // Both targets are rebuilt after their content is lost.
                resolveTarget = new ResolveTexture2D(game.GraphicsDevice,
                    1280, 720,
                    1, format);
            }
            // Same as above.
            if (renderTarget == null || renderTarget.IsContentLost)
            {
                // 128x72 is the thumbnail size: one tenth of 1280x720 on each side, which keeps
                // the 16:9 shape.
                renderTarget = new RenderTarget2D(
                    game.GraphicsDevice,
                    128,
                    72,
                    1,
                    SurfaceFormat.Color,
                    game.GraphicsDevice.PresentationParameters.MultiSampleType, game.GraphicsDevice.PresentationParameters.MultiSampleQuality);
                }
            // Copy what's currently in the frontbuffer into our texture
            game.GraphicsDevice.ResolveBackBuffer(resolveTarget, 0);

            // Expects the sprite batch to be begun when called. On return it is begun again with
            // alpha blending.
            ScreenImage = resolveTarget;

            // The sprite batch has to be restarted when the render target changes
            spriteBatch.End();
            game.GraphicsDevice.SetRenderTarget(0, renderTarget);
            spriteBatch.Begin();
            spriteBatch.Draw(ScreenImage, new Rectangle(0, 0, 128, 72), Color.White);
            spriteBatch.End();
            game.GraphicsDevice.SetRenderTarget(0, null);

            // The full-size capture is drawn back onto the back buffer so the frame being built
            // still shows the scene.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(ScreenImage, new Rectangle(0, 0, 1280, 720), Color.White);
            // From here on, ScreenImage is the 128x72 thumbnail that Save reads.
            ScreenImage = renderTarget.GetTexture();
        }
        /// <summary>
        /// Saves the current screenshot to a file.
        /// </summary>
        /// <param name="file">Filename. Must be relative to the media directory.</param>
        public void Save(string file)
        {
            System.Diagnostics.Trace.WriteLine("Save Tank Thumbnail : " + file + " : " + System.DateTime.Now.TimeOfDay);

            int resizeImageWidth = 128;
            int resizeImageHeight = 72;

            Color[] buffer = new Color[resizeImageWidth * resizeImageHeight];
            ScreenImage.GetData<Color>(0, new Rectangle(0, 0, resizeImageWidth, resizeImageHeight), buffer, 0, resizeImageWidth * resizeImageHeight);

            //now use our new storage system...
            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

            // Failures are traced and close the file, and the container is disposed in either case.
            FileStream fileStream = null;
            try
            {
                //now save the thumbnail...
                string filename = Path.Combine(container.Path, file);
                fileStream = System.IO.File.Create(filename);
                BinaryWriter binWriter = new BinaryWriter(fileStream);

                StringBuilder s = new StringBuilder();


                for (int y = 0; y < resizeImageHeight; y++)
                {
                    for (int x = 0; x < resizeImageWidth; x++)
                    {
                        s.AppendFormat(@"{0:X8}", buffer[x + (y * resizeImageWidth)].PackedValue);
                        if ((x + (y * resizeImageWidth) & 0x3F) == 0x3F)
                        {
                            s.Append(' ');
                        }
                        else
                            s.Append(' ');
                    }
                }

                binWriter.Write(Compression.Compress(StringToUTF8ByteArray(s.ToString())));

               binWriter.Close();
               fileStream.Close();
               System.Diagnostics.Trace.WriteLine("Saved Succesfully : " + System.DateTime.Now.TimeOfDay);
            }
            catch (Exception error)
            {
                if (fileStream != null)
                    fileStream.Close();
                System.Diagnostics.Trace.WriteLine("Error Saving : " + error);
            }

            container.Dispose();
            container = null;
        }

        /// <summary>
        /// Always returns a 128x72 texture, even when the file is missing or fails to parse. Errors
        /// are only traced.
        /// </summary>
        public Texture2D Load(Game game, string file, StorageContainer container)
        {
            Texture2D texture2D = new Texture2D(game.GraphicsDevice, 128, 72);
            System.Diagnostics.Trace.WriteLine("Load thumbnail: " + file + " : " + System.DateTime.Now.TimeOfDay);
            //now locate the thumbnail file...
            string filename = Path.Combine(container.Path, file);
            try
            {
                if (File.Exists(filename))
                {
                    int resizeImageWidth = 128;
                    int resizeImageHeight = 72;
                    Color[] buffer = new Color[resizeImageWidth * resizeImageHeight];
                    // The texture is unbound from slot 0 because XNA refuses SetData on a texture
                    // that is set on the device.
                    game.GraphicsDevice.Textures[0] = null;
                    texture2D.GetData<Color>(0, new Rectangle(0, 0, resizeImageWidth, resizeImageHeight), buffer, 0, resizeImageWidth * resizeImageHeight);
                    
                    int pixelIndex = 0;

                    byte[] cs = Compression.DeCompress(FileToArray(filename), resizeImageWidth * 9 * resizeImageHeight);
                    string buf = UTF8ByteArrayToString(cs);

                    // Splitting leaves an empty entry after the final space. An empty entry still
                    // advances pixelIndex and leaves that pixel unchanged.
                    string[] packcolor = buf.Split(new char[] { ' ', '\t' });

                    foreach (string x in packcolor)
                    {
                        if (x != "")
                            buffer[pixelIndex].PackedValue = uint.Parse(x, System.Globalization.NumberStyles.HexNumber);
                        pixelIndex++;
                    }
                    texture2D.SetData<Color>(0, new Rectangle(0, 0, resizeImageWidth, resizeImageHeight), buffer, 0, resizeImageWidth * resizeImageHeight, SetDataOptions.None);
                }
            }
            catch (Exception error)
            {
                System.Diagnostics.Trace.Write("Error loading thumbnail... continue: " + error);
            }
            System.Diagnostics.Trace.WriteLine("Loaded Thumbnail : " + System.DateTime.Now.TimeOfDay);
            return texture2D;
        }
        #region SaveTank - string <-> byte[] Conversions
        private string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            return encoding.GetString(characters, 0, characters.Length);
        }//UTF8ByteArrayToString()
        /*....................................................*/
        private byte[] StringToUTF8ByteArray(string text)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            return encoding.GetBytes(text);
        }//StringToUTF8ByteArray()
        /// <summary>
        /// Reads the whole file in a single call, so the file length must fit in an int.
        /// </summary>
        public byte[] FileToArray(string sFilePath)
        {
            FileStream fs = new
               FileStream(sFilePath, FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            byte[] bytes = br.ReadBytes((int)fs.Length);
            br.Close();
            fs.Close();

            return bytes;
        }
        #endregion

    }
}
