// The start: does vvvv's part for the metaio nodes through the host stand-in (stubs/VVVV),
// one patch a mode, and prints the outputs of each frame.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorroZo;
using SlimDX.Direct3D9;
using VVVV.Hosting;
using VVVV.Nodes.Metaio;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;

static class Program
{
	/// <summary>
	/// Each alternative here matches one case in Main, so the argument counts in the when-guards
	/// must stay in step with this text: 2 or 5 for camera, 5 for stream, 2 for instant and at most
	/// 2 for gl.
	/// </summary>
	const string Usage = "usage: Example camera TRACKINGFILE [DRIVER WIDTH HEIGHT] | stream RAWFILE WIDTH HEIGHT TRACKINGFILE | instant 2D|3D | gl [TRACKINGFILE]";

	static int Main(string[] args)
	{
		Host host = new Host();
		// An empty first argument, or a case whose when-guard fails on the argument count, falls
		// to default, which prints the usage and returns 1. Numeric arguments go through
		// int.Parse, so a non-number throws instead of reaching the usage.
		switch (args.Length > 0 ? args[0] : "")
		{
			case "camera" when args.Length == 2 || args.Length == 5:
				// With only the tracking file given, the node keeps its default driver, width and
				// height.
				VideoInNode videoIn = host.Create<VideoInNode>();
				if (args.Length == 5)
				{
					// args[2] picks the driver by its position among the DriverEnum entries, so 0
					// takes the first; an index past the end of the list throws.
					host.Input<EnumEntry>(videoIn, "Driver")[0] = EnumManager.GetEntries("DriverEnum")[int.Parse(args[2])];
					host.Input<int>(videoIn, "Width")[0] = int.Parse(args[3]);
					host.Input<int>(videoIn, "Height")[0] = int.Parse(args[4]);
				}
				track(host, videoIn, args[1]);
				return 0;
			case "stream" when args.Length == 5:
				AsSourceNode asSource = host.Create<AsSourceNode>();
				host.Input<int>(asSource, "Width")[0] = int.Parse(args[2]);
				host.Input<int>(asSource, "Height")[0] = int.Parse(args[3]);
				// The whole raw file is read into memory and handed to the node as a single
				// stream.
				host.Input<Stream>(asSource, "Input")[0] = new MemoryStream(File.ReadAllBytes(args[1]));
				track(host, asSource, args[4]);
				return 0;
			case "instant" when args.Length == 2 && (args[1] == "2D" || args[1] == "3D"):
				instant(host, args[1] == "2D" ? TrackingModeEnum.INSTANT_2D : TrackingModeEnum.INSTANT_3D);
				return 0;
			case "gl" when args.Length <= 2:
				gl(host, args.Length == 2 ? args[1] : "");
				return 0;
			default:
				Console.Error.WriteLine(Usage);
				return 1;
		}
	}

	/// <summary>source → Metaio (Enabled) → TrackingValues, Metaio's Image → Image.</summary>
	static void track(Host host, object source, string trackingFile)
	{
		MetaioNode metaio = host.Create<MetaioNode>();
		host.Input<string>(metaio, "Tracking File")[0] = trackingFile;
		host.Input<bool>(metaio, "Enabled")[0] = true;
		TrackingValuesNode values = host.Create<TrackingValuesNode>();
		ImageNode image = host.Create<ImageNode>();
		host.Connect(source, "Source", metaio, "Source");
		host.Connect(metaio, "Tracking Values", values, "Tracking Values");
		host.Connect(metaio, "Image", image, "Image");
		// Each run steps the host one frame and then prints the outputs of the nodes passed to it,
		// in that order.
		for (int frame = 1; frame <= 3; frame++) run(host, frame, source, metaio, values, image);
	}

	/// <summary>VideoIn → InstantTracking (Enabled, then Prepare 2D, then Start) → TrackingValues.</summary>
	static void instant(Host host, TrackingModeEnum mode)
	{
		VideoInNode videoIn = host.Create<VideoInNode>();
		InstantTrackingNode instant = host.Create<InstantTrackingNode>();
		host.Input<TrackingModeEnum>(instant, "Tracking Mode")[0] = mode;
		host.Input<bool>(instant, "Enabled")[0] = true;
		TrackingValuesNode values = host.Create<TrackingValuesNode>();
		host.Connect(videoIn, "Source", instant, "Source");
		host.Connect(instant, "Tracking Values", values, "Tracking Values");
		// Prepare 2D is set before the first frame and Start only after it, so the two requests
		// reach the node in separate frames.
		host.Input<bool>(instant, "Prepare 2D")[0] = true;
		run(host, 1, instant, values);
		host.Input<bool>(instant, "Start")[0] = true;
		for (int frame = 2; frame <= 4; frame++) run(host, frame, instant, values);
	}

	/// <summary>MetaioGL in a window: Init, then Bang, then the window resized.</summary>
	static void gl(Host host, string trackingFile)
	{
		MetaioGLNode gl = host.Create<MetaioGLNode>();
		host.Input<string>(gl, "Tracking File")[0] = trackingFile;
		// The form takes the node's current size as its client area and owns the control once it
		// is added, so disposing the form at the end of the using block disposes the node too.
		using (Form window = new Form { ClientSize = gl.Size })
		{
			window.Controls.Add(gl);
			window.Show();
			host.Input<bool>(gl, "Init")[0] = true;
			run(host, 1);
			host.Input<bool>(gl, "Bang")[0] = true;
			run(host, 2);
			// The control is resized between frames 2 and 3, so the third frame shows the outputs
			// after a size change.
			gl.Size = new Size(640, 480);
			Console.WriteLine("window resized to 640x480");
			run(host, 3);
		}
	}

	/// <summary>
	/// Prints one line per output pin of each node, with that pin's slices described and joined by
	/// " | "; a pin with zero slices prints an empty list.
	/// </summary>
	static void run(Host host, int frame, params object[] nodes)
	{
		Console.WriteLine("frame " + frame);
		host.Frame();
		foreach (object node in nodes)
			foreach (var pin in host.Outputs(node))
				Console.WriteLine("  " + node.GetType().Name + " " + pin.Key + ": " + string.Join(" | ", Enumerable.Range(0, pin.Value.SliceCount).Select(i => describe(host, pin.Value.GetSlice(i)))));
	}

	/// <summary>
	/// Tries each known slice type in turn: an image gives its size and colour format, a source its
	/// type and any camera's name and resolution, tracking values their coordinate system ID and
	/// state, and a texture its size. Anything else falls back to ToString, and null prints as
	/// "null".
	/// </summary>
	static string describe(Host host, object slice)
	{
		ImageStruct image = slice as ImageStruct;
		Source source = slice as Source;
		TrackingValues values = slice as TrackingValues;
		// A texture is fetched from host.Device only when the slice is a texture resource; for any
		// other slice the null-conditional leaves it null.
		Texture texture = (slice as ITextureResource)?.GetTexture(host.Device);
		if (image != null) return image.width + "x" + image.height + " " + image.colorFormat;
		if (source != null) return source.type + (source.camera == null ? "" : " " + source.camera.friendlyName + " " + source.camera.resolution.x + "x" + source.camera.resolution.y);
		if (values != null) return "COS " + values.coordinateSystemID + " " + values.state;
		if (texture != null) return "texture " + texture.Width + "x" + texture.Height;
		return slice == null ? "null" : slice.ToString();
	}
}
