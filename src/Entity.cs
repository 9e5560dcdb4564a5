/*
 * Holds the state of a scene object: a model, an animation player, a world matrix, position,
 * rotation, scale and animation speed, plus alive and pending-deletion flags. Update and Draw are
 * empty virtual methods that can be overridden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace BRIRIVO
{
    class Entity
    {
        //Outlook
        public Model model = null;
        public AnimationPlayer animation;
        public Matrix worldMatrix;
        float animSpeed;

        //Transformations
        public Vector3 Rotation
        {
            get
            { return _rotation; }
            set
            { _rotation = value; }
        }
        public Vector3 Position
        {
            get
            { return _position; }
            set
            { _position = value; }
        }
        public float Scale
        {
            get
            { return _scale; }
            set
            { _scale = value; }
        }
        Vector3 _rotation;
        Vector3 _position;
        float _scale;

        //System
        public bool isAlive
        {
            get
            { return _alive; }
            set
            { _alive = value; }
        }
        bool _alive;
        
        public bool toDelete
        {
            get
            { return _toDelete; }
            set
            { _toDelete = value; }
        }
        /// <summary>
        /// Kept separately from _alive; no code here sets either flag from the other.
        /// </summary>
        bool _toDelete;

        

        //Other
        public float AnimSpeed
        {
            get
            { return animSpeed; }
            set
            { animSpeed = value; }
        }

        /// <summary>
        /// Does nothing in this class; isRemoving and pos are ignored unless an override reads
        /// them.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool isRemoving, Vector3 pos) {
            
        }

        /// <summary>
        /// Draws nothing here, so an Entity without an override never renders its model.
        /// </summary>
        public virtual void Draw(Camera camera)
        {
        }
    } 
}
