// Stand-in for XNA 3.1's Effect, EffectParameterCollection, EffectParameter, EffectTechnique,
// EffectPassCollection, EffectPass, BasicEffect and EffectPool (Microsoft.Xna.Framework.Graphics): effects keep
// the parameters declared in their .fx file (ContentManager reads them) and their values; they shade nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        internal Effect(EffectParameterCollection parameters)
        {
            Parameters = parameters;
            CurrentTechnique = new EffectTechnique();
        }

        public EffectParameterCollection Parameters { get; private set; }

        public EffectTechnique CurrentTechnique { get; private set; }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectParameterCollection
    {
        readonly List<EffectParameter> parameters = new List<EffectParameter>();
        // Model effects take any name: a missing parameter is made on first use.
        readonly bool anyName;

        internal EffectParameterCollection(bool anyName)
        {
            this.anyName = anyName;
        }

        public EffectParameter this[string name]
        {
            get
            {
                lock (parameters)
                {
                    EffectParameter parameter = parameters.Find(p => p.Name == name);
                    return parameter == null && anyName ? Add(name, 0) : parameter;
                }
            }
        }

        public int Count
        {
            get { return parameters.Count; }
        }

        internal EffectParameter Add(string name, int elements)
        {
            EffectParameter parameter = new EffectParameter(name, elements);
            parameters.Add(parameter);
            return parameter;
        }
    }

    public class EffectParameter
    {
        internal EffectParameter(string name, int elements)
        {
            Name = name;
            Elements = new EffectParameterCollection(false);
            for (int i = 0; i < elements; i++)
            {
                Elements.Add(null, 0);
            }
        }

        internal string Name { get; private set; }

        internal object Value { get; private set; }

        // One element per entry of an array parameter; empty otherwise.
        public EffectParameterCollection Elements { get; private set; }

        /// <summary>
        /// Every SetValue overload only stores the value, with no check against the parameter's
        /// declared type or element count, whereas XNA throws InvalidCastException on a mismatch.
        /// </summary>
        public void SetValue(float value)
        {
            Value = value;
        }

        public void SetValue(float[] value)
        {
            Value = value;
        }

        public void SetValue(Vector2[] value)
        {
            Value = value;
        }

        public void SetValue(Matrix value)
        {
            Value = value;
        }

        public void SetValue(Matrix[] value)
        {
            Value = value;
        }

        public void SetValue(Texture value)
        {
            Value = value;
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique()
        {
            // Every technique has exactly one pass, whatever the .fx file declares, whereas XNA
            // gives a technique the passes compiled into it.
            Passes = new EffectPassCollection(new EffectPass[] { new EffectPass() });
        }

        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes)
            : base(passes)
        {
        }
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class BasicEffect : Effect
    {
        /// <summary>
        /// The parameter collection is empty and does not add names, so Parameters["World"] gives
        /// null here, unlike XNA's BasicEffect, which declares World, View, Projection and its
        /// lighting parameters.
        /// </summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(new EffectParameterCollection(false))
        {
        }

        public bool VertexColorEnabled { get; set; }

        public bool LightingEnabled { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }
    }

    public class EffectPool
    {
    }
}
