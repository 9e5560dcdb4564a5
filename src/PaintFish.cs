/*
 * Runs a fish-painting screen: brush shapes are stamped onto a texture that is shown flat on
 * screen and also wrapped on an animated skinned model drawn over it. On each frame where
 * isMenuEnabled is true, DrawSetup renders the current brush, tinted with the selected colour,
 * into a render target and reads its pixels back into pixelBrushData. Update then moves the cursor
 * and the colour-picker selector from the gamepad and stamps through Paint, and Draw samples the
 * picker, draws the 2D layout and then the model. Save writes texture pixels as hex text, UTF-8
 * encoded and deflate-compressed, into a storage container, and the Load overloads and
 * LoadToTexture reverse that into paintTexture or liveTexture. isSavingLoading is raised around
 * saving and loading so Draw can dim the save and load labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

//xml saving
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using System.IO.Compression;
using SkinnedModel;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace BRIRIVO
{
    /// <summary>
    /// Holds all state for the paint screen; the constructor loads every asset, and the per-frame
    /// methods DrawSetup, Update and Draw only act while isMenuEnabled is true, apart from the
    /// one-off model draw in Draw.
    /// </summary>
    class PaintFish
    {
        /// <summary>
        /// Screen-space cursor, clamped in Update to X 200..1080 and Y 90..620, which is exactly
        /// the black background rectangle drawn at (200,90) with size 880x530.
        /// </summary>
        Vector2 cursorPosition = new Vector2(640, 290);
        /// <summary>
        /// Tints both the brush rendered in DrawSetup and the cursor preview in Draw;
        /// ChangeBrushColor replaces it with the picker texel under the selector.
        /// </summary>
        Color selectedColor = Color.Red;
        Texture2D blackBackground;
        Texture2D colorPickerArrowOutline;
        Texture2D colorPickerArrow;
        Texture2D colorPickerLeftArrowOutline;
        Texture2D colorPickerLeftArrow;
        Texture2D colorPickerSelectorIcon;
        Texture2D controllerY;
        Texture2D controllerX;
        Texture2D controllerA;

        /// <summary>
        /// Screen position of the picker selector, kept inside the picker texture's area so that
        /// sampling never leaves the texture.
        /// </summary>
        Vector2 colorPickerSelectorPosition;

        /// <summary>
        /// Sized to the current brush; DrawSetup recreates it when the brush size changes, and
        /// InitializeBrush reads its texture back.
        /// </summary>
        RenderTarget2D renderTarget;
        /// <summary>
        /// Rotation X and Y are in degrees and go through ToRadians in Update, while Z is passed to
        /// the world matrix as radians without conversion.
        /// </summary>
        Vector3 position = new Vector3(270, -120, 0), rotation = Vector3.Zero;
        Vector3 velocity = Vector3.Zero;
        Model model;
        Texture2D colorPicker, helpScreen;
        Vector2 colorPickerPosition;

        float scale = 7.0f;
        /// <summary>
        /// Multiplies the elapsed ticks given to the animation, so 1.0 plays the idle clip in real
        /// time and 0.5 would play it at half speed.
        /// </summary>
        float animSpeed = 1.0f;
        Matrix worldMatrix = Matrix.Identity;

        /// <summary>
        /// The texture that is painted on and drawn both flat and on the model; its width and
        /// height set the pixel count used by every save and load, including the ones that target
        /// liveTexture.
        /// </summary>
        public Texture2D paintTexture { get; set; }

        public bool isShowingHelp { get; set; }
        public bool isMenuEnabled { get; set; }

        /// <summary>
        /// Stays true until the first Draw call made while the menu is disabled, which then draws
        /// the model once with its effect parameters set.
        /// </summary>
        bool onLoad = true;

        AnimationPlayer animation;

        /// <summary>
        /// Tinted brush pixels read back from the render target, stored row-major with the brush
        /// width as stride; Paint blends them onto paintTexture.
        /// </summary>
        Color[] pixelBrushData;

        /// <summary>
        /// Index into brush, wrapped over 0..15 by the shoulder buttons in Update; DrawSetup
        /// renders this brush on its next call.
        /// </summary>
        int BrushID = 0;
        int paintBrushID = 0;

        /// <summary>
        /// lastPosition and lastPositionDraw stop a still cursor from stamping every frame while a
        /// trigger is held: one stamp is made where the cursor rests, then none until it moves.
        /// </summary>
        Vector2 lastPosition;
        bool lastPositionDraw;

        /// <summary>
        /// True while a save or load runs; Draw fades the save and load labels while it is set.
        /// </summary>
        public bool isSavingLoading { get; set; }

        Game game;

        Texture2D[] brush;

        /// <summary>
        /// Second target texture, filled by LoadToTexture from received bytes and written out by
        /// Save(string, byte[]); nothing in this class draws it.
        /// </summary>
        Texture2D liveTexture;

        /// <summary>
        /// Loads everything synchronously through game.Content and creates a render target, so the
        /// content manager and graphics device must already be ready.
        /// </summary>
        public PaintFish(Game game)
        {
            this.game = game;

            /// <summary>
            /// LOAD MODELS
            /// </summary>
            model = game.Content.Load<Model>(@"Fish\paintfish");

            /// <summary>
            /// RENDER PAINT AREA, BACKGROUND AND COLOR PICKER
            /// </summary>
            paintTexture = game.Content.Load<Texture2D>(@"Menu\Paint\Paintfishtexture");
            liveTexture = game.Content.Load<Texture2D>(@"Menu\Paint\Paintfishtexture2");

            helpScreen = game.Content.Load<Texture2D>(@"Menu\paintfishhelp");

            blackBackground = game.Content.Load<Texture2D>(@"Menu\Paint\alphaBackground");
            colorPicker = game.Content.Load<Texture2D>(@"Menu\Paint\Picker");
            colorPickerArrow = game.Content.Load<Texture2D>(@"Menu\Paint\Triangle");
            colorPickerArrowOutline = game.Content.Load<Texture2D>(@"Menu\Paint\TriangleColor");
            colorPickerLeftArrow = game.Content.Load<Texture2D>(@"Menu\Paint\TriangleLeft");
            colorPickerLeftArrowOutline = game.Content.Load<Texture2D>(@"Menu\Paint\TriangleColorLeft");
            colorPickerSelectorIcon = game.Content.Load<Texture2D>(@"Menu\Paint\SelectorIcon");

            // BrushID wraps using brush.Length, so adding entries here widens the cycle without
            // other changes.
            brush = new Texture2D[16];

            brush[0] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\Brush");
            brush[1] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\block1");
            brush[2] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\block2");
            brush[3] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\bolt3");
            brush[4] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\curve1");
            brush[5] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\Eye2");
            brush[6] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\Eye3");
            brush[7] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\loveheart1");
            brush[8] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\loveheart2");
            brush[9] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\loveheart3");
            brush[10] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\oval");
            brush[11] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\star1");
            brush[12] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\star2");
            brush[13] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\star3");
            brush[14] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\triangle");
            brush[15] = game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\triangle2");

            controllerY = game.Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonY");
            controllerX = game.Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonX");
            controllerA = game.Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonA");

            /// <summary>
            /// ANIMATION SKINNING
            /// </summary>
            SkinningData skinningData = model.Tag as SkinningData;
            // The model must carry SkinningData from its content processor; without it
            // construction fails and the screen cannot be built.
            if (skinningData == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            animation = new AnimationPlayer(skinningData);
            // The clip dictionary is indexed directly, so a model with no "idle" clip makes the
            // constructor throw.
            AnimationClip clip = skinningData.AnimationClips["idle"];
            animation.StartClip(clip);

            isMenuEnabled = false;

            // Starts at the size of brush 0 so the first DrawSetup can reuse this target instead
            // of recreating it.
            renderTarget = new RenderTarget2D(game.GraphicsDevice, brush[BrushID].Width, brush[BrushID].Height, 1, SurfaceFormat.Color);

            // Top-left corner of the picker on screen; the starting selector (850,200) sits 66
            // pixels right of it and 70 pixels below it.
            colorPickerPosition = new Vector2(784, 130);
            colorPickerSelectorPosition = new Vector2(850, 200);
        }


        /// <summary>
        /// Serialized as XML by SendOverLive.
        /// </summary>
        public List<FT> FishTexture { get; set; }

        public Color[] PaintTextureArray { get; set; }

        /// <summary>
        /// Decodes GameHelper.receivedFish into liveTexture, then writes liveTexture's pixels in
        /// the same format as Save(string); width and height come from paintTexture, so the two
        /// textures must match in size.
        /// </summary>
        public void Save(String file, byte[] receivedFish)
        {
            // LoadToTexture catches its own errors, so a bad payload leaves liveTexture as it was
            // and the save still goes ahead.
            LoadToTexture(GameHelper.receivedFish);
            //reset save/load indicator
            isSavingLoading = true;
            Trace.WriteLine("Save Fish : " + file + " : " + DateTime.Now.TimeOfDay);

                int w = paintTexture.Width;
                int h = paintTexture.Height;

                // Row-major pixel buffer: pixel (x,y) is at x + y*w. The read happens before the
                // try, so a failure here reaches the caller with isSavingLoading still true.
                Color[] t = new Color[w * h];
                liveTexture.GetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h);

                // Opens the "myFishTank" container on the device held by
                // GameHelper.storageDeviceManager; its Path is the folder the file is created in,
                // and the container is disposed once the try/catch has finished.
                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                FileStream fileStream = null;
                try
                {

                    string filename = System.IO.Path.Combine(container.Path, file);
                    // File.Create replaces any existing file with the same name.
                    fileStream = System.IO.File.Create(filename);
                    BinaryWriter bw = new BinaryWriter(fileStream);
                    StringBuilder sb = new StringBuilder();
                    for (int y = 0; y < h; y++)
                    {
                        for (int x = 0; x < w; x++)
                        {
                            // Each pixel becomes eight uppercase hex digits of its PackedValue; a
                            // 4x2 texture gives 8 tokens and, with the separators, 72 characters,
                            // which is the w*h*9 bound the loaders check.
                            sb.AppendFormat("{0:X8}", t[x + y * w].PackedValue);

                            //work out if IF IS NEW LINE
                            if ((y * w + x & 63) == 63)
                            {
                                // Both branches append one space, so every token, the last one
                                // included, is followed by exactly one space whatever the 64-pixel
                                // test gives.
                                sb.Append(' ');
                            }
                            else
                                sb.Append(' ');
                        }


                    }
                    // BinaryWriter.Write(byte[]) writes the bytes with no length prefix, so the
                    // file holds only the raw deflate data that FileToArray and Decompress read
                    // back.
                    bw.Write(Compress(StringToUTF8ByteArray(sb.ToString())));

                    // Closing the writer flushes its buffer into the file before the stream is
                    // closed.
                    bw.Close();
                    fileStream.Close();
                    System.Diagnostics.Trace.WriteLine("Saved Succesfully : " + DateTime.Now.TimeOfDay);
                    isSavingLoading = false;
                }
                catch (Exception err)
                {
                    // Closes a partly written file so the container can still be disposed below;
                    // the partial file stays on disk.
                    if (fileStream != null)
                        fileStream.Close();
                    isSavingLoading = false;
                    Trace.WriteLine("Error Saving : " + err);
                }

                container.Dispose();
                container = null;

        }

        /// <summary>
        /// Same format as the other overload, but the source is paintTexture, which is what
        /// Load(string) restores into.
        /// </summary>
        public void Save(String file)
        {

            //reset save/load indicator
            isSavingLoading = true;
            Trace.WriteLine("Save Fish : " + file + " : " + DateTime.Now.TimeOfDay);

                int w = paintTexture.Width;
                int h = paintTexture.Height;

                Color[] t = new Color[w * h];
                // This read also happens before the try, so a GetData failure reaches the caller
                // with isSavingLoading still true.
                paintTexture.GetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h);

                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");


                FileStream fileStream = null;
                try
                {

                    string filename = System.IO.Path.Combine(container.Path, file);
                    fileStream = System.IO.File.Create(filename);
                    BinaryWriter bw = new BinaryWriter(fileStream);
                    StringBuilder sb = new StringBuilder();
                    for (int y = 0; y < h; y++)
                    {
                        for (int x = 0; x < w; x++)
                        {
                            sb.AppendFormat("{0:X8}", t[x + y * w].PackedValue);

                            //work out if IF IS NEW LINE
                            if ((y * w + x & 63) == 63)
                            {
                                sb.Append(' ');
                            }
                            else
                                sb.Append(' ');
                        }


                    }
                    bw.Write(Compress(StringToUTF8ByteArray(sb.ToString())));

                    bw.Close();
                    fileStream.Close();
                    System.Diagnostics.Trace.WriteLine("Saved Succesfully : " + DateTime.Now.TimeOfDay);
                    isSavingLoading = false;
                }
                catch (Exception err)
                {
                    if (fileStream != null)
                        fileStream.Close();
                    isSavingLoading = false;
                    Trace.WriteLine("Error Saving : " + err);
                }

                container.Dispose();
                container = null;


        }



        //sending over live
        void SendOverLive()
        {
            string result = null;

            MemoryStream stream = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(List<FT>));

            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            serializer.Serialize(writer, FishTexture);
            stream = (MemoryStream)writer.BaseStream;

            result = UTF8ByteArrayToString(stream.ToArray());

            Compress(stream.ToArray());

        }

        /// <summary>
        /// Produces a raw deflate stream with no header; ToArray is called after Close because the
        /// last compressed block is only written when the deflate stream closes.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            DeflateStream stream = new DeflateStream(ms, CompressionMode.Compress);
            stream.Write(data, 0, data.Length);
            stream.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Decompresses twice: the first pass only counts the output bytes through StreamLength,
        /// and the second pass fills an array of that size; the count has no upper limit.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            MemoryStream input = new MemoryStream(data);
            DeflateStream stream = new DeflateStream(input, CompressionMode.Decompress);
            int length = StreamLength(stream);

            input = new MemoryStream(data);
            stream = new DeflateStream(input, CompressionMode.Decompress);
            byte[] final = new byte[length];
            // A single Read may return fewer bytes than requested; the count is not checked, so
            // the tail of the array may stay zero.
            stream.Read(final, 0, length);
            return final;
        }

        /// <summary>
        /// Reads in 1000-byte chunks and throws once the total would pass maxLength; the loaders
        /// pass w*h*9 (eight hex digits plus a space per pixel), so a 4x2 texture allows 72 bytes.
        /// </summary>
        static byte[] Decompress(byte[] data, int maxLength)
        {
            MemoryStream output = new MemoryStream();
            DeflateStream stream = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress);
            byte[] buffer = new byte[1000];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (output.Length + count > maxLength)
                    throw new InvalidOperationException("Fish data is larger than the texture.");
                output.Write(buffer, 0, count);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Reads the stream to its end and sums the counts; a DeflateStream cannot be rewound,
        /// which is why Decompress opens a new one for the real read.
        /// </summary>
        static int StreamLength(DeflateStream stream)
        {
            int value = 0;
            byte[] saveBytes = new byte[1000];

            while (true)
            {
                int count = stream.Read(saveBytes, 0, saveBytes.Length);
                value += count;
                if (count == 0) return value;
            }
        }

        // Decodes UTF-8 bytes to a string
        private string UTF8ByteArrayToString(byte[] characters)
        {

            // A default UTF8Encoding replaces invalid byte sequences instead of throwing, so
            // corrupt text reaches the hex parser rather than failing here.
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters, 0, characters.Length);
        }

        // Same as above, in other direction
        private Byte[] StringToUTF8ByteArray(string text)
        {

            // Writes no byte-order mark, so the saved text starts directly with the first hex
            // token.
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(text);
        }

        //convert fiile to Byte array
        public byte[] FileToArray(string sFilePath)
        {
            // Reads the whole file at once; the length is cast to Int32, and ReadBytes may return
            // fewer bytes if the stream ends early.
            FileStream fs = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            Byte[] bytes = br.ReadBytes((Int32)fs.Length);
            br.Close();
            fs.Close();
            return bytes;
        }

        /// <summary>
        /// Restores paintTexture from a file written by Save(string); when the file does not exist
        /// nothing changes and the flag is still cleared.
        /// </summary>
        public void Load(String file)
        {
            //reset save/load indicator
            isSavingLoading = true;
            System.Diagnostics.Trace.WriteLine("Load fish: " + file + " : " + DateTime.Now.TimeOfDay);
            
                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");


                string filename = System.IO.Path.Combine(container.Path, file);
                //open compressed file
                try
                {


                    if (File.Exists(filename))
                    {
                        int w = paintTexture.Width;
                        int h = paintTexture.Height;

                        Color[] t = new Color[w * h];
                        // t starts as the current pixels, so a file with fewer tokens than w*h
                        // leaves the remaining pixels as they were, while extra tokens overrun t
                        // and the exception skips SetData.
                        paintTexture.GetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h);

                        int count = 0;
                        byte[] k;
                        string temp;
                        // Passing w*h*9 rejects data larger than Save could have produced for this
                        // texture size.
                        k = Decompress(FileToArray(filename), w * h * 9);

                        temp = UTF8ByteArrayToString(k);

                        // Splitting on spaces and tabs with empty entries removed means the
                        // trailing space after the last token adds no empty token.
                        string[] tokens = temp.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string str in tokens)
                        {
                            // HexNumber parsing accepts no "0x" prefix; a non-hex token throws
                            // FormatException, which is caught below before anything is written to
                            // the texture.
                            t[count].PackedValue = uint.Parse(str, System.Globalization.NumberStyles.HexNumber);
                            count++;
                        }

                        paintTexture.SetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h, SetDataOptions.None);


                    }
                }
                    catch (Exception e)
                    {
                        isSavingLoading = false;
                        Trace.Write("Error loading fish... continue: " + e);
                    }

                    // Runs after the try/catch, so the container is disposed and the flag cleared
                    // whether or not loading failed.
                    container.Dispose();
                    container = null;
                    System.Diagnostics.Trace.WriteLine("Loaded Fish : " + DateTime.Now.TimeOfDay);
                    isSavingLoading = false;

        }

  
        /// <summary>
        /// Decodes received bytes into liveTexture, using paintTexture's size; it does not touch
        /// isSavingLoading and reports any error only to trace output.
        /// </summary>
        public void LoadToTexture(byte[] fishByte)
        {
            try
            {
                int w = paintTexture.Width;
                int h = paintTexture.Height;

                // t starts all zero, so when there are fewer tokens than pixels, the rest of
                // liveTexture becomes transparent black, unlike Load(string), which keeps the
                // existing pixels.
                Color[] t = new Color[w * h];

                int count = 0;
                byte[] k;
                string temp;
                k = Decompress(fishByte, w * h * 9);

                temp = UTF8ByteArrayToString(k);

                string[] tokens = temp.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in tokens)
                {
                    t[count].PackedValue = uint.Parse(str, System.Globalization.NumberStyles.HexNumber);
                    count++;
                }

                liveTexture.SetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h, SetDataOptions.None);

                Trace.Write("Finished loading LIVE fish: w" + w + " h" + h);
            }
            catch (Exception e)
            {
                Trace.Write("Error loading fish: " + e);
            }
        }


        /// <summary>
        /// Same decoding as LoadToTexture but into paintTexture, so the painted fish and the model
        /// are replaced; missing tokens again give transparent black pixels.
        /// </summary>
        public void Load(byte[] fishByte)
        {
            try
            {
                int w = paintTexture.Width;
                int h = paintTexture.Height;

                Color[] t = new Color[w * h];

                int count = 0;
                byte[] k;
                string temp;
                k = Decompress(fishByte, w * h * 9);

                temp = UTF8ByteArrayToString(k);

                string[] tokens = temp.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in tokens)
                {
                    t[count].PackedValue = uint.Parse(str, System.Globalization.NumberStyles.HexNumber);
                    count++;
                }

                paintTexture.SetData<Color>(0, new Rectangle(0, 0, w, h), t, 0, w * h, SetDataOptions.None);

                Trace.Write("Finished loading LIVE fish: w" + w + " h" + h);
            }
            catch (Exception e)
            {
                Trace.Write("Error loading fish: " + e);
            }
        }

        /// <summary>
        /// Reads the top-left b.Width x b.Height pixels of the render target; the array is
        /// allocated before GetData, so if the read throws, pixelBrushData is all zero with alpha 0
        /// and stamps leave the texture unchanged.
        /// </summary>
        public void InitializeBrush(Texture2D b)
        {
            try
            {
                pixelBrushData = new Color[b.Width * b.Height];
                renderTarget.GetTexture().GetData(0, new Rectangle(0, 0, b.Width, b.Height), pixelBrushData, 0, b.Width * b.Height);
            }
            catch { }
        }

        /// <summary>
        /// Begins and ends spriteBatch itself, so it must be called while the batch is not begun;
        /// it ends by setting render target 0 back to null.
        /// </summary>
        public void DrawSetup(Game game, SpriteBatch spriteBatch)
        {
            //brush draw setup
            if (isMenuEnabled)
            {

                //if the size of the current brush is different, repownew target
                if (renderTarget.Width != brush[BrushID].Width || renderTarget.Height != brush[BrushID].Height)
                    renderTarget = new RenderTarget2D(game.GraphicsDevice, brush[BrushID].Width, brush[BrushID].Height, 1, SurfaceFormat.Color);

                game.GraphicsDevice.SetRenderTarget(0, renderTarget);
                // Clearing to transparent keeps every pixel outside the brush shape at alpha 0, so
                // those pixels do not change the painting when Paint blends.
                game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
                //draw sprite
            

                spriteBatch.Begin();



                // Drawn at native size and tinted with selectedColor; the resulting alpha is what
                // Paint uses as the blend weight.
                spriteBatch.Draw(brush[BrushID], new Rectangle(0, 0, brush[BrushID].Width, brush[BrushID].Height), selectedColor);
                
                spriteBatch.End();
                



                game.GraphicsDevice.SetRenderTarget(0, null);

                //GET THE DATA INTO BRUSH
                InitializeBrush(brush[BrushID]);



            }
        }

        /// <summary>
        /// Does nothing unless the menu is enabled; GameHelper.ControllingPlayer must have a value,
        /// because every gamepad read goes through .Value.
        /// </summary>
        public void Update(GameTime gameTime, InputState inputState)
        {



            //only call update if mouse is enabled
            if (isMenuEnabled)
            {
                //update world matrix
                worldMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y),
                                                                          MathHelper.ToRadians(rotation.X),
                                                                          rotation.Z) * Matrix.CreateScale(scale)
                                                                         * Matrix.CreateTranslation(position);
                //udpate animation

                long elapsedTicks = (long)(animSpeed * gameTime.ElapsedGameTime.Ticks);
                // Elapsed time is scaled by animSpeed; a 1/60 s frame is about 166,667 ticks and
                // passes unchanged at 1.0, and the world matrix is given to the animation player
                // here.
                animation.Update(new TimeSpan(elapsedTicks), true, worldMatrix);



                /////// --------- INPUT METHOD OF PAINT --------  ////
                if (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].Triggers.Left > .3f)
                {
                    // Holding the left trigger past 0.3 slows the cursor to 20 pixels per second
                    // at full stick instead of 100; at 60 fps that is about 0.33 instead of 1.67
                    // pixels per frame, and stick Y is subtracted because screen Y grows downward.
                    cursorPosition = new Vector2(cursorPosition.X + inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X * 20 * (float)gameTime.ElapsedGameTime.TotalSeconds,
                        cursorPosition.Y - inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y * 20 * (float)gameTime.ElapsedGameTime.TotalSeconds);
                }
                else
                {
                    cursorPosition = new Vector2(cursorPosition.X + inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X * 100 * (float)gameTime.ElapsedGameTime.TotalSeconds,
                        cursorPosition.Y - inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y * 100 * (float)gameTime.ElapsedGameTime.TotalSeconds);
                }


                // Keeps the cursor inside the background rectangle, which also limits where Paint
                // can stamp.
                if (cursorPosition.X < 200)
                    cursorPosition = new Vector2(200, cursorPosition.Y);
                if (cursorPosition.Y < 90)
                    cursorPosition = new Vector2(cursorPosition.X, 90);

                if (cursorPosition.X > 1080)
                    cursorPosition = new Vector2(1080, cursorPosition.Y);
                if (cursorPosition.Y > 620)
                    cursorPosition = new Vector2(cursorPosition.X, 620);

                //attach the color picker arrows

                colorPickerSelectorPosition = new Vector2(colorPickerSelectorPosition.X + inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Right.X,
                                                          colorPickerSelectorPosition.Y - inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Right.Y);

                // The selector moves one pixel per frame at full right-stick deflection, with no
                // time scaling, and is then clamped to picker X from colorPickerPosition.X to X +
                // Width - 1 (and likewise Y), so every sample falls on a picker texel.
                if (colorPickerSelectorPosition.X < colorPickerPosition.X)
                    colorPickerSelectorPosition.X = colorPickerPosition.X;

                if (colorPickerSelectorPosition.Y < colorPickerPosition.Y)
                    colorPickerSelectorPosition.Y = colorPickerPosition.Y;

                if (colorPickerSelectorPosition.X > colorPickerPosition.X + colorPicker.Width - 1)
                    colorPickerSelectorPosition.X = colorPickerPosition.X + colorPicker.Width - 1;

                if (colorPickerSelectorPosition.Y > colorPickerPosition.Y + colorPicker.Height - 1)
                    colorPickerSelectorPosition.Y = colorPickerPosition.Y + colorPicker.Height - 1;

                //changeBrush
                //need a time so the brush doesnt load after and crash the game
                {
                    // paintBrushID keeps the brush used during the frame this change was made, so
                    // painting and the cursor preview use the brush whose data was already read
                    // back, while BrushID moves on for the next DrawSetup.
                    paintBrushID = BrushID;
                    // Each new shoulder press steps one brush and wraps: LeftShoulder at 0 goes to
                    // 15, and RightShoulder at 15 goes to 0.
                    if (inputState.IsNewButtonPress(Buttons.LeftShoulder))
                    {
                        BrushID -= 1;
                        if (BrushID < 0)
                            BrushID = brush.Length - 1;
                    }

                    if (inputState.IsNewButtonPress(Buttons.RightShoulder))
                    {
                        BrushID += 1;
                        if (BrushID > brush.Length - 1)
                            BrushID = 0;

                    }
                }

                // Moving clears lastPositionDraw, so when the cursor stops again it gets exactly
                // one more stamp.
                if (cursorPosition != lastPosition)
                {
                    lastPositionDraw = false;

                }

                // Either trigger past 0.3 paints, so holding the left trigger paints while also
                // moving the cursor slowly for fine work.
                if (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].Triggers.Right > .3f || inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].Triggers.Left > .3f)
                {

                    if (cursorPosition == lastPosition)
                    {
                        if (lastPositionDraw == false)
                        {
                            // Centres the stamp on the cursor; with a 32x32 brush and the cursor
                            // at (640,290) this calls Paint(624,274).
                            Paint((int)cursorPosition.X - brush[paintBrushID].Width / 2, (int)cursorPosition.Y - brush[paintBrushID].Height / 2);

                            lastPositionDraw = true;
                        }
                    }

                    if (cursorPosition != lastPosition)
                    {
                        // While moving, one stamp is made per frame, so a fast cursor leaves
                        // spaced stamps rather than a continuous line.
                        Paint((int)cursorPosition.X - brush[paintBrushID].Width / 2, (int)cursorPosition.Y - brush[paintBrushID].Height / 2);

                    }
                }

                // Compared against next frame's cursor to tell moving from resting.
                lastPosition = cursorPosition;
            }
        }

        /// <summary>
        /// Last picker coordinates sampled, both starting at 0; ChangeBrushColor only reads the
        /// picker again when these change.
        /// </summary>
        int lastx;
        int lasty;

        /// <summary>
        /// Draw passes the selector position plus 4, and the subtraction below cancels it, so the
        /// sampled point is the selector itself; for example (854,204) becomes (850,200).
        /// </summary>
        void ChangeBrushColor(int X, int Y)
        {
            X -= 4; //off set to offset the box artesthetics
            Y -= 4; //off set to offset the box artesthetics

            if (lastx != X || lasty != Y)
            {
                lastx = X;
                lasty = Y;
                // Reads the render target again, which still holds the brush drawn by the last
                // DrawSetup.
                selectedColor = GetColorFromColorPicker(X, Y);
                InitializeBrush(brush[paintBrushID]);
            }
        }

        /// <summary>
        /// Converts screen coordinates to picker texel coordinates by subtracting
        /// colorPickerPosition, so (850,200) reads texel (66,70); each call reads one texel back
        /// from the texture.
        /// </summary>
        Color GetColorFromColorPicker(int X, int Y)
        {
            Color[] c = new Color[1];
            colorPicker.GetData<Color>(0, new Rectangle(X - (int)colorPickerPosition.X, Y - (int)colorPickerPosition.Y, 1, 1), c, 0, 1);
            return new Color(c[0].ToVector4());
        }


        /// <summary>
        /// PAINT AT A SPECIFIC POSITION
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        void Paint(int X, int Y)
        {

            // Paint expects screen coordinates; the texture is drawn at (230,30) in Draw, so
            // subtracting those values gives texel coordinates, turning (624,274) into (394,244).
            try
            {
                //offset from edge of painting area from the spout
                X -= 230;    //offset from edge of painting area from the spout
                Y -= 30;    //offset from edge of painting area from the spout

                int aw;
                // Clips the stamp at the right edge: with a 512-wide texture, X at 500 and a
                // 32-wide brush, aw becomes 12.
                if (paintTexture.Width - X >= brush[paintBrushID].Width)
                    aw = brush[paintBrushID].Width;
                else
                    aw = paintTexture.Width - X; //also makes sure only draws to the texture


                int ah;
                // Clips the bottom edge the same way, using the texture height.
                if (paintTexture.Height - Y >= brush[paintBrushID].Height)
                    ah = brush[paintBrushID].Height;
                else
                    ah = paintTexture.Height - Y; //also makes sure only draws to the texture

                // A negative X crops the stamp's left columns; a negative Y or an out-of-range
                // rectangle makes GetData throw and the silent catch skips the stamp.
                int cropX = 0;
                if (X < 0)
                {
                    cropX = -X;
                    aw -= cropX;
                    X = 0;
                }

                // A stamp entirely past the right or bottom edge, or cropped away on the left,
                // leaves aw or ah at zero or below and changes nothing.
                if (aw > 0 && ah > 0)
                {

                    Color[] t = new Color[aw * ah];
                    // Reads only the covered rectangle, blends it, and writes the same rectangle
                    // back at the end.
                    paintTexture.GetData<Color>(0, new Rectangle(X, Y, aw, ah), t, 0, aw * ah);

                    for (int x = 0; x < aw; x++)
                    {
                        for (int y = 0; y < ah; y++)
                        {
                            int baseR = t[x + y * aw].R;
                            // Brush pixels are indexed with the full brush width, past the cropped
                            // columns, because the mask keeps its own stride while t uses the
                            // clipped width aw.
                            int paintR = pixelBrushData[cropX + x + y * brush[paintBrushID].Width].R;
                            // Each channel is a linear blend weighted by brush alpha: base 200,
                            // paint 0 and alpha 0.5 give 100; the texture's own alpha channel is
                            // left unchanged.
                            float alpha = pixelBrushData[cropX + x + y * brush[paintBrushID].Width].A / 255.0f;
                            t[x + y * aw].R = (byte)(baseR * (1 - alpha) + paintR * (alpha));

                            int baseG = t[x + y * aw].G;
                            int paintG = pixelBrushData[cropX + x + y * brush[paintBrushID].Width].G;
                            t[x + y * aw].G = (byte)(baseG * (1 - alpha) + paintG * (alpha));

                            int baseB = t[x + y * aw].B;
                            int paintB = pixelBrushData[cropX + x + y * brush[paintBrushID].Width].B;
                            t[x + y * aw].B = (byte)(baseB * (1 - alpha) + paintB * (alpha));
                        }
                    }

                    // Writes back the same aw x ah rectangle that was read, so only the stamped
                    // area of the texture changes.
                    paintTexture.SetData<Color>(0, new Rectangle(X, Y, aw, ah), t, 0, aw * ah, SetDataOptions.None);
                }
            }
            catch { }
        }

        /// <summary>
        /// Expects spriteBatch to be begun by the caller: it ends the batch before drawing the 3D
        /// model and begins it again afterwards so the caller's End still pairs; when the menu is
        /// disabled it only does the one-off model draw.
        /// </summary>
        public void Draw(Game game, GameTime gameTime, SpriteBatch spriteBatch, Camera camera, SpriteFont font)
        {

            //set target texture and model
            if (isMenuEnabled)
            {

                // Skin transforms from the last animation update; the world matrix reaches the
                // model through these, because no World parameter is set below.
                Matrix[] bones = animation.GetSkinTransforms();

                if (isShowingHelp == false)
                {

                    //how to change the painted color
                    ChangeBrushColor((int)colorPickerSelectorPosition.X + 4, (int)colorPickerSelectorPosition.Y + 4);

                    //draw framework
                    spriteBatch.Draw(blackBackground, new Rectangle(200, 90, 880, 530), Color.White);
                    // Drawn after the background so the picker sits on top of it; selector
                    // positions are clamped against this same on-screen rectangle.
                    spriteBatch.Draw(colorPicker, colorPickerPosition, new Rectangle(0, 0, colorPicker.Width, colorPicker.Height), Color.White);

                    //draw paintable
                    spriteBatch.Draw(paintTexture, new Vector2(230, 30), new Rectangle(0, 0, paintTexture.Width, paintTexture.Height), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);

                    //draw brush
                    spriteBatch.Draw(brush[paintBrushID], new Vector2(cursorPosition.X - brush[paintBrushID].Width / 2, cursorPosition.Y - brush[paintBrushID].Height / 2), new Rectangle(0, 0, brush[paintBrushID].Width, brush[paintBrushID].Height), selectedColor);

                    //draw colorpicker selector
                    spriteBatch.Draw(colorPickerArrow, new Rectangle((int)colorPickerSelectorPosition.X - 6, (int)colorPickerPosition.Y - 11, colorPickerArrow.Width, colorPickerArrow.Height), Color.White);
                    // The top arrow follows the selector's X along the picker's top edge, the left
                    // arrow follows its Y, and their outlines are tinted with the current colour.
                    spriteBatch.Draw(colorPickerArrowOutline, new Rectangle((int)colorPickerSelectorPosition.X - 6, (int)colorPickerPosition.Y - 11, colorPickerArrowOutline.Width, colorPickerArrowOutline.Height), selectedColor);

                    spriteBatch.Draw(colorPickerLeftArrow, new Rectangle((int)colorPickerPosition.X - 11, (int)colorPickerSelectorPosition.Y - 6, colorPickerLeftArrow.Width, colorPickerLeftArrow.Height), Color.White);
                    spriteBatch.Draw(colorPickerLeftArrowOutline, new Rectangle((int)colorPickerPosition.X - 11, (int)colorPickerSelectorPosition.Y - 6, colorPickerLeftArrowOutline.Width, colorPickerLeftArrowOutline.Height), selectedColor);

                    spriteBatch.Draw(colorPickerSelectorIcon, new Rectangle((int)colorPickerSelectorPosition.X - 8, (int)colorPickerSelectorPosition.Y - 8, colorPickerSelectorIcon.Width, colorPickerSelectorIcon.Height), Color.White);

                    //controls icons
                    spriteBatch.Draw(controllerY, new Vector2(400, 625), new Rectangle(0, 0, controllerY.Width, controllerY.Height), Color.White, 0, new Vector2(0, 0), .4f, SpriteEffects.None, 0);
                    spriteBatch.Draw(controllerX, new Vector2(630, 625), new Rectangle(0, 0, controllerX.Width, controllerX.Height), Color.White, 0, new Vector2(0, 0), .4f, SpriteEffects.None, 0);
                    spriteBatch.Draw(controllerA, new Vector2(830, 625), new Rectangle(0, 0, controllerA.Width, controllerA.Height), Color.White, 0, new Vector2(0, 0), .4f, SpriteEffects.None, 0);

                    spriteBatch.DrawString(font, "show help", new Vector2(870, 625), Color.White);

                    // Dims both labels to alpha 50 of 255 while a save or load is marked as
                    // running.
                    if (isSavingLoading)
                    {
                        //fade out the save / load texts
                        spriteBatch.DrawString(font, "save fish", new Vector2(440, 625), new Color(255, 255, 255, 50));
                        spriteBatch.DrawString(font, "load fish", new Vector2(674, 625), new Color(255, 255, 255, 50));

                    }
                    else
                    {
                        spriteBatch.DrawString(font, "save fish", new Vector2(440, 625), Color.White);
                        spriteBatch.DrawString(font, "load fish", new Vector2(674, 625), Color.White);
                    }
                }
                else
                {
                    //help screen
                    spriteBatch.Draw(helpScreen, new Rectangle(50, 50, 1180, 620), Color.White);
                }
                // Ends the caller's batch so the model can be drawn with its own render states.
                spriteBatch.End();


                //draw actual fish but over the top


                if (isShowingHelp == false)
                {
                    // Depth testing and standard alpha blending (SourceAlpha and
                    // InverseSourceAlpha) are set for the model, so transparent texels of
                    // paintTexture show what lies behind.
                    game.GraphicsDevice.RenderState.DepthBufferEnable = true;
                    game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                    game.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    game.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {

                            // The model's effects must define Texture, Bones, View and Projection;
                            // the freshly painted paintTexture is bound here on every frame.
                            effect.Parameters["Texture"].SetValue(paintTexture);
                            effect.Parameters["Bones"].SetValue(bones);
                            effect.Parameters["View"].SetValue(camera.ViewMatrix);
                            effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);

                        }
                        mesh.Draw();
                    }
                }

                // Reopens the batch for the caller's remaining sprite drawing.
                spriteBatch.Begin();

            }
            else
            {
                if (onLoad)
                {
                    // Cleared first, so this block runs only once even if a later call fails.
                    onLoad = false;

                    //force a preload of the fish into the model
                    Matrix[] bones = animation.GetSkinTransforms();
                    // Binds paintTexture and the current bones to every effect and draws each mesh
                    // once, inside whatever batch and render state the caller has active.
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            effect.Parameters["Texture"].SetValue(paintTexture);
                            effect.Parameters["Bones"].SetValue(bones);
                            effect.Parameters["View"].SetValue(camera.ViewMatrix);
                            effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);

                        }
                        mesh.Draw();
                    }
                }
            }


        }


    }
}
