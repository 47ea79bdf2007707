/*
 * Covers the SDK wrapper and its event-raising callback the way a caller uses them. TrackingFile
 * writes a temporary tracking configuration that NodeTests also uses, and the single test starts a
 * camera, loads a configuration, renders two frames and checks what reaches the callback and
 * getTrackingValues.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorroZo;
using Xunit;

/// <summary>The SDK class and its callback, as a caller uses them, on the stand-in SDK engine.</summary>
public unsafe class SdkTests
{
	/// <summary>A tracking file with the given coordinate systems.</summary>
	internal static string TrackingFile(string cosElements)
	{
		// GetTempFileName creates a new empty file, which the XML then overwrites.
		string file = System.IO.Path.GetTempFileName();
		File.WriteAllText(file, "<?xml version=\"1.0\"?><TrackingData><Connections>" + cosElements + "</Connections></TrackingData>");
		return file;
	}

	[Fact]
	public void CameraFramesTrackingValuesAndErrorsReachTheCaller()
	{
		IMetaioSDKWin32 sdk = new IMetaioSDKWin32();
		IMetaioSDKCallback callback = new IMetaioSDKCallback();
		List<ImageStruct> frames = new List<ImageStruct>();
		List<string> errors = new List<string>();
		int ready = 0;
		sdk.initializeRenderer(0, 0, ESCREEN_ROTATION.ESCREEN_ROTATION_0, ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0, System.IntPtr.Zero);
		sdk.registerCallback(callback);
		callback.SDKReady += (s, e) => ready++;
		callback.NewCameraFrame += (s, e) => frames.Add(e.cameraFrame);
		callback.Error += (s, e) => errors.Add(e.errorDescription);

		List<Camera> cameras = sdk.getCameraList();
		Assert.Equal(new[] { 0, 1 }, cameras.Select(c => c.index));
		Assert.All(cameras, c => Assert.Contains("Stand-in", c.friendlyName));
		// The requested 640×480 camera still yields 320×240 RGB8 frames in the asserts below.
		cameras[1].resolution = new Vector2di(640, 480);
		cameras[1].downsample = 2;
		sdk.startCamera(cameras[1]);
		Assert.True(sdk.setTrackingConfiguration(TrackingFile(
			"<COS><Name>A</Name><TranslationOffset><X>1</X><Y>2</Y><Z>3</Z></TranslationOffset><RotationOffset><X>0</X><Y>0</Y><Z>1</Z><W>0</W></RotationOffset></COS>" +
			"<COS><Name>B</Name></COS>"), true));
		// A path that can't be loaded returns false and raises exactly one Error event, whose text
		// starts as the assert checks.
		Assert.False(sdk.setTrackingConfiguration("/nonexistent/TrackingData.xml", true));
		sdk.requestCameraImage();
		sdk.render();
		sdk.requestCameraImage();
		sdk.render();

		// SDKReady fires once, even though render runs twice.
		Assert.Equal(1, ready);
		Assert.Equal(2, frames.Count);
		Assert.Equal(new object[] { 320, 240, ECOLOR_FORMAT.ECF_RGB8 }, new object[] { frames[1].width, frames[1].height, frames[1].colorFormat });
		Assert.True(frames[1].timestamp > frames[0].timestamp);
		// Index 320×240×3 − 1 = 230399 is the last byte of an RGB8 frame of that size.
		Assert.Equal(0, frames[1].buffer[320 * 240 * 3 - 1]);
		Assert.StartsWith("Failed to load tracking configuration", Assert.Single(errors));

		List<TrackingValues> values = sdk.getTrackingValues(false);
		Assert.Equal(new[] { 1, 2 }, values.Select(v => v.coordinateSystemID));
		Assert.Equal(new[] { "A", "B" }, values.Select(v => v.cosName));
		Assert.All(values, v => Assert.Equal(new object[] { ETRACKING_STATE.ETS_TRACKING, 1f, frames[1].timestamp }, new object[] { v.state, v.quality, v.timestampInSeconds }));
		Assert.Equal(new float[] { 1, 2, 3 }, new[] { values[0].translation.x, values[0].translation.y, values[0].translation.z });
		Vector4d q = values[0].rotation.getQuaternion();
		Assert.Equal(new float[] { 0, 0, 1, 0 }, new[] { q.x, q.y, q.z, q.w });
		float[] matrix = new float[16];
		fixed (float* m = matrix) Assert.True(sdk.getTrackingValues(1, m, true, false));
		// Quaternion (0, 0, 1, 0) is a half turn about z, so the diagonal is −1, −1, 1, and the
		// offset (1, 2, 3) fills the last row.
		Assert.Equal(new float[] { -1, 0, 0, 0, 0, -1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 }, matrix);
		sdk.Dispose();
	}
}
