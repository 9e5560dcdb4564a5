// Stand-in for XNA 3.1's IGameComponent, IUpdateable and IDrawable (Microsoft.Xna.Framework).
namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }

        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }

        void Draw(GameTime gameTime);
    }
}
