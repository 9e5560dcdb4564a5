// Stand-in for XNA 3.1's PlayerIndex (Microsoft.Xna.Framework).
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }
}
