// Stand-in for XNA 3.1's Model, ModelMeshCollection, ModelMesh, ModelEffectCollection and ModelBone
// (Microsoft.Xna.Framework.Graphics): the structure ContentManager builds for a placeholder model; drawing
// shades nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        /// <summary>
        /// Every model has exactly one mesh with one effect and no Bones or Root, unlike XNA's
        /// models, which expose their bone tree.
        /// </summary>
        internal Model(ModelMesh mesh, object tag)
        {
            Meshes = new ModelMeshCollection(new ModelMesh[] { mesh });
            Tag = tag;
        }

        public ModelMeshCollection Meshes { get; private set; }

        public object Tag { get; private set; }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    public class ModelMesh
    {
        internal ModelMesh(ModelBone parentBone, Effect effect)
        {
            ParentBone = parentBone;
            Effects = new ModelEffectCollection(new Effect[] { effect });
        }

        public ModelEffectCollection Effects { get; private set; }

        public ModelBone ParentBone { get; private set; }

        public void Draw()
        {
        }
    }

    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects)
            : base(effects)
        {
        }
    }

    public class ModelBone
    {
        internal ModelBone(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}
