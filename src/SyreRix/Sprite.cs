/*
 * Draws cells from one sprite-sheet bitmap of equal-size frames, and draws integers digit by digit
 * using frame d for digit d.
 */
using System.Drawing;

namespace SyreRix
{
	class Sprite
	{
		private Bitmap bmp;
		private int spriteWidth;
		private int spriteHeight;

		public int Load(string file, int w, int h)
		{
			bmp = new Bitmap(file);
			spriteWidth = w;
			spriteHeight = h;
			return 1;
		}

		public void Draw(Graphics g, int i, int x, int y)
		{
			// Cells are numbered row by row: with 32-pixel cells on a 128-pixel-wide sheet, i = 5
			// gives row 160 / 128 = 1 and column (160 % 128) / 32 = 1.
			int row    = i * spriteWidth / bmp.Width;
			int column = i * spriteWidth % bmp.Width / spriteWidth;

			g.DrawImage(
				bmp,
				new Rectangle(x, y, spriteWidth, spriteHeight),
				new Rectangle( spriteWidth * column, spriteHeight * row, spriteWidth, spriteHeight),
				GraphicsUnit.Pixel);
		}

		public void DrawNumber(Graphics g, int i, int x, int y)
		{
			int index = 0;
			int offset = 0;

            // Digits go right to left from x, lowest first: 407 draws 7 at x, 0 one cell left, 4
            // two cells left; the do-while still draws one 0 when i is 0.
            do
            {
                index = i % 10;
                i /= 10;
                Draw(g, index, x - offset, y);
                offset += spriteWidth;
            }
            while(i > 0);
		}
	}
}
