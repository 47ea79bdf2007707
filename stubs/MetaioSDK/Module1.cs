// Stand-in for the metaio SDK's native functions (the SDK's native library can't be had here).
// Written from what the NorroZo wrapper calls; each does its real work on the structs of Types.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using metaio;
using metaio.common;
using String = metaio.stlcompat.String;

namespace NorroZo
{
	/// <summary>Objects that native structs refer to by handle, where a pointer would not fit.</summary>
	internal static class Handles
	{
		static readonly Dictionary<int, object> table = new Dictionary<int, object>();
		static int last;

		internal static int Add(object value)
		{
			lock (table) { table[++last] = value; return last; }
		}

		internal static object Get(int handle)
		{
			lock (table) { object value; table.TryGetValue(handle, out value); return value; }
		}

		internal static void Remove(int handle)
		{
			lock (table) table.Remove(handle);
		}

		internal static void RemoveAll(Func<object, bool> match)
		{
			lock (table) foreach (int handle in table.Where(e => match(e.Value)).Select(e => e.Key).ToList()) table.Remove(handle);
		}
	}

	public static unsafe class Module1
	{
		static readonly sbyte* empty = (sbyte*)@new(1);
		internal static metaio.ELOG_LEVEL logLevel;

		#region memory and strings

		public static void* @new(uint size)
		{
			byte* memory = (byte*)Marshal.AllocHGlobal((int)size);
			for (uint i = 0; i < size; i++) memory[i] = 0;
			return memory;
		}

		public static void delete(void* memory) { Marshal.FreeHGlobal((IntPtr)memory); }

		public static void* malloc(uint size) { return (void*)Marshal.AllocHGlobal((int)size); }

		public static void free(void* memory) { Marshal.FreeHGlobal((IntPtr)memory); }

		public static sbyte* String_c_str(String* s) { return s->str != null ? s->str : empty; }

		public static string toManagedString(sbyte* s) { return Marshal.PtrToStringAnsi((IntPtr)s); }

		static String copy(String s) { return String.From(toManagedString(String_c_str(&s))); }

		#endregion

		#region vectors

		public static Vector2d* Vector2d_ctor(Vector2d* v, float x, float y) { v->x = x; v->y = y; return v; }
		public static Vector2d* Vector2d_ctor(Vector2d* v, float n) { return Vector2d_ctor(v, n, n); }
		public static Vector2d* Vector2d_ctor(Vector2d* v) { return Vector2d_ctor(v, 0, 0); }
		public static float Vector2d_dot(Vector2d* a, Vector2d* b) { return a->x * b->x + a->y * b->y; }
		public static float Vector2d_squaredNorm(Vector2d* v) { return Vector2d_dot(v, v); }
		public static float Vector2d_norm(Vector2d* v) { return (float)Math.Sqrt(Vector2d_squaredNorm(v)); }
		public static bool Vector2d_isNull(Vector2d* v) { return v->x == 0 && v->y == 0; }

		public static Vector2di* Vector2di_ctor(Vector2di* v, int x, int y) { v->x = x; v->y = y; return v; }
		public static Vector2di* Vector2di_ctor(Vector2di* v, int n) { return Vector2di_ctor(v, n, n); }
		public static Vector2di* Vector2di_ctor(Vector2di* v) { return Vector2di_ctor(v, 0, 0); }
		public static bool Vector2di_isNull(Vector2di* v) { return v->x == 0 && v->y == 0; }

		public static Vector3d* Vector3d_ctor(Vector3d* v, float x, float y, float z) { v->x = x; v->y = y; v->z = z; return v; }
		public static Vector3d* Vector3d_ctor(Vector3d* v, float n) { return Vector3d_ctor(v, n, n, n); }
		public static Vector3d* Vector3d_ctor(Vector3d* v) { return Vector3d_ctor(v, 0, 0, 0); }
		public static void Vector3d_setZero(Vector3d* v) { Vector3d_ctor(v); }
		public static float Vector3d_dot(Vector3d* a, Vector3d* b) { return a->x * b->x + a->y * b->y + a->z * b->z; }
		public static float Vector3d_squaredNorm(Vector3d* v) { return Vector3d_dot(v, v); }
		public static float Vector3d_norm(Vector3d* v) { return (float)Math.Sqrt(Vector3d_squaredNorm(v)); }
		public static bool Vector3d_isNull(Vector3d* v) { return v->x == 0 && v->y == 0 && v->z == 0; }

		public static void Vector3d_normalize(Vector3d* v)
		{
			float norm = Vector3d_norm(v);
			if (norm > 0) Vector3d_ctor(v, v->x / norm, v->y / norm, v->z / norm);
		}

		public static Vector4d* Vector4d_ctor(Vector4d* v, float x, float y, float z, float w) { v->x = x; v->y = y; v->z = z; v->w = w; return v; }
		public static Vector4d* Vector4d_ctor(Vector4d* v) { return Vector4d_ctor(v, 0, 0, 0, 0); }
		public static void Vector4d_setZero(Vector4d* v) { Vector4d_ctor(v); }
		public static float Vector4d_dot(Vector4d* a, Vector4d* b) { return a->x * b->x + a->y * b->y + a->z * b->z + a->w * b->w; }
		public static float Vector4d_squaredNorm(Vector4d* v) { return Vector4d_dot(v, v); }
		public static float Vector4d_norm(Vector4d* v) { return (float)Math.Sqrt(Vector4d_squaredNorm(v)); }
		public static bool Vector4d_isNull(Vector4d* v) { return v->x == 0 && v->y == 0 && v->z == 0 && v->w == 0; }

		#endregion

		#region rotation

		/// <summary>Rotation about x, then y, then z (radians).</summary>
		public static Rotation* Rotation_ctor(Rotation* r, float x, float y, float z)
		{
			double cx = Math.Cos(x / 2), sx = Math.Sin(x / 2), cy = Math.Cos(y / 2), sy = Math.Sin(y / 2), cz = Math.Cos(z / 2), sz = Math.Sin(z / 2);
			Vector4d q = new Vector4d { x = (float)(sx * cy * cz - cx * sy * sz), y = (float)(cx * sy * cz + sx * cy * sz), z = (float)(cx * cy * sz - sx * sy * cz), w = (float)(cx * cy * cz + sx * sy * sz) };
			Rotation_setFromQuaternion(r, &q);
			return r;
		}

		public static Rotation* Rotation_ctor(Rotation* r, Vector3d* eulerAngle) { return Rotation_ctor(r, eulerAngle->x, eulerAngle->y, eulerAngle->z); }
		public static Rotation* Rotation_ctor(Rotation* r, Vector4d* quaternion) { Rotation_setFromQuaternion(r, quaternion); return r; }
		public static Rotation* Rotation_ctor(Rotation* r, float* rotationMatrix) { Rotation_setFromRotationMatrix(r, rotationMatrix); return r; }
		public static Rotation* Rotation_ctor(Rotation* r) { Rotation_setNoRotation(r); return r; }
		public static Rotation* Rotation_ctor(Rotation* r, Rotation* other) { *r = *other; return r; }
		public static void Rotation_assign(Rotation* r, Rotation* other) { *r = *other; }
		public static void Rotation_setNoRotation(Rotation* r) { Vector4d_ctor(&r->q, 0, 0, 0, 1); }
		public static Vector4d Rotation_getQuaternion(Rotation* r) { return r->q; }

		public static void Rotation_setFromQuaternion(Rotation* r, Vector4d* quaternion)
		{
			float norm = Vector4d_norm(quaternion);
			if (norm == 0) Rotation_setNoRotation(r);
			else Vector4d_ctor(&r->q, quaternion->x / norm, quaternion->y / norm, quaternion->z / norm, quaternion->w / norm);
		}

		public static bool Rotation_isEqual(Rotation* a, Rotation* b) { return Math.Abs(Vector4d_dot(&a->q, &b->q)) > 1 - 1e-5f; }

		/// <summary>Angle (radians) between two rotations.</summary>
		public static float Rotation_getAngleToRotation(Rotation* a, Rotation* b) { return (float)(2 * Math.Acos(Math.Min(1f, Math.Abs(Vector4d_dot(&a->q, &b->q))))); }

		// Matrices are column-major: element (row, column) of an n×n matrix is m[column * n + row].
		public static void Rotation_setFromRotationMatrix(Rotation* r, float* rotationMatrix) { setFromMatrix(r, rotationMatrix, 3); }
		public static void Rotation_setFromModelviewMatrix(Rotation* r, float* modelviewMatrix) { setFromMatrix(r, modelviewMatrix, 4); }
		public static void Rotation_getRotationMatrix(Rotation* r, float* rotationMatrix) { getMatrix(r, rotationMatrix, 3); }

		public static void Rotation_getRotationMatrix4x4(Rotation* r, float* rotationMatrix)
		{
			for (int i = 0; i < 16; i++) rotationMatrix[i] = i == 15 ? 1 : 0;
			getMatrix(r, rotationMatrix, 4);
		}

		static void getMatrix(Rotation* r, float* m, int n)
		{
			float x = r->q.x, y = r->q.y, z = r->q.z, w = r->q.w;
			m[0] = 1 - 2 * (y * y + z * z); m[n] = 2 * (x * y - z * w); m[2 * n] = 2 * (x * z + y * w);
			m[1] = 2 * (x * y + z * w); m[n + 1] = 1 - 2 * (x * x + z * z); m[2 * n + 1] = 2 * (y * z - x * w);
			m[2] = 2 * (x * z - y * w); m[n + 2] = 2 * (y * z + x * w); m[2 * n + 2] = 1 - 2 * (x * x + y * y);
		}

		static void setFromMatrix(Rotation* r, float* m, int n)
		{
			float r00 = m[0], r10 = m[1], r20 = m[2], r01 = m[n], r11 = m[n + 1], r21 = m[n + 2], r02 = m[2 * n], r12 = m[2 * n + 1], r22 = m[2 * n + 2];
			Vector4d q;
			float trace = r00 + r11 + r22, s;
			if (trace > 0)
			{
				s = (float)Math.Sqrt(trace + 1) * 2;
				Vector4d_ctor(&q, (r21 - r12) / s, (r02 - r20) / s, (r10 - r01) / s, s / 4);
			}
			else if (r00 > r11 && r00 > r22)
			{
				s = (float)Math.Sqrt(1 + r00 - r11 - r22) * 2;
				Vector4d_ctor(&q, s / 4, (r01 + r10) / s, (r02 + r20) / s, (r21 - r12) / s);
			}
			else if (r11 > r22)
			{
				s = (float)Math.Sqrt(1 + r11 - r00 - r22) * 2;
				Vector4d_ctor(&q, (r01 + r10) / s, s / 4, (r12 + r21) / s, (r02 - r20) / s);
			}
			else
			{
				s = (float)Math.Sqrt(1 + r22 - r00 - r11) * 2;
				Vector4d_ctor(&q, (r02 + r20) / s, (r12 + r21) / s, s / 4, (r10 - r01) / s);
			}
			Rotation_setFromQuaternion(r, &q);
		}

		#endregion

		#region tracking values and path

		public static TrackingValues* TrackingValues_ctor(TrackingValues* t)
		{
			t->state = ETRACKING_STATE.ETS_UNKNOWN;
			Vector3d_ctor(&t->translation);
			Rotation_setNoRotation(&t->rotation);
			return t;
		}

		public static TrackingValues* TrackingValues_ctor(TrackingValues* t, TrackingValues* other)
		{
			*t = *other;
			t->cosName = copy(other->cosName);
			return t;
		}

		public static void TrackingValues_dtor(TrackingValues* t) { t->cosName.free(); }

		public static bool TrackingValues_isTrackingState(TrackingValues* t)
		{
			return t->state == ETRACKING_STATE.ETS_FOUND || t->state == ETRACKING_STATE.ETS_TRACKING || t->state == ETRACKING_STATE.ETS_EXTRAPOLATED;
		}

		public static metaio.Path* Path_ctor(metaio.Path* p) { p->handle = 0; return p; }
		public static metaio.Path* Path_ctor(metaio.Path* p, metaio.Path* other) { return Path_ctor(p, text(other)); }
		public static void Path_dtor(metaio.Path* p) { Handles.Remove(p->handle); }
		public static bool Path_empty(metaio.Path* p) { return string.IsNullOrEmpty(text(p)); }

		internal static metaio.Path* Path_ctor(metaio.Path* p, string text) { p->handle = Handles.Add(text); return p; }
		internal static string text(metaio.Path* p) { return (string)Handles.Get(p->handle); }

		#endregion

		#region camera and bounding box

		public static Camera* Camera_ctor(Camera* c)
		{
			c->downsample = 1;
			c->friendlyName = String.From("");
			return c;
		}

		public static Camera* Camera_ctor(Camera* c, Camera* other)
		{
			*c = *other;
			c->friendlyName = copy(other->friendlyName);
			return c;
		}

		public static void Camera_dtor(Camera* c) { c->friendlyName.free(); }

		public static bool Camera_validateParameters(Camera* c)
		{
			return c->index >= 0 && c->resolution.x >= 0 && c->resolution.y >= 0 && c->fps.x >= 0 && c->fps.y >= 0
				&& c->downsample >= 1 && c->facing >= 0 && c->facing <= 2 && c->flip >= 0 && c->flip <= 3;
		}

		public static bool Camera_op_Equality(Camera* a, Camera* b)
		{
			return a->index == b->index && a->resolution.x == b->resolution.x && a->resolution.y == b->resolution.y
				&& a->fps.x == b->fps.x && a->fps.y == b->fps.y && a->downsample == b->downsample && a->yuvPipeline == b->yuvPipeline
				&& a->facing == b->facing && a->flip == b->flip && toManagedString(String_c_str(&a->friendlyName)) == toManagedString(String_c_str(&b->friendlyName));
		}

		/// <summary>OpenNI and Tango cameras (indices from their BASE_INDEX) give depth images.</summary>
		public static bool Camera_isDepthCamera(Camera* c) { return c->index >= 5000 && c->index < 7000; }

		public static BoundingBox* BoundingBox_ctor(BoundingBox* b) { return b; }

		#endregion

		#region image and byte buffer

		public static ImageStruct* ImageStruct_ctor(ImageStruct* image) { image->colorFormat = ECOLOR_FORMAT.ECF_UNKNOWN; return image; }

		public static ImageStruct* ImageStruct_ctor(ImageStruct* image, byte* buffer, int width, int height, ECOLOR_FORMAT colorFormat, bool originIsUpperLeft, double timestamp, int capturingContext, int stride)
		{
			*image = new ImageStruct { buffer = buffer, width = width, height = height, colorFormat = colorFormat, originIsUpperLeft = originIsUpperLeft, timestamp = timestamp, capturingContext = capturingContext, stride = stride };
			return image;
		}

		public static uint ImageStruct_getBufferSize(ImageStruct* image)
		{
			if (image->stride > 0) return (uint)(image->stride * image->height);
			int bits;
			switch (image->colorFormat)
			{
				case ECOLOR_FORMAT.ECF_RGB8: case ECOLOR_FORMAT.ECF_BGR8: bits = 24; break;
				case ECOLOR_FORMAT.ECF_RGBA8: case ECOLOR_FORMAT.ECF_BGRA8: case ECOLOR_FORMAT.ECF_UV32: bits = 32; break;
				case ECOLOR_FORMAT.ECF_YUY2: case ECOLOR_FORMAT.ECF_D16: bits = 16; break;
				case ECOLOR_FORMAT.ECF_YV12: case ECOLOR_FORMAT.ECF_NV21: case ECOLOR_FORMAT.ECF_NV12: bits = 12; break;
				case ECOLOR_FORMAT.ECF_GRAY8: case ECOLOR_FORMAT.ECF_FLIR8: bits = 8; break;
				default: bits = 0; break;
			}
			return (uint)(image->width * image->height * bits / 8);
		}

		/// <summary>Detaches the image from its pixels; whoever made the buffer frees it.</summary>
		public static void ImageStruct_release(ImageStruct* image) { image->buffer = null; }

		public static void ImageStruct_setRegionOfInterest(ImageStruct* image, int x1, int y1, int x2, int y2)
		{
			image->roiLeft = x1; image->roiUpper = y1; image->roiRight = x2; image->roiLower = y2;
			image->hasRegionOfInterest = true;
		}

		/// <summary>JPEG of the given quality (0-100); empty for formats other than RGB, BGR (with alpha) and grey.</summary>
		public static ByteBuffer* ImageStruct_compress(ImageStruct* image, uint quality)
		{
			ByteBuffer* result = ByteBuffer_ctor((ByteBuffer*)@new(8));
			int bytes, red, blue;
			switch (image->colorFormat)
			{
				case ECOLOR_FORMAT.ECF_RGB8: bytes = 3; red = 0; blue = 2; break;
				case ECOLOR_FORMAT.ECF_BGR8: bytes = 3; red = 2; blue = 0; break;
				case ECOLOR_FORMAT.ECF_RGBA8: bytes = 4; red = 0; blue = 2; break;
				case ECOLOR_FORMAT.ECF_BGRA8: bytes = 4; red = 2; blue = 0; break;
				case ECOLOR_FORMAT.ECF_GRAY8: bytes = 1; red = 0; blue = 0; break;
				default: return result;
			}
			if (image->buffer == null || image->width <= 0 || image->height <= 0) return result;
			int stride = image->stride > 0 ? image->stride : image->width * bytes;
			using (Bitmap bitmap = new Bitmap(image->width, image->height, PixelFormat.Format24bppRgb))
			using (MemoryStream jpeg = new MemoryStream())
			{
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, image->width, image->height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				for (int y = 0; y < image->height; y++)
					for (int x = 0; x < image->width; x++)
					{
						byte* src = image->buffer + y * stride + x * bytes, dst = (byte*)data.Scan0 + y * data.Stride + x * 3;
						dst[0] = src[blue];
						dst[1] = src[bytes == 1 ? 0 : 1];
						dst[2] = src[red];
					}
				bitmap.UnlockBits(data);
				if (!image->originIsUpperLeft) bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
				EncoderParameters parameters = new EncoderParameters(1);
				parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
				bitmap.Save(jpeg, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
				result->handle = Handles.Add(jpeg.ToArray());
				result->nSize = (int)jpeg.Length;
			}
			return result;
		}

		public static ByteBuffer* ByteBuffer_ctor(ByteBuffer* b) { return b; }

		public static void ByteBuffer_release(ByteBuffer* b)
		{
			if (b == null) return;
			Handles.Remove(b->handle);
			b->handle = 0;
			b->nSize = 0;
		}

		#endregion

		#region SDK

		/// <summary>
		/// The renderer settings are only recorded on the engine, and nothing is ever drawn into
		/// the window, unlike the SDK, which creates a renderer for it.
		/// </summary>
		public static metaio.IMetaioSDKWin32* createMetaioSDKWin32(int width, int height, metaio.ESCREEN_ROTATION screenRotation, metaio.ERENDER_SYSTEM renderSystem, HWND__* windowHandle)
		{
			metaio.IMetaioSDKWin32* sdk = createMetaioSDKWin32Headless();
			sdk->initializeRenderer(width, height, screenRotation, renderSystem, windowHandle);
			return sdk;
		}

		public static metaio.IMetaioSDKWin32* createMetaioSDKWin32Headless()
		{
			metaio.IMetaioSDKWin32* sdk = (metaio.IMetaioSDKWin32*)@new(4);
			sdk->handle = Handles.Add(new metaio.Engine());
			return sdk;
		}

		/// <summary>
		/// Only stores the level, and this stub writes no log, whereas the SDK uses the level to
		/// filter its log output.
		/// </summary>
		public static void setGlobalLogLevel(metaio.ELOG_LEVEL level) { logLevel = level; }

		/// <summary>Releases every SDK object still alive.</summary>
		public static void shutdownLibrary() { Handles.RemoveAll(o => o is metaio.Engine); }

		#endregion
	}
}
