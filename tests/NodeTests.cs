/*
 * Runs the vvvv plugin nodes through a Host object the way vvvv runs them. Each test creates
 * nodes, sets input pins, connects Source pins and calls Frame, then reads output slices. Helpers
 * at the top read a node's private SDK engine by reflection, capture console logging, build frames
 * through the SDK callback and wire a Metaio node to a source. VideoIn and AsSource produce the
 * Source objects that Metaio and InstantTracking consume, while TrackingValues and Image split
 * their inputs into pins. Several asserts depend on how many Frame calls have run, so adding or
 * removing one changes what the outputs hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NorroZo;
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.Hosting;
using VVVV.Nodes.Metaio;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Utils.VMath;
using Xunit;

/// <summary>The nodes, run by the vvvv host stand-in as vvvv runs them, on the stand-in SDK engine.</summary>
public unsafe class NodeTests
{
	/// <summary>
	/// xUnit builds a new NodeTests for each test, so each test gets a fresh host and a fresh
	/// temporary tracking file.
	/// </summary>
	readonly Host host = new Host();
	/// <summary>
	/// Two coordinate systems: A with a translation offset of (1, 2, 3), and B with none. The tests
	/// expect them as IDs 1 and 2, names "A" and "B", and translations (1, 2, 3) and (0, 0, 0).
	/// </summary>
	readonly string trackingFile = SdkTests.TrackingFile(
		"<COS><Name>A</Name><TranslationOffset><X>1</X><Y>2</Y><Z>3</Z></TranslationOffset></COS><COS><Name>B</Name></COS>");

	static metaio.Engine engineOf(object node)
	{
		// Reads the node's private metaioSDK field by reflection and follows its native pointer to
		// the engine, so tests can check state that no pin exposes, such as cameraRunning, paused
		// or the window size.
		return ((IMetaioSDKWin32)node.GetType().GetField("metaioSDK", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node)).m_pMetaioSDK->engine;
	}

	/// <summary>What the nodes log while the action runs.</summary>
	static string log(Action action)
	{
		// Console.Out is swapped for a StringWriter, so the text comes from whatever the nodes
		// write to the console during the action.
		TextWriter console = Console.Out;
		StringWriter lines = new StringWriter();
		Console.SetOut(lines);
		// The finally block puts the console back even when the action throws, so a failing test
		// leaves later output alone.
		try { action(); }
		finally { Console.SetOut(console); }
		return lines.ToString();
	}

	/// <summary>A frame as the SDK hands it to its callback.</summary>
	static ImageStruct frameOf(byte[] pixels, int width, int height, ECOLOR_FORMAT format)
	{
		// A separate SDK, not one owned by a node, so the frame reaches no node until a test sets
		// it on an Image pin.
		IMetaioSDKWin32 sdk = new IMetaioSDKWin32();
		IMetaioSDKCallback callback = new IMetaioSDKCallback();
		// Stays null if render raises no NewCameraFrame, so a caller then receives null.
		ImageStruct frame = null;
		callback.NewCameraFrame += (s, e) => frame = e.cameraFrame;
		sdk.registerCallback(callback);
		// The image is set while the pixel array is pinned. The frame itself arrives only through
		// the callback, when render runs after requestCameraImage.
		fixed (byte* p = pixels) sdk.setImage(new ImageStruct(p, width, height, format, true, 0, 0u), false);
		sdk.requestCameraImage();
		sdk.render();
		return frame;
	}

	T[] slices<T>(object node, string output)
	{
		Pin<T> pin = host.Output<T>(node, output);
		// Copies every slice of the output pin into an array, so a pin with zero slices yields an
		// empty array.
		return Enumerable.Range(0, pin.SliceCount).Select(i => pin[i]).ToArray();
	}

	MetaioNode metaioOn(object source, string file)
	{
		MetaioNode metaio = host.Create<MetaioNode>();
		// Enabled starts as true here, so the node tracks as soon as a frame runs. Tests that
		// check pausing set it to false afterwards.
		host.Input<string>(metaio, "Tracking File")[0] = file;
		host.Input<bool>(metaio, "Enabled")[0] = true;
		host.Connect(source, "Source", metaio, "Source");
		return metaio;
	}

	[Fact]
	public void VideoInListsTheSdksCamerasAndItsSourceFollowsTheInputs()
	{
		VideoInNode videoIn = host.Create<VideoInNode>();
		EnumEntry[] drivers = EnumManager.GetEntries("DriverEnum");
		// The Driver enum's entries are expected to be the SDK's camera friendly names, in the
		// same order as getCameraList returns them.
		Assert.Equal(new IMetaioSDKWin32().getCameraList().Select(c => c.friendlyName), drivers.Select(d => d.Name));
		// Choosing the second driver selects camera index 1, which the assert below reads back
		// together with the 640×480 size, 30 fps and downsample 2.
		host.Input<EnumEntry>(videoIn, "Driver")[0] = drivers[1];
		host.Input<int>(videoIn, "Width")[0] = 640;
		host.Input<int>(videoIn, "Height")[0] = 480;
		host.Input<int>(videoIn, "fps")[0] = 30;
		host.Input<int>(videoIn, "downsample")[0] = 2;
		host.Frame();

		Source source = host.Output<Source>(videoIn, "Source")[0];
		Assert.Equal(SourceType.Camera, source.type);
		Assert.Equal(new[] { 1, 640, 480, 30, 2 }, new[] { source.camera.index, source.camera.resolution.x, source.camera.resolution.y, (int)source.camera.fps.x, source.camera.downsample });
		host.Input<int>(videoIn, "Width")[0] = 800;
		// Width changes while Property Page is set. The assert reads the old source reference, so
		// the node is expected to update that same Source in place.
		host.Input<bool>(videoIn, "Property Page")[0] = true;
		host.Frame();
		Assert.Equal(800, source.camera.resolution.x);
		host.Input<EnumEntry>(videoIn, "Driver")[0] = drivers[0];
		host.Frame();
		// Changing the driver is expected to give a new Source, so the reference is taken again
		// from the pin.
		Assert.Equal(0, (source = host.Output<Source>(videoIn, "Source")[0]).camera.index);

		MetaioNode metaio = metaioOn(videoIn, trackingFile);
		host.Frame();
		host.Disconnect(videoIn, "Source", metaio, "Source");
		host.Frame();
		// After a Metaio node has been connected and then disconnected, the pin is expected to
		// hold a different Source object.
		Assert.NotSame(source, host.Output<Source>(videoIn, "Source")[0]);

		VideoInNode noCamera = host.Create<VideoInNode>();
		((List<Camera>)typeof(VideoInNode).GetField("cameras", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(noCamera)).Clear();
		host.Frame();
		Assert.Null(host.Output<Source>(noCamera, "Source")[0]);
	}

	[Fact]
	public void AsSourceTurnsAnArgbStreamIntoAStreamSourceForMetaio()
	{
		AsSourceNode asSource = host.Create<AsSourceNode>();
		host.Input<int>(asSource, "Width")[0] = 2;
		host.Input<int>(asSource, "Height")[0] = 1;
		MemoryStream written = new MemoryStream();
		// Two pixels in ARGB byte order: A=255 R=10 G=20 B=30, then A=128 R=40 G=50 B=60.
		written.Write(new byte[] { 255, 10, 20, 30, 128, 40, 50, 60 }, 0, 8);
		host.Input<Stream>(asSource, "Input")[0] = written;
		host.Frame();
		// With nothing connected to it, AsSource is expected to output no source.
		Assert.Null(host.Output<Source>(asSource, "Source")[0]);

		MetaioNode metaio = metaioOn(asSource, trackingFile);
		// The real time before and after the frame bounds the timestamp the source gives its
		// image.
		double before = host.RealTime;
		host.Frame();
		Source source = host.Output<Source>(asSource, "Source")[0];
		Assert.Equal(SourceType.Stream, source.type);
		Assert.InRange(source.imageStruct.timestamp, before, host.RealTime);
		ImageStruct image = host.Output<ImageStruct>(metaio, "Image")[0];
		Assert.Equal(new object[] { 2, 1, ECOLOR_FORMAT.ECF_RGBA8 }, new object[] { image.width, image.height, image.colorFormat });
		// The ARGB bytes come back as RGBA: 255,10,20,30 becomes 10,20,30,255, and 128,40,50,60
		// becomes 40,50,60,128.
		Assert.Equal(new byte[] { 10, 20, 30, 255, 40, 50, 60, 128 }, Enumerable.Range(0, 8).Select(i => image.buffer[i]));
		Assert.Equal(new[] { 1, 2 }, slices<int>(metaio, "ID"));

		ImageStruct disposed = source.imageStruct;
		host.Disconnect(asSource, "Source", metaio, "Source");
		host.Input<Stream>(asSource, "Input")[0] = new MemoryStream(new byte[8]);
		host.Frame();
		// On disconnect the old Source keeps the same ImageStruct object, but that object's native
		// image is released (null).
		Assert.Same(disposed, source.imageStruct);
		Assert.True(disposed.imageStruct == null);
		host.Connect(asSource, "Source", metaio, "Source");
		host.Frame();
		Assert.NotSame(source, source = host.Output<Source>(asSource, "Source")[0]);
		Assert.Equal(SourceType.Stream, source.type);
		Assert.NotNull(source.imageStruct);

		// Twelve bytes don't match 2×1×4 = 8, and the source's image is then expected to be null.
		host.Input<Stream>(asSource, "Input")[0] = new MemoryStream(new byte[12]);
		host.Frame();
		Assert.Null(source.imageStruct);
	}

	[Fact]
	public void TrackingValuesSplitsEachTrackingValue()
	{
		TrackingValuesNode node = host.Create<TrackingValuesNode>();
		host.Frame();
		// With no input slices, every output pin is expected to have zero slices, not a default
		// slice.
		Assert.All(host.Outputs(node), pin => Assert.Equal(0, pin.Value.SliceCount));

		IMetaioSDKWin32 sdk = new IMetaioSDKWin32();
		sdk.setTrackingConfiguration(trackingFile, true);
		// A null buffer with timestamp 2.5 is enough for render to produce tracking values, and
		// both values carry that 2.5 as their timestamp.
		sdk.setImage(new ImageStruct(null, 4, 4, ECOLOR_FORMAT.ECF_RGB8, true, 2.5, 0u), false);
		sdk.render();
		List<TrackingValues> values = sdk.getTrackingValues(false);
		values[1].state = ETRACKING_STATE.ETS_LOST;
		// Euler angles (0, 0, π) are a half turn about z, which the Quaternion output must give as
		// (0, 0, 1, 0) after rounding away float error.
		values[1].rotation = new Rotation(0, 0, (float)Math.PI);
		Pin<TrackingValues> input = host.Input<TrackingValues>(node, "Tracking Values");
		input.SliceCount = 2;
		input[0] = values[0];
		input[1] = values[1];
		host.Frame();

		Assert.Equal(new[] { "ETS_TRACKING", "ETS_LOST" }, slices<string>(node, "State"));
		Assert.Equal(new[] { "(1, 2, 3)", "(0, 0, 0)" }, slices<Vector3D>(node, "Translate").Select(v => v.ToString()));
		Vector4D[] quaternions = slices<Vector4D>(node, "Quaternion");
		Assert.Equal(new Vector4D(0, 0, 0, 1), quaternions[0]);
		Assert.Equal(new double[] { 0, 0, 1, 0 }, new[] { quaternions[1].x, quaternions[1].y, quaternions[1].z, quaternions[1].w }.Select(v => Math.Round(v, 6)));
		Assert.Equal(new[] { 1f, 1f }, slices<float>(node, "Quality"));
		Assert.Equal(values.Select(v => v.timeElapsed), slices<double>(node, "TimeElapsed"));
		Assert.Equal(values.Select(v => v.trackingTimeMs), slices<double>(node, "TrackingTime"));
		Assert.Equal(new[] { 2.5, 2.5 }, slices<double>(node, "Timestamp"));
		Assert.Equal(new[] { 1, 2 }, slices<int>(node, "ID"));
		Assert.Equal(new[] { "A", "B" }, slices<string>(node, "Name"));
		// Tracking is true for ETS_TRACKING and false for the ETS_LOST state set above.
		Assert.Equal(new[] { true, false }, slices<bool>(node, "Tracking"));
	}

	[Fact]
	public void ImageTurnsCameraAndStreamImagesIntoTextures()
	{
		ImageNode node = host.Create<ImageNode>(), empty = host.Create<ImageNode>();
		// A node whose Image input has zero slices still outputs one Width slice of 0, as the
		// assert below checks.
		host.Input<ImageStruct>(empty, "Image").SliceCount = 0;
		host.Frame();
		Assert.Equal(new object[] { 0, 0, false, new Vector4D(0) }, new object[] { slices<int>(node, "Width")[0], slices<int>(node, "Height")[0], slices<bool>(node, "HasROI")[0], slices<Vector4D>(node, "ROI")[0] });
		Assert.Equal(0, slices<int>(empty, "Width")[0]);

		ImageStruct stream = frameOf(new byte[] { 10, 20, 30, 255, 40, 50, 60, 128 }, 2, 1, ECOLOR_FORMAT.ECF_RGBA8);
		stream.setRegionOfInterest(0, 0, 1, 1);
		host.Input<ImageStruct>(node, "Image")[0] = stream;
		host.Frame();
		Texture texture = slices<TextureResource<ImageNode.Info>>(node, "Texture Out")[0].GetTexture(host.Device);
		// Each RGBA pixel packs into ARGB: 10,20,30,255 gives 0xFF0A141E, and 40,50,60,128 gives
		// 0x8028323C.
		Assert.Equal(new uint[] { 0xFF0A141E, 0x8028323C }, texture.Pixels);
		Assert.Equal(new object[] { 2, 1, true, new Vector4D(0, 0, 1, 1) }, new object[] { slices<int>(node, "Width")[0], slices<int>(node, "Height")[0], slices<bool>(node, "HasROI")[0], slices<Vector4D>(node, "ROI")[0] });

		// An RGB8 frame of 4×2 zero bytes. With no alpha byte it turns into 8 opaque black pixels,
		// 0xFF000000, and its ROI is reset to zero.
		host.Input<ImageStruct>(node, "Image")[0] = frameOf(new byte[4 * 2 * 3], 4, 2, ECOLOR_FORMAT.ECF_RGB8);
		host.Frame();
		texture = slices<TextureResource<ImageNode.Info>>(node, "Texture Out")[0].GetTexture(host.Device);
		Assert.Equal(Enumerable.Repeat(0xFF000000u, 8), texture.Pixels);
		Assert.Equal(new object[] { 4, 2, false, new Vector4D(0) }, new object[] { slices<int>(node, "Width")[0], slices<int>(node, "Height")[0], slices<bool>(node, "HasROI")[0], slices<Vector4D>(node, "ROI")[0] });
	}

	[Fact]
	public void MetaioTracksACameraWithATrackingFile()
	{
		VideoInNode videoIn = host.Create<VideoInNode>();
		MetaioNode metaio = metaioOn(videoIn, trackingFile);
		host.Frame();
		// Outputs are read only after a second frame.
		host.Frame();

		ImageStruct image = host.Output<ImageStruct>(metaio, "Image")[0];
		Assert.Equal(new object[] { 320, 240, ECOLOR_FORMAT.ECF_RGB8 }, new object[] { image.width, image.height, image.colorFormat });
		Assert.Equal(new[] { "A", "B" }, slices<TrackingValues>(metaio, "Tracking Values").Select(v => v.cosName));
		Assert.Equal(new[] { 1, 2 }, slices<int>(metaio, "ID"));
		Matrix4x4[] transforms = slices<Matrix4x4>(metaio, "Transform Out");
		// Translation sits in the last row (indices 12 to 14, with 1 at index 15): (1, 2, 3) for A
		// and zero for B.
		Assert.Equal(new double[] { 1, 2, 3, 1, 0, 0, 0, 1 }, new[] { transforms[0][12], transforms[0][13], transforms[0][14], transforms[0][15], transforms[1][12], transforms[1][13], transforms[1][14], transforms[1][15] });
		// Entries [5] and [0] of the projection are expected to be in the ratio of the image's
		// aspect, 320/240 = 4/3.
		Assert.Equal(4.0 / 3, slices<Matrix4x4>(metaio, "Projection Transform Out")[0][5] / slices<Matrix4x4>(metaio, "Projection Transform Out")[0][0], 4);
		Assert.True(slices<float>(metaio, "FrameRate")[0] > 0);
		Assert.Contains("stand-in", slices<string>(metaio, "SDK Version")[0]);
		Assert.Equal("resolution 320x240, fps 0-0, downsample 1", slices<string>(metaio, "Camera Parameters")[0]);

		host.Disconnect(videoIn, "Source", metaio, "Source");
		host.Frame();
		host.Frame();
		Assert.False(engineOf(metaio).cameraRunning);
		// Once the camera stops, Image keeps the last frame it had rather than clearing.
		Assert.Same(image, host.Output<ImageStruct>(metaio, "Image")[0]);
		host.Connect(videoIn, "Source", metaio, "Source");
		host.Frame();
		Assert.True(engineOf(metaio).cameraRunning);
		image = host.Output<ImageStruct>(metaio, "Image")[0];
		host.Frame();
		Assert.NotSame(image, image = host.Output<ImageStruct>(metaio, "Image")[0]);
		// Each tracking value carries the timestamp of the frame it was computed on.
		Assert.All(slices<TrackingValues>(metaio, "Tracking Values"), v => Assert.Equal(image.timestamp, v.timestampInSeconds));
		switchToStream(videoIn, metaio);
	}

	/// <summary>Switches the node's source from the camera to a stream in one frame: the camera stops.</summary>
	void switchToStream(VideoInNode videoIn, object node)
	{
		AsSourceNode asSource = host.Create<AsSourceNode>();
		// Only the Input pin is set here.
		host.Input<Stream>(asSource, "Input")[0] = new MemoryStream(new byte[4]);
		host.Disconnect(videoIn, "Source", node, "Source");
		host.Connect(asSource, "Source", node, "Source");
		host.Frame();
		Assert.False(engineOf(node).cameraRunning);
	}

	[Fact]
	public void MetaioLogsAMissingTrackingFileAndLoadsANewOne()
	{
		MetaioNode metaio = metaioOn(host.Create<VideoInNode>(), "/nonexistent/TrackingData.xml");
		// Logged lines are prefixed with their log type, which is why the search includes "Error:
		// ".
		string lines = log(host.Frame);
		Assert.Contains("Error: Failed to load tracking configuration", lines);
		host.Frame();
		Assert.Empty(slices<TrackingValues>(metaio, "Tracking Values"));
		Assert.Null(host.Output<ImageStruct>(metaio, "Image")[0]);

		// The new file is set while the node is disabled, and after two frames still no tracking
		// values appear.
		host.Input<bool>(metaio, "Enabled")[0] = false;
		host.Input<string>(metaio, "Tracking File")[0] = SdkTests.TrackingFile("<COS><Name>C</Name></COS>");
		host.Frame();
		host.Frame();
		Assert.Empty(slices<TrackingValues>(metaio, "Tracking Values"));
		host.Input<bool>(metaio, "Enabled")[0] = true;
		host.Frame();
		host.Frame();
		// After re-enabling and two frames, only the new file's single coordinate system, C, is
		// tracked.
		Assert.Equal(new[] { "C" }, slices<TrackingValues>(metaio, "Tracking Values").Select(v => v.cosName));
	}

	[Fact]
	public void MetaioEnabledPausesAndResumes()
	{
		MetaioNode metaio = metaioOn(host.Create<VideoInNode>(), trackingFile);
		host.Frame();
		ImageStruct image = host.Output<ImageStruct>(metaio, "Image")[0];
		host.Input<bool>(metaio, "Enabled")[0] = false;
		host.Frame();
		host.Frame();
		Assert.True(engineOf(metaio).paused);
		// A paused engine leaves the Image output on the same object; the resume below gives a new
		// one within one frame.
		Assert.Same(image, host.Output<ImageStruct>(metaio, "Image")[0]);
		host.Input<bool>(metaio, "Enabled")[0] = true;
		host.Frame();
		Assert.False(engineOf(metaio).paused);
		Assert.NotSame(image, host.Output<ImageStruct>(metaio, "Image")[0]);
	}

	[Fact]
	public void MetaioBackgroundProcessingResetAndWindowSize()
	{
		MetaioNode metaio = metaioOn(host.Create<VideoInNode>(), trackingFile);
		host.Input<bool>(metaio, "Background Processing")[0] = true;
		host.Frame();
		Assert.True(engineOf(metaio).backgroundProcessing);
		// The 50 ms sleep makes timeElapsed reach at least 0.05 before Reset is set.
		Thread.Sleep(50);
		host.Input<bool>(metaio, "Background Processing")[0] = false;
		host.Input<Vector2>(metaio, "Window Size")[0] = new Vector2(800, 400);
		host.Input<bool>(metaio, "Reset")[0] = true;
		host.Frame();
		Assert.False(engineOf(metaio).backgroundProcessing);
		double elapsed = slices<TrackingValues>(metaio, "Tracking Values")[0].timeElapsed;
		Assert.True(elapsed >= 0.05);
		host.Frame();
		// Reset is expected to restart the elapsed time, so the next frame's timeElapsed is
		// smaller.
		Assert.True(slices<TrackingValues>(metaio, "Tracking Values")[0].timeElapsed < elapsed);
		Matrix4x4 projection = slices<Matrix4x4>(metaio, "Projection Transform Out")[0];
		// An 800×400 window gives a projection ratio of 800/400 = 2, replacing the camera's 4/3.
		Assert.Equal(2, projection[5] / projection[0], 4);
	}

	InstantTrackingNode instantOn(TrackingModeEnum mode, VideoInNode videoIn = null)
	{
		videoIn = videoIn ?? host.Create<VideoInNode>();
		InstantTrackingNode instant = host.Create<InstantTrackingNode>();
		host.Input<TrackingModeEnum>(instant, "Tracking Mode")[0] = mode;
		host.Input<bool>(instant, "Enabled")[0] = true;
		host.Connect(videoIn, "Source", instant, "Source");
		// One frame runs before returning, so callers start from a node that has already seen its
		// source.
		host.Frame();
		return instant;
	}

	[Fact]
	public void InstantTracking3DStartGivesTrackingValuesAndSuccess()
	{
		InstantTrackingNode instant = instantOn(TrackingModeEnum.INSTANT_3D);
		Assert.Empty(slices<TrackingValues>(instant, "Tracking Values"));
		host.Input<bool>(instant, "Start")[0] = true;
		host.Frame();
		// Success is still false on the frame that sets Start and becomes true only on the next
		// one.
		Assert.False(slices<bool>(instant, "Success")[0]);
		host.Frame();
		Assert.True(slices<bool>(instant, "Success")[0]);
		Assert.Equal("InstantTracking3D", slices<TrackingValues>(instant, "Tracking Values").Single().cosName);
		Assert.Equal(1, slices<Matrix4x4>(instant, "Transform Out").Single()[15]);
		Assert.Equal(320, host.Output<ImageStruct>(instant, "Image")[0].width);
	}

	[Fact]
	public void InstantTracking2DPreparesThenLoadsTheEventsFile()
	{
		InstantTrackingNode instant = instantOn(TrackingModeEnum.INSTANT_2D);
		host.Input<bool>(instant, "Prepare 2D")[0] = true;
		host.Frame();
		host.Frame();
		// Preparing 2D alone is expected to produce no tracking values.
		Assert.Empty(slices<TrackingValues>(instant, "Tracking Values"));
		host.Input<bool>(instant, "Start")[0] = true;
		host.Frame();
		Assert.False(slices<bool>(instant, "Success")[0]);
		host.Frame();
		Assert.True(slices<bool>(instant, "Success")[0]);
		Assert.Equal("InstantTracking2D", slices<TrackingValues>(instant, "Tracking Values").Single().cosName);
	}

	[Fact]
	public void InstantTrackingEnabledPausesAndResumes()
	{
		VideoInNode videoIn = host.Create<VideoInNode>();
		InstantTrackingNode instant = instantOn(TrackingModeEnum.INSTANT_3D, videoIn);
		host.Input<bool>(instant, "Enabled")[0] = false;
		host.Frame();
		Assert.True(engineOf(instant).paused);
		host.Input<bool>(instant, "Enabled")[0] = true;
		host.Frame();
		Assert.False(engineOf(instant).paused);
		switchToStream(videoIn, instant);
	}

	[Fact]
	public void MetaioGLInitRendersInItsWindowBangLogsAndResizeResizes()
	{
		MetaioGLNode gl = host.Create<MetaioGLNode>();
		host.Input<string>(gl, "Tracking File")[0] = trackingFile;
		using (Form window = new Form())
		{
			// The node is a control and is added to a form, which gives it a window handle for
			// Init to render into.
			window.Controls.Add(gl);
			host.Input<bool>(gl, "Init")[0] = true;
			string init = log(host.Frame);
			metaio.Engine engine = engineOf(gl);
			// The engine is expected to render into the node's own window handle.
			Assert.True(engine.window == (HWND__*)gl.Handle);
			Assert.Equal(new[] { 400, 300 }, new[] { engine.width, engine.height });
			Assert.DoesNotContain("Failed to load tracking configuration", init);
			host.Input<bool>(gl, "Bang")[0] = true;
			string bang = log(host.Frame);
			// Only the first nine "Debug: " lines are compared, in order, with the 7-character
			// prefix cut off.
			Assert.Equal(new[] { "1,2", "3,4", "-1,0", "-2,-2", "4,8", "16,32", "4,8", "True", "False" },
				bang.Split('\n').Where(l => l.StartsWith("Debug: ")).Select(l => l.Substring(7).Trim()).Take(9));
			Assert.Contains("Debug: onSDKReady()", init + bang);
			Assert.True(engine.getCameraFrameRate() > 0);
			Assert.Equal(2, engine.tracked.Length);
			gl.Size = new System.Drawing.Size(640, 480);
			// Setting Size resizes the engine at once, without a Frame call.
			Assert.Equal(new[] { 640, 480 }, new[] { engine.width, engine.height });
		}
	}
}
