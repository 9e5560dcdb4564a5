namespace BRIRIVO
{
    /// <summary>
    /// One pixel of the painted fish texture, its Color.PackedValue. PaintFish serialises the
    /// texture as a List of these.
    /// </summary>
    public class FT
    {
        public uint PackedValue;
    }
}
