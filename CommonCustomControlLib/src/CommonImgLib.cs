using System.Drawing;

namespace CommonCustomControlLib
{
    /// <summary>
    /// The tiling helper of the skins under its other name (see CustomControlLib.DrawImage).
    /// </summary>
    public static class CommonImgLib
    {
        public static void DrawImage(Graphics g, Image source, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh)
        {
            CustomControlLib.DrawImage(g, source, dx, dy, dw, dh, sx, sy, sw, sh);
        }
    }
}
