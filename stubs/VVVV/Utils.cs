// Stand-in for vvvv's utility libraries (vvvv can't be had here): what the nodes use of them.
using System;
using SlimDX.Direct3D9;

namespace VVVV.Core.Logging
{
	public enum LogType { Debug, Message, Warning, Error }

	public interface ILogger
	{
		void Log(LogType type, string message);
	}
}

namespace VVVV.Utils.VMath
{
	public struct Vector3D
	{
		public double x, y, z;

		public Vector3D(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector4D
	{
		public double x, y, z, w;

		public Vector4D(double a) : this(a, a, a, a) { }

		public Vector4D(double x, double y, double z, double w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public double Length { get { return Math.Sqrt(x * x + y * y + z * z + w * w); } }

		public override string ToString() { return "(" + x + ", " + y + ", " + z + ", " + w + ")"; }
	}

	/// <summary>A 4×4 matrix, its 16 values row by row (a row vector times the matrix: translation in the last row).</summary>
	public struct Matrix4x4
	{
		readonly double[] values;

		public Matrix4x4(params double[] values)
		{
			this.values = values;
		}

		public double this[int index] { get { return values == null ? 0 : values[index]; } }

		public override string ToString() { return "[" + string.Join(" ", values ?? new double[16]) + "]"; }
	}
}

namespace VVVV.Utils.VColor
{
	public static class UInt32Utils
	{
		public static uint fromARGB(byte a, byte r, byte g, byte b)
		{
			return (uint)(a << 24 | r << 16 | g << 8 | b);
		}
	}
}

namespace VVVV.Utils.SlimDX
{
	public unsafe delegate void TextureFillFunction32Bit<T>(uint* data, int row, int col, int width, int height, T info);

	public static unsafe class TextureUtils
	{
		public static Texture CreateTexture(Device device, int width, int height)
		{
			return new Texture(device, width, height);
		}

		public static void SetPtrVal2D(uint* data, uint value, int row, int col, int width)
		{
			data[row * width + col] = value;
		}

		/// <summary>Calls the fill function for each pixel, with a pointer to the texture's pixels.</summary>
		public static void Fill32BitTexInPlace<T>(this Texture texture, T info, TextureFillFunction32Bit<T> fill)
		{
			fixed (uint* data = texture.Pixels)
				for (int row = 0; row < texture.Height; row++)
					for (int col = 0; col < texture.Width; col++)
						fill(data, row, col, texture.Width, texture.Height, info);
		}
	}
}
