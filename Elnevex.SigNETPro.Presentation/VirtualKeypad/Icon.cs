namespace Elnevex.SigNETPro.Presentation.VirtualKeypad
{
    /// <summary>
    /// A 1-bit bitmap drawn inside the keypad screen: height rows of widthBytes bytes, leftmost
    /// pixel in the top bit.
    /// </summary>
    public class Icon
    {
        public readonly int WidthBytes;
        public readonly int Height;
        public readonly byte[] Bits;

        public Icon(int widthBytes, int height, byte[] bits)
        {
            WidthBytes = widthBytes;
            Height = height;
            Bits = bits;
        }
    }
}
