// Stand-in for XNA 3.1's ContentManager (Microsoft.Xna.Framework.Content): there is no built art, so textures,
// fonts, sounds and models are blank placeholders (texture sizes from <RootDirectory>/placeholders.txt, else
// 64x64, opaque black); effects keep the parameters declared in <RootDirectory>/Effects/<name>.fx. Asset
// names take backslashes, case-insensitively; one instance per asset; safe to call from two threads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        // A uniform at file scope: `float name;`, `float2 name[15];`, `float4x4 name[59] : register(c0);` ...
        static readonly Regex Declaration = new Regex(@"^\s*(?:uniform\s+|extern\s+|shared\s+)?(?:float|half|int|bool)[1-4]?(?:x[1-4])?\s+(\w+)\s*(?:\[\s*(\d+)\s*\])?\s*(?::[^=;]*)?(?:=[^;]*)?;");

        readonly Dictionary<string, object> assets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, int[]> sizes;

        /// <summary>
        /// The service provider is never stored or used here, while XNA's ContentManager keeps it
        /// as ServiceProvider and takes the graphics device from it.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider)
        {
            RootDirectory = "";
        }

        public string RootDirectory { get; set; }

        string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, RootDirectory); }
        }

        /// <summary>
        /// A missing asset never throws ContentLoadException here, as it does in XNA. Instead
        /// Create builds a placeholder, which is cached under the name after '/' is turned into
        /// '\\', so a later Load of that name gives the same object.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            string name = assetName.Replace('/', '\\');
            lock (assets)
            {
                object asset;
                if (!assets.TryGetValue(name, out asset))
                {
                    asset = Create(typeof(T), name);
                    assets[name] = asset;
                }
                return (T)asset;
            }
        }

        object Create(Type type, string name)
        {
            if (type == typeof(Texture2D))
            {
                int[] size;
                if (!Sizes.TryGetValue(name, out size))
                {
                    size = new int[] { 64, 64 };
                }
                return new Texture2D(new Surface(size[0], size[1], 0xFF000000));
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(SoundEffect))
            {
                return new SoundEffect(name, TimeSpan.FromSeconds(1));
            }
            if (type == typeof(Model))
            {
                return CreateModel();
            }
            if (type == typeof(Effect))
            {
                return LoadEffect(name);
            }
            // XNA reports an asset it cannot load with ContentLoadException, not
            // NotSupportedException.
            throw new NotSupportedException("No placeholder for " + type.Name + " " + name);
        }

        // `<asset> <width> <height>` a line.
        Dictionary<string, int[]> Sizes
        {
            get
            {
                if (sizes == null)
                {
                    sizes = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
                    string file = Path.Combine(Root, "placeholders.txt");
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 3 && !line.StartsWith("#"))
                        {
                            sizes[parts[0]] = new int[] { int.Parse(parts[1]), int.Parse(parts[2]) };
                        }
                    }
                }
                return sizes;
            }
        }

        // One bone, one mesh with an effect taking any parameter, and an "idle" clip of 1 s that holds the bind pose.
        static Model CreateModel()
        {
            List<Keyframe> keyframes = new List<Keyframe>();
            keyframes.Add(new Keyframe(0, TimeSpan.Zero, Matrix.Identity));
            keyframes.Add(new Keyframe(0, TimeSpan.FromSeconds(1), Matrix.Identity));
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            clips.Add("idle", new AnimationClip(TimeSpan.FromSeconds(1), keyframes));
            List<Matrix> pose = new List<Matrix>();
            pose.Add(Matrix.Identity);
            List<int> hierarchy = new List<int>();
            hierarchy.Add(-1);
            SkinningData skinningData = new SkinningData(clips, pose, new List<Matrix>(pose), hierarchy);
            return new Model(new ModelMesh(new ModelBone(0), new Effect(new EffectParameterCollection(true))), skinningData);
        }

        Effect LoadEffect(string name)
        {
            string file = Path.Combine(Root, name.Replace('\\', Path.DirectorySeparatorChar) + ".fx");
            string folder = Path.GetDirectoryName(file);
            if (Directory.Exists(folder))
            {
                foreach (string candidate in Directory.GetFiles(folder))
                {
                    if (string.Equals(candidate, file, StringComparison.OrdinalIgnoreCase))
                    {
                        file = candidate;
                    }
                }
            }
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Effect " + name + " not found.", file);
            }
            EffectParameterCollection parameters = new EffectParameterCollection(false);
            int depth = 0;
            foreach (string line in File.ReadAllLines(file))
            {
                string code = line.Split("//")[0];
                Match match = Declaration.Match(code);
                if (depth == 0 && match.Success)
                {
                    parameters.Add(match.Groups[1].Value, match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0);
                }
                depth += code.Split('{').Length - code.Split('}').Length;
            }
            return new Effect(parameters);
        }
    }
}
