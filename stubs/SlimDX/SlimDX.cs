// Stand-in for SlimDX (can't be had here): the vector, and a Direct3D 9 device and texture
// that keep their pixels in memory. Nothing is drawn.
namespace SlimDX
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}
}

namespace SlimDX.Direct3D9
{
	public class Device { }

	/// <summary>Width × height 32-bit ARGB pixels, row by row.</summary>
	public class Texture
	{
		public readonly int Width, Height;
		public readonly uint[] Pixels;

		/// <summary>
		/// This ignores the device. SlimDX creates the texture on it.
		/// </summary>
		public Texture(Device device, int width, int height)
		{
			Width = width;
			Height = height;
			Pixels = new uint[width * height];
		}
	}
}
