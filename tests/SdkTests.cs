using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Path = NorroZo.Path;
using NorroZo;
using Xunit;

/// <summary>The SDK class and its callback, as a caller uses them, on the stand-in SDK engine.</summary>
public unsafe class SdkTests : IDisposable
{
	readonly IMetaioSDKWin32 sdk = new IMetaioSDKWin32();
	readonly IMetaioSDKCallback callback = new IMetaioSDKCallback();
	readonly List<ImageStruct> frames = new List<ImageStruct>();
	readonly List<string> errors = new List<string>();
	readonly List<InstantTrackingEventArgs> instant = new List<InstantTrackingEventArgs>();
	int ready;

	public SdkTests()
	{
		sdk.initializeRenderer(0, 0, ESCREEN_ROTATION.ESCREEN_ROTATION_0, ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0, IntPtr.Zero);
		sdk.registerCallback(callback);
		callback.SDKReady += (s, e) => ready++;
		callback.NewCameraFrame += (s, e) => frames.Add(e.cameraFrame);
		callback.Error += (s, e) => errors.Add(e.errorDescription);
		callback.InstantTracking += (s, e) => instant.Add(e);
	}

	public void Dispose()
	{
		sdk.Dispose();
	}

	/// <summary>A tracking file with the given coordinate systems.</summary>
	internal static string TrackingFile(string cosElements)
	{
		string file = System.IO.Path.GetTempFileName();
		File.WriteAllText(file, "<?xml version=\"1.0\"?><TrackingData><Connections>" + cosElements + "</Connections></TrackingData>");
		return file;
	}

	void frame()
	{
		sdk.requestCameraImage();
		sdk.render();
	}

	void startCamera()
	{
		sdk.startCamera(sdk.getCameraList()[0]);
	}

	[Fact]
	public void CameraFramesReachTheCallbackWithTheCamerasSize()
	{
		List<Camera> cameras = sdk.getCameraList();
		Assert.Equal(new[] { 0, 1 }, cameras.Select(c => c.index));
		Assert.All(cameras, c => Assert.Contains("Stand-in", c.friendlyName));
		cameras[1].resolution = new Vector2di(640, 480);
		cameras[1].downsample = 2;
		sdk.startCamera(cameras[1]);
		frame();
		sdk.render();
		frame();

		Assert.Equal(1, ready);
		Assert.Equal(2, frames.Count);
		Assert.Equal(new object[] { 320, 240, ECOLOR_FORMAT.ECF_RGB8 }, new object[] { frames[1].width, frames[1].height, frames[1].colorFormat });
		Assert.True(frames[1].timestamp > frames[0].timestamp);
		Assert.Equal(0, frames[1].buffer[320 * 240 * 3 - 1]);
		Assert.True(sdk.getCameraFrameRate() > 0);
		Assert.Equal("resolution 640x480, fps 0-0, downsample 2", sdk.getCameraParameters(ECAMERA_TYPE.ECT_TRACKING));

		sdk.stopCamera();
		cameras[0].index = 7;
		sdk.startCamera(cameras[0]);
		frame();
		Assert.Equal(2, frames.Count);
		Assert.Equal("", sdk.getCameraParameters(ECAMERA_TYPE.ECT_TRACKING));
		Assert.Equal(new[] { "Camera 7 is not available" }, errors);
	}

	[Fact]
	public void ATrackingFileComesBackAsTrackingValuesAndModelviewMatrices()
	{
		Assert.True(sdk.setTrackingConfiguration(TrackingFile(
			"<COS><Name>A</Name><TranslationOffset><X>1</X><Y>2</Y><Z>3</Z></TranslationOffset><RotationOffset><X>0</X><Y>0</Y><Z>1</Z><W>0</W></RotationOffset></COS>" +
			"<COS><Name>B</Name></COS>"), true));
		Assert.Empty(sdk.getTrackingValues(false));
		startCamera();
		frame();

		List<TrackingValues> values = sdk.getTrackingValues(false);
		Assert.Equal(new[] { 1, 2 }, values.Select(v => v.coordinateSystemID));
		Assert.Equal(new[] { "A", "B" }, values.Select(v => v.cosName));
		Assert.All(values, v => Assert.Equal(new object[] { ETRACKING_STATE.ETS_TRACKING, 1f, frames[0].timestamp }, new object[] { v.state, v.quality, v.timestampInSeconds }));
		Assert.Equal(new float[] { 1, 2, 3 }, new[] { values[0].translation.x, values[0].translation.y, values[0].translation.z });
		Vector4d q = values[0].rotation.getQuaternion();
		Assert.Equal(new float[] { 0, 0, 1, 0 }, new[] { q.x, q.y, q.z, q.w });

		float[] matrix = new float[16];
		fixed (float* m = matrix)
		{
			Assert.True(sdk.getTrackingValues(1, m, true, false));
			Assert.Equal(new float[] { -1, 0, 0, 0, 0, -1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 }, matrix);
			Assert.True(sdk.getTrackingValues(2, m, true, false));
			Assert.Equal(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }, matrix);
			Assert.False(sdk.getTrackingValues(3, m, true, false));
		}

		Assert.True(sdk.setTrackingConfiguration("<TrackingData><COS><Name>C</Name></COS></TrackingData>", false));
		frame();
		Assert.Equal("C", sdk.getTrackingValues(false).Single().cosName);
	}

	[Fact]
	public void AMissingFileOrOneThatIsNotTrackingXmlGivesFalseAndAnError()
	{
		string notXml = System.IO.Path.GetTempFileName(), otherXml = System.IO.Path.GetTempFileName();
		File.WriteAllText(notXml, "COS 1");
		File.WriteAllText(otherXml, "<Other><COS/></Other>");
		Assert.True(sdk.setTrackingConfiguration(TrackingFile("<COS><Name>A</Name></COS>"), true));
		foreach (string file in new[] { "/nonexistent/TrackingData.xml", notXml, otherXml })
			Assert.False(sdk.setTrackingConfiguration(file, true));
		startCamera();
		frame();

		Assert.Equal(3, errors.Count);
		Assert.All(errors, e => Assert.StartsWith("Failed to load tracking configuration", e));
		Assert.Equal("A", sdk.getTrackingValues(false).Single().cosName);
	}

	[Fact]
	public void SetImagePixelsComeBackInTheFrame()
	{
		byte[] pixels = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
		fixed (byte* p = pixels)
			sdk.setImage(new ImageStruct(p, 2, 2, ECOLOR_FORMAT.ECF_RGBA8, true, 4.5, 0u), false);
		pixels[0] = 99;
		frame();

		ImageStruct image = Assert.Single(frames);
		Assert.Equal(new object[] { 2, 2, ECOLOR_FORMAT.ECF_RGBA8, 4.5 }, new object[] { image.width, image.height, image.colorFormat, image.timestamp });
		Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), Enumerable.Range(0, 16).Select(i => image.buffer[i]));
	}

	[Fact]
	public void Instant2DGivesAnEventWhosePathLoads()
	{
		startCamera();
		sdk.startInstantTracking("INSTANT_2D", new Path(), true);
		frame();
		Assert.Empty(instant);

		sdk.startInstantTracking("INSTANT_2D", new Path(), false);
		frame();
		InstantTrackingEventArgs e = Assert.Single(instant);
		Assert.True(e.success);
		Assert.Empty(sdk.getTrackingValues(false));
		Assert.True(sdk.setTrackingConfiguration(e.path));
		frame();
		Assert.True(Assert.Single(sdk.getTrackingValues(false)).isTrackingState());
	}

	[Fact]
	public void Instant3DGivesTrackingValues()
	{
		startCamera();
		sdk.startInstantTracking("INSTANT_3D", new Path(), true);
		frame();
		TrackingValues values = Assert.Single(sdk.getTrackingValues(false));
		Assert.Equal(ETRACKING_STATE.ETS_TRACKING, values.state);
		Assert.Empty(instant);
	}

	float[] projection(bool rightHanded)
	{
		float[] matrix = new float[16];
		fixed (float* m = matrix) sdk.getProjectionMatrix(m, rightHanded, ECAMERA_TYPE.ECT_RENDERING_MONO);
		return matrix;
	}

	[Fact]
	public void TheProjectionFollowsResizeRenderer()
	{
		Assert.Equal(4f / 3, projection(true)[5] / projection(true)[0], 4);
		sdk.resizeRenderer(800, 400);
		Assert.Equal(2, projection(true)[5] / projection(true)[0], 4);
		Assert.Equal(new[] { -1f, 1f }, new[] { projection(true)[11], projection(false)[11] });
		Assert.Equal(projection(true)[10], -projection(false)[10]);
		sdk.resizeRenderer(0, 0);
		Camera camera = sdk.getCameraList()[0];
		camera.resolution = new Vector2di(300, 100);
		sdk.startCamera(camera);
		frame();
		Assert.Equal(3, projection(true)[5] / projection(true)[0], 4);
	}

	[Fact]
	public void PauseStopsFramesAndTrackingAndResumeRestartsThem()
	{
		sdk.setTrackingConfiguration(TrackingFile("<COS><Name>A</Name></COS>"), true);
		startCamera();
		frame();
		sdk.pause();
		frame();
		frame();
		Assert.Single(frames);
		Assert.Equal(frames[0].timestamp, sdk.getTrackingValues(false)[0].timestampInSeconds);
		sdk.resume();
		frame();
		Assert.Equal(2, frames.Count);
		Assert.Equal(frames[1].timestamp, sdk.getTrackingValues(false)[0].timestampInSeconds);
	}

	[Fact]
	public void ResetStartsTrackingOver()
	{
		sdk.setTrackingConfiguration(TrackingFile("<COS><Name>A</Name></COS>"), true);
		startCamera();
		Thread.Sleep(50);
		frame();
		double before = sdk.getTrackingValues(false)[0].timeElapsed;
		Assert.True(before >= 0.05);
		sdk.sensorCommand("reset", "");
		Assert.Empty(sdk.getTrackingValues(false));
		frame();
		Assert.True(sdk.getTrackingValues(false)[0].timeElapsed < before);
	}
}
