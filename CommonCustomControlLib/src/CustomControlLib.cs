/*
 * Holds a static helper that fills a rectangle by repeating one image region in rows and columns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    public class CustomControlLib
    {

        /// <summary>
        /// Imageをタイルとして描画します
        /// </summary>
        public static void DrawImage(Graphics g, Image source,
            int destX, int destY, int destWidth, int destHeight,
            int srcX, int srcY, int srcWidth, int srcHeight)
        {
            // Each tile is drawn at full source size and is not clipped to the destination.
            for (int y = destY; y < (destY + destHeight); )
            {
                for (int x = destX; x < (destX + destWidth); )
                {
                    // 左横にポンと描く
                    g.DrawImage(
                        source,
                        new Rectangle(x, y, srcWidth, srcHeight),
                        srcX,
                        srcY,
                        srcWidth,
                        srcHeight,
                        GraphicsUnit.Pixel);

                    // Example: destX 0, destWidth 25, srcWidth 10 draws at x 0 and 10; then 10+20
                    // exceeds 25, so x jumps to 25 and the row ends, leaving columns 20 to 24
                    // unpainted.
                    if (x + srcWidth * 2 <= destX + destWidth)
                    {
                        // まだ次のブロックが書ける

                        x += srcWidth;
                    }
                    else if (x + srcWidth * 2 > destX + destWidth)
                    {
                        // 次のブロックを丸ごと描くには枠線が足りない

                        x = destX + destWidth;
                    }
                }

                // The same rule applies to rows, so a bottom strip shorter than srcHeight stays
                // unpainted.
                if (y + srcHeight * 2 <= destY + destHeight)
                {
                    // まだ次の段が書ける

                    y += srcHeight;
                }
                else if (y + srcHeight * 2 > destY + destHeight)
                {
                    // 次の段を丸ごと描くには枠線が足りない

                    y = destY + destHeight;
                }
            }
        }
    }

}
