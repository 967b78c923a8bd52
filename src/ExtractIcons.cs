using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace elritor
{
	/// <summary>
	/// Icons for local items, drawn here rather than asked of the system: a folder (open when
	/// selected) for an existing directory, a page for anything else, 16 or 32 pixels.
	/// </summary>
	public class ExtractIcons
	{
		/// <summary>
		/// The pictures this class draws; Desktop is the local tree's root.
		/// </summary>
		internal enum IconKind
		{
			Desktop,
			Folder,
			OpenFolder,
			File
		}

		// Icon file bytes per kind and size, so each picture is drawn once.
		private static Hashtable _icoCache = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// The icon for path: a folder (open if selected) when it is a directory, else a file;
		/// 16 pixels if small, else 32. Never null, never throws; each call gives a new Icon.
		/// </summary>
		public static Icon GetIcon(string path, bool selected, bool small)
		{
			bool folder = false;
			try
			{
				folder = path != null && Directory.Exists(path);
			}
			catch
			{
			}
			return MakeIcon(folder ? (selected ? IconKind.OpenFolder : IconKind.Folder) : IconKind.File, small);
		}

		/// <summary>
		/// A new icon of the given kind, 16 or 32 pixels. Never null, never throws.
		/// </summary>
		internal static Icon MakeIcon(IconKind kind, bool small)
		{
			try
			{
				int size = small ? 16 : 32;
				string key = kind.ToString() + size;
				byte[] ico = (byte[])_icoCache[key];
				if (ico == null)
				{
					using (Bitmap picture = Draw(kind, size))
					{
						ico = ToIco(picture);
					}
					_icoCache[key] = ico;
				}
				return new Icon(new MemoryStream(ico));
			}
			catch
			{
				return (Icon)SystemIcons.Application.Clone();
			}
		}

		/// <summary>
		/// Draws the picture on a 16-unit grid scaled to size.
		/// </summary>
		private static Bitmap Draw(IconKind kind, int size)
		{
			Bitmap picture = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(picture))
			using (Pen outline = new Pen(Color.FromArgb(120, 90, 20), 1f))
			using (Brush back = new SolidBrush(Color.FromArgb(230, 185, 60)))
			using (Brush front = new SolidBrush(Color.FromArgb(255, 220, 110)))
			{
				g.Clear(Color.Transparent);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.ScaleTransform(size / 16f, size / 16f);
				PointF[] folderBack = Points(0.5f, 2.5f, 5.5f, 2.5f, 7, 4, 15.5f, 4, 15.5f, 13.5f, 0.5f, 13.5f);
				switch (kind)
				{
					case IconKind.Folder:
						g.FillPolygon(back, folderBack);
						g.DrawPolygon(outline, folderBack);
						g.FillRectangle(front, 1, 6, 14, 7);
						g.DrawLine(outline, 0.5f, 5.5f, 15.5f, 5.5f);
						break;
					case IconKind.OpenFolder:
						PointF[] flap = Points(3, 6.5f, 15.5f, 6.5f, 13, 13.5f, 0.5f, 13.5f);
						g.FillPolygon(back, folderBack);
						g.DrawPolygon(outline, folderBack);
						g.FillPolygon(front, flap);
						g.DrawPolygon(outline, flap);
						break;
					case IconKind.File:
						PointF[] page = Points(2.5f, 0.5f, 9.5f, 0.5f, 13.5f, 4.5f, 13.5f, 15.5f, 2.5f, 15.5f);
						g.FillPolygon(Brushes.White, page);
						g.DrawPolygon(Pens.Gray, page);
						g.DrawLines(Pens.Gray, Points(9.5f, 0.5f, 9.5f, 4.5f, 13.5f, 4.5f));
						for (int line = 0; line < 4; line++)
						{
							g.DrawLine(Pens.LightSteelBlue, 4.5f, 7 + 2 * line, 11.5f, 7 + 2 * line);
						}
						break;
					case IconKind.Desktop:
						g.FillRectangle(Brushes.DimGray, 0.5f, 1.5f, 15, 10);
						g.FillRectangle(Brushes.SteelBlue, 2, 3, 12, 7);
						g.FillRectangle(Brushes.DimGray, 6, 11.5f, 4, 2);
						g.FillRectangle(Brushes.DimGray, 3.5f, 13.5f, 9, 2);
						break;
				}
			}
			return picture;
		}

		private static PointF[] Points(params float[] xy)
		{
			PointF[] points = new PointF[xy.Length / 2];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new PointF(xy[2 * i], xy[2 * i + 1]);
			}
			return points;
		}

		/// <summary>
		/// The bytes of an icon file holding the picture as one 32-bit image, which Icon reads on
		/// both .NET and Mono.
		/// </summary>
		private static byte[] ToIco(Bitmap picture)
		{
			int size = picture.Width;
			int maskStride = (size + 31) / 32 * 4;
			int imageBytes = 40 + size * size * 4 + maskStride * size;
			MemoryStream ico = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ico);
			// ICONDIR and its one ICONDIRENTRY
			w.Write((short)0);
			w.Write((short)1);
			w.Write((short)1);
			w.Write((byte)size);
			w.Write((byte)size);
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((short)1);
			w.Write((short)32);
			w.Write(imageBytes);
			w.Write(6 + 16);
			// BITMAPINFOHEADER: the height counts the colour rows and the mask rows
			w.Write(40);
			w.Write(size);
			w.Write(2 * size);
			w.Write((short)1);
			w.Write((short)32);
			w.Write(0);
			w.Write(imageBytes - 40);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			// colour rows bottom-up, BGRA
			for (int y = size - 1; y >= 0; y--)
			{
				for (int x = 0; x < size; x++)
				{
					Color c = picture.GetPixel(x, y);
					w.Write(c.B);
					w.Write(c.G);
					w.Write(c.R);
					w.Write(c.A);
				}
			}
			// mask rows bottom-up: a set bit is a transparent pixel
			for (int y = size - 1; y >= 0; y--)
			{
				byte[] row = new byte[maskStride];
				for (int x = 0; x < size; x++)
				{
					if (picture.GetPixel(x, y).A == 0)
					{
						row[x / 8] |= (byte)(0x80 >> (x % 8));
					}
				}
				w.Write(row);
			}
			w.Flush();
			return ico.ToArray();
		}
	}
}
