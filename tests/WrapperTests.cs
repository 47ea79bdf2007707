/*
 * Runs the wrapper's value types and helpers directly: vector arithmetic and norms, conversions
 * between rotation forms, tracking-state lookups, TrackingValues copies, ImageStruct buffer sizes
 * and JPEG compression, Camera validation, Path and BoundingBox. Each test builds values, calls
 * one family of methods and compares the results with hand-worked numbers. The assembly attribute
 * below makes every test class in the assembly run one at a time. This matters because NodeTests
 * swaps the process-wide Console.Out while it captures log output.
 */
using System;
using NorroZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The wrapper's own public calls, on the stand-in for the SDK's native side.</summary>
public unsafe class WrapperTests
{
	/// <summary>
	/// Flattens a vector into an array so Assert.Equal compares the components one by one.
	/// </summary>
	static float[] values(Vector2d v) { return new[] { v.x, v.y }; }
	static float[] values(Vector3d v) { return new[] { v.x, v.y, v.z }; }
	static float[] values(Vector4d v) { return new[] { v.x, v.y, v.z, v.w }; }

	[Fact]
	public void Vector2dArithmeticDotAndNorms()
	{
		Vector2d a = new Vector2d(3, 4), b = new Vector2d(1, 2);
		Assert.Equal(new float[] { 4, 6 }, values(a + b));
		Assert.Equal(new float[] { 2, 2 }, values(a - b));
		Assert.Equal(new float[] { 6, 8 }, values(a * 2));
		Assert.Equal(new float[] { 1.5f, 2 }, values(a / 2));
		// 3·1 + 4·2 = 11.
		Assert.Equal(11, a.dot(ref b));
		Assert.Equal(25, a.squaredNorm());
		Assert.Equal(5, a.norm());
		Assert.False(a.isNull());
		Assert.True(new Vector2d().isNull());
		// Vector2d(0) sets both components to 0, the same as the default constructor.
		Assert.True(new Vector2d(0).isNull());
		Assert.True(a == new Vector2d(3, 4) && !(a != new Vector2d(3, 4)));
		// The comparison operators take null on either side.
		Assert.True(a != b && a != null && (Vector2d)null == null);
	}

	[Fact]
	public void Vector2diNullTestAndEquality()
	{
		Assert.True(new Vector2di(0, 1) == new Vector2di(0, 1) && new Vector2di(0, 1) != new Vector2di(1, 0));
		Assert.False(new Vector2di(0, 1) == null);
		Assert.True(new Vector2di(0).isNull());
		Assert.False(new Vector2di(0, 1).isNull());
		Assert.Equal(7, new Vector2di(7).y);
	}

	[Fact]
	public void Vector3dArithmeticDotNormsAndNormalize()
	{
		Vector3d a = new Vector3d(2, 3, 6), b = new Vector3d(1, 3, 2);
		Assert.Equal(new float[] { 3, 6, 8 }, values(a + b));
		Assert.Equal(new float[] { 1, 0, 4 }, values(a - b));
		// Multiplication and division work component by component: 2·1, 3·3, 6·2 and 2/1, 3/3,
		// 6/2.
		Assert.Equal(new float[] { 2, 9, 12 }, values(a * b));
		Assert.Equal(new float[] { 2, 1, 3 }, values(a / b));
		// 2·1 + 3·3 + 6·2 = 23, and a's norm is √(4 + 9 + 36) = 7.
		Assert.Equal(23, a.dot(ref b));
		Assert.Equal(49, a.squaredNorm());
		Assert.Equal(7, a.norm());
		Assert.True(Vector3d.op_Equality(a, new Vector3d(2, 3, 6)));
		Assert.False(Vector3d.op_Equality(a, b));
		Assert.Equal(new float[] { 2f / 7, 3f / 7, 6f / 7 }, values(a.normalize()));
		// normalize also changes a itself, since a's norm is now 1.
		Assert.Equal(1, a.norm(), 5);
		Vector3d zero = new Vector3d(0);
		// A zero vector normalizes to zeros rather than dividing by its zero norm.
		Assert.Equal(new float[] { 0, 0, 0 }, values(zero.normalize()));
		Assert.True(zero.isNull());
		b.setZero();
		Assert.True(b.isNull());
	}

	[Fact]
	public void Vector4dArithmeticDotAndNorms()
	{
		Vector4d a = new Vector4d(1, 2, 3, 4), b = new Vector4d(2);
		Assert.Equal(new float[] { 3, 4, 5, 6 }, values(a + b));
		Assert.Equal(new float[] { -1, 0, 1, 2 }, values(a - b));
		Assert.Equal(new float[] { 2, 4, 6, 8 }, values(a * b));
		Assert.Equal(new float[] { 0.5f, 1, 1.5f, 2 }, values(a / b));
		// 1·2 + 2·2 + 3·2 + 4·2 = 20, and the squared norm is 1 + 4 + 9 + 16 = 30.
		Assert.Equal(20, a.dot(ref b));
		Assert.Equal(30, a.squaredNorm());
		Assert.Equal((float)Math.Sqrt(30), a.norm());
		Assert.False(a.isNull());
		a.setZero();
		Assert.True(a.isNull());
		Assert.True(new Vector4d().isNull());
	}

	[Fact]
	public void RotationBetweenEulerAnglesQuaternionsAndMatrices()
	{
		// about x, then about z: the x axis turns to y, y to z, z to x
		Rotation euler = new Rotation((float)Math.PI / 2, 0, (float)Math.PI / 2);
		float[] matrix = new float[9];
		fixed (float* m = matrix) euler.getRotationMatrix(m);
		Assert.Equal(new float[] { 0, 1, 0, 0, 0, 1, 1, 0, 0 }, Array.ConvertAll(matrix, v => (float)Math.Round(v, 5)));
		// The quaternion of these two quarter turns has every component 0.5.
		Assert.Equal(new float[] { 0.5f, 0.5f, 0.5f, 0.5f }, Array.ConvertAll(values(euler.getQuaternion()), v => (float)Math.Round(v, 5)));

		Vector3d angles = new Vector3d((float)Math.PI / 2, 0, (float)Math.PI / 2);
		// (1, 1, 1, 1) isn't a unit quaternion. The Rotation built from it still equals euler, so
		// it becomes (0.5, 0.5, 0.5, 0.5) once scaled to length 1.
		Vector4d quaternion = new Vector4d(1);
		Rotation fromMatrix;
		fixed (float* m = matrix) fromMatrix = new Rotation(m);
		foreach (Rotation r in new[] { new Rotation(ref angles), new Rotation(ref quaternion), fromMatrix })
			Assert.True(r.isEqual(ref euler));

		float[] modelview = new float[16];
		fixed (float* m = modelview) euler.getRotationMatrix4x4(m);
		// In the 4×4 form, the fourth column and last row hold zeros, with 1 in the corner.
		Assert.Equal(new float[] { 0, 0, 0, 1 }, new[] { modelview[3], modelview[12], modelview[14], modelview[15] });
		// A translation is written into the modelview matrix. setFromModelviewMatrix is still
		// expected to yield euler, so only the rotation part is read.
		modelview[12] = 5;
		Rotation none = new Rotation();
		// The identity's angle to euler is 2·acos(w) = 2·acos(0.5) = 2π/3.
		Assert.Equal((float)(2 * Math.PI / 3), none.getAngleToRotation(ref euler), 4);
		fixed (float* m = modelview) none.setFromModelviewMatrix(m);
		Assert.True(none.isEqual(ref euler));
		none.setNoRotation();
		Assert.False(none.isEqual(ref euler));
		none.setFromQuaternion(ref quaternion);
		Assert.Equal(0, none.getAngleToRotation(ref euler), 3);
	}

	[Fact]
	public void TrackingStateConversions()
	{
		bool valid = false;
		// 3 is the position of ETS_LOST in the enum.
		Assert.Equal(ETRACKING_STATE.ETS_LOST, TrackingState.intToTrackingState(3, ref valid));
		Assert.True(valid);
		// 42 has no state, so the result falls back to ETS_UNKNOWN and valid is set to false.
		Assert.Equal(ETRACKING_STATE.ETS_UNKNOWN, TrackingState.intToTrackingState(42, ref valid));
		Assert.False(valid);
		Assert.Equal(ETRACKING_STATE.ETS_FOUND, TrackingState.stringToTrackingState("ETS_FOUND", ref valid));
		Assert.True(valid);
		Assert.Equal(ETRACKING_STATE.ETS_UNKNOWN, TrackingState.stringToTrackingState("ETS_NORMAL", ref valid));
		Assert.False(valid);
		Assert.Equal("ETS_INITIALIZATION_FAILED", TrackingState.trackingStateToString(ETRACKING_STATE.ETS_INITIALIZATION_FAILED));
	}

	[Fact]
	public void TrackingValuesFieldsAndTrackingState()
	{
		TrackingValues original = new TrackingValues();
		Assert.Equal(ETRACKING_STATE.ETS_UNKNOWN, original.state);
		Assert.False(original.isTrackingState());
		Rotation rotation = new Rotation(0, 0, 1);
		original.state = ETRACKING_STATE.ETS_EXTRAPOLATED;
		original.rotation = rotation;
		original.quality = 0.5f;
		original.timeElapsed = 1.5;
		original.trackingTimeMs = 2.5;
		original.timestampInSeconds = 3.5;
		original.coordinateSystemID = 7;

		// The copy is taken from the native value before original is disposed, and every field
		// asserted below still reads back on the copy.
		TrackingValues copy = new TrackingValues(original.trackingValues);
		original.Dispose();
		Assert.Equal(ETRACKING_STATE.ETS_EXTRAPOLATED, copy.state);
		Assert.True(copy.isTrackingState());
		Assert.True(copy.rotation.isEqual(ref rotation));
		Assert.Equal(new float[] { 0, 0, 0 }, values(copy.translation));
		Assert.Equal(new double[] { 0.5, 1.5, 2.5, 3.5, 7 }, new double[] { copy.quality, copy.timeElapsed, copy.trackingTimeMs, copy.timestampInSeconds, copy.coordinateSystemID });
		Assert.Equal("", copy.cosName);

		foreach (ETRACKING_STATE state in Enum.GetValues(typeof(ETRACKING_STATE)))
		{
			copy.state = state;
			// Only ETS_FOUND, ETS_TRACKING and ETS_EXTRAPOLATED count as tracking, in the instance
			// and static forms alike.
			bool tracking = state == ETRACKING_STATE.ETS_FOUND || state == ETRACKING_STATE.ETS_TRACKING || state == ETRACKING_STATE.ETS_EXTRAPOLATED;
			Assert.Equal(tracking, copy.isTrackingState());
			Assert.Equal(tracking, TrackingValues.isTrackingState(state));
		}
	}

	[Fact]
	public void ImageStructOverABuffer()
	{
		byte[] pixels = new byte[4 * 2 * 3];
		fixed (byte* p = pixels)
		{
			ImageStruct image = new ImageStruct(p, 4, 2, ECOLOR_FORMAT.ECF_RGB8, true, 1.25, 0u);
			Assert.True(image.buffer == p);
			Assert.Equal(new object[] { 4, 2, ECOLOR_FORMAT.ECF_RGB8, true, 1.25, false }, new object[] { image.width, image.height, image.colorFormat, image.originIsUpperLeft, image.timestamp, image.hasRegionOfInterest });
			// 4 × 2 × 3 bytes per RGB8 pixel = 24.
			Assert.Equal(24u, image.getBufferSize());
			image.setRegionOfInterest(1, 0, 3, 2);
			Assert.True(image.hasRegionOfInterest);
			Assert.Equal(new[] { 1, 0, 3, 2 }, new[] { image.roiLeft, image.roiUpper, image.roiRight, image.roiLower });
			image.stride = 16;
			// With a stride of 16 bytes per row, the size is 16 × 2 rows = 32.
			Assert.Equal(32u, image.getBufferSize());
			image.colorFormat = ECOLOR_FORMAT.ECF_NV12;
			image.stride = 0;
			// Stride 0 falls back to the width. NV12 takes 1.5 bytes per pixel, so 4 × 2 × 1.5 =
			// 12.
			Assert.Equal(12u, image.getBufferSize());
		}
	}

	[Fact]
	public void ImageStructCompressesToJpegOfTheGivenQuality()
	{
		byte[] pixels = new byte[64 * 64 * 4];
		// A fixed seed keeps the random pixels the same on every run, so JPEG sizes stay
		// comparable.
		new Random(1).NextBytes(pixels);
		fixed (byte* p = pixels)
		{
			foreach (ECOLOR_FORMAT format in new[] { ECOLOR_FORMAT.ECF_RGB8, ECOLOR_FORMAT.ECF_BGRA8, ECOLOR_FORMAT.ECF_GRAY8 })
			{
				ImageStruct image = new ImageStruct(p, 64, 64, format, false, 0, 0u);
				int low = image.compress(5).length, high = image.compress(95).length;
				// Each format must compress to a non-empty JPEG, larger at quality 95 than at 5.
				Assert.True(low > 0 && high > low, format + ": " + low + ", " + high);
			}
			// YUY2 isn't compressed, and the result has length 0.
			Assert.Equal(0, new ImageStruct(p, 64, 64, ECOLOR_FORMAT.ECF_YUY2, true, 0, 0u).compress(90).length);
			ByteBuffer jpeg = new ImageStruct(p, 64, 64, ECOLOR_FORMAT.ECF_RGB8, true, 0, 0u).compress(90);
			int length = jpeg.length;
			jpeg.Dispose();
			// Dispose leaves length as it was, while release sets it to 0.
			Assert.Equal(length, jpeg.length);
			jpeg.release();
			Assert.Equal(0, jpeg.length);
		}
	}

	[Fact]
	public void CameraCopyValidationEqualityAndDepth()
	{
		Camera camera = new Camera();
		// A default Camera passes validation.
		Assert.True(camera.validateParameters());
		camera.index = 1;
		camera.resolution = new Vector2di(640, 480);
		camera.fps = new Vector2d(30, 0);
		camera.downsample = 2;
		Camera copy = new Camera(camera.camera);
		Assert.True(copy.op_Equality(camera));
		Assert.Equal(new[] { 1, 640, 480, 30, 2 }, new[] { copy.index, copy.resolution.x, copy.resolution.y, (int)copy.fps.x, copy.downsample });
		copy.flip = Camera.FLIP_BOTH;
		// Changing flip alone makes the copy unequal, so equality covers flip.
		Assert.False(copy.op_Equality(camera));

		// Each action puts one field out of range: downsample 0, a negative index, width or fps,
		// facing 3 or flip 4.
		foreach (Action<Camera> wrong in new Action<Camera>[] { c => c.downsample = 0, c => c.index = -1, c => c.resolution = new Vector2di(-1, 480), c => c.fps = new Vector2d(-1, 0), c => c.facing = 3, c => c.flip = 4 })
		{
			Camera bad = new Camera(camera.camera);
			wrong(bad);
			Assert.False(bad.validateParameters());
		}

		foreach (int index in new[] { 0, Camera.BASE_INDEX_OPENNI, Camera.BASE_INDEX_TANGOPGM, Camera.BASE_INDEX_OPTRISPI })
		{
			camera.index = index;
			// Only the OPENNI and TANGOPGM base indices count as depth cameras; index 0 and
			// OPTRISPI do not.
			Assert.Equal(index == Camera.BASE_INDEX_OPENNI || index == Camera.BASE_INDEX_TANGOPGM, camera.isDepthCamera());
		}
	}

	[Fact]
	public void PathEmptyAndBoundingBox()
	{
		// A Path built with no native path is empty.
		Assert.True(new Path().empty());
		metaio.Path native;
		// Module1.Path_ctor fills the native path in place, and the wrapper built on it is then
		// not empty.
		Module1.Path_ctor(&native, "TrackingData.xml");
		Assert.False(new Path(&native).empty());

		BoundingBox box = new BoundingBox();
		box.min = new Vector3d(-1, -2, -3);
		box.max = new Vector3d(1, 2, 3);
		// The min and max corners read back exactly as they were set.
		Assert.Equal(new float[] { -1, -2, -3, 1, 2, 3 }, new[] { box.min.x, box.min.y, box.min.z, box.max.x, box.max.y, box.max.z });
	}
}
