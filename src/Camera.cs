/*
 * Holds a fixed orthographic projection of a 1280 by 720 view volume and a look-at view matrix
 * built from a position and a target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace BRIRIVO
{
    public class Camera
    {
        Vector3 _position;
        Vector3 _lookAt;
        Matrix _viewMatrix;
        Matrix _projectionMatrix;
        float _aspectRatio;

        public Camera(Viewport viewport)
        {
            _aspectRatio = viewport.Width / (float)viewport.Height;
            // Near plane 1 and far plane 10000 in world units. Because the projection is
            // orthographic, distance does not change the size of objects.
            _projectionMatrix = Matrix.CreateOrthographic(1280, 720, 1.0f, 10000.0f);
        }
        public Vector3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        public Vector3 LookAt
        {
            get
            {
                return _lookAt;
            }
            set
            {
                _lookAt = value;
            }
        }

        public Matrix ViewMatrix
        {
            get
            {
                return _viewMatrix;
            }
        }

        public Matrix ProjectionMatrix
        {
            get
            {
                return _projectionMatrix;
            }
        }


        /// <summary>
        /// Setting Position or LookAt has no effect until this runs. Before the first call
        /// ViewMatrix is the default all-zero matrix.
        /// </summary>
        public void Update()
        {
            _viewMatrix = Matrix.CreateLookAt(_position, _lookAt, Vector3.Up);
        }
    }
}
