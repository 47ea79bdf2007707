// Stand-in for the metaio SDK's engine: its camera device, tracker and renderer are not rebuilt.
// Two stand-in cameras give blank frames; the tracker reports each coordinate system that a tracking
// file names at the pose the file gives; the renderer keeps its settings and computes projections.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using metaio;
using NorroZo;

namespace metaio
{
	/// <summary>The SDK object the wrapper points at: a handle to its engine.</summary>
	public unsafe struct IMetaioSDKWin32
	{
		internal int handle;

		internal Engine engine { get { return (Engine)Handles.Get(handle); } }

		public void initializeRenderer(int width, int height, ESCREEN_ROTATION screenRotation, ERENDER_SYSTEM renderSystem, HWND__* windowHandle) { engine.initializeRenderer(width, height, screenRotation, renderSystem, windowHandle); }
		public void registerCallback(IMetaioSDKCallback callback) { engine.registerCallback(callback); }
		/// <summary>
		/// Returns a fixed description, where the SDK reports its version.
		/// </summary>
		public string getVersion() { return "metaio SDK stand-in (no camera device, tracker or renderer)"; }
		public Camera[] getCameraList() { return engine.cameras; }
		public void startCamera(Camera* camera) { engine.startCamera(camera); }
		public void stopCamera() { engine.stopCamera(); }
		public bool setTrackingConfiguration(string trackingConfig, bool readFromFile) { return engine.setTrackingConfiguration(trackingConfig, readFromFile); }
		public bool setTrackingConfiguration(Path* trackingConfigFile) { return engine.setTrackingConfiguration(Module1.text(trackingConfigFile), true); }
		public void setImage(ImageStruct* image, bool undistort) { engine.setFrame(image); }
		public void requestCameraImage() { engine.frameRequested = true; }
		/// <summary>
		/// Draws nothing, unlike the SDK, which renders the camera image and its content. Here it
		/// only delivers the queued events, makes a blank frame while the camera runs and refreshes
		/// the tracking values.
		/// </summary>
		public void render() { engine.render(); }
		public TrackingValues[] getTrackingValues(bool rotate) { return engine.tracked; }
		public bool getTrackingValues(int coordinateSystemID, float* modelMatrix, bool preMultiply, bool rightHanded) { return engine.getModelviewMatrix(coordinateSystemID, modelMatrix); }
		public bool getProjectionMatrix(float* matrix, bool rightHanded, int cameraType) { return engine.getProjectionMatrix(matrix, rightHanded); }
		/// <summary>
		/// Only stores the new size, which the projection then uses for its aspect ratio; no
		/// renderer is resized.
		/// </summary>
		public void resizeRenderer(int width, int height) { engine.width = width; engine.height = height; }
		public void pause() { engine.paused = true; }
		public void resume() { engine.paused = false; }
		public void enableBackgroundProcessing() { engine.backgroundProcessing = true; }
		public void disableBackgroundProcessing() { engine.backgroundProcessing = false; }
		public void sensorCommand(string command, string parameter) { if (command == "reset") engine.startTracking(); }
		public void startInstantTracking(string trackingType, Path* outFile, bool preview) { engine.startInstantTracking(trackingType, outFile, preview); }
		public float getCameraFrameRate() { return engine.getCameraFrameRate(); }
		public string getCameraParameters(int cameraType) { return engine.getCameraParameters(); }

		internal void release()
		{
			engine.release();
			Handles.Remove(handle);
		}
	}

	internal unsafe class Engine
	{
		const float FieldOfView = (float)(Math.PI / 3), Near = 50, Far = 10000;

		readonly Stopwatch clock = Stopwatch.StartNew();
		readonly Queue<Action> events = new Queue<Action>();
		IMetaioSDKCallback callback;

		internal readonly Camera[] cameras = new Camera[2];
		Camera camera;
		internal bool cameraRunning;
		ImageStruct* frame;
		internal bool frameRequested, paused, backgroundProcessing;
		int frames;
		double firstFrameTime, lastFrameTime;

		List<(string name, Vector3d translation, Rotation rotation)> configuration = new List<(string, Vector3d, Rotation)>();
		internal TrackingValues[] tracked = new TrackingValues[0];
		double trackingStart;

		internal int width, height;
		internal ESCREEN_ROTATION screenRotation;
		internal ERENDER_SYSTEM renderSystem;
		internal HWND__* window;

		internal Engine()
		{
			for (int i = 0; i < cameras.Length; i++)
			{
				fixed (Camera* c = &cameras[i])
				{
					Module1.Camera_ctor(c)->index = i;
					c->friendlyName.free();
					c->friendlyName = metaio.stlcompat.String.From("Stand-in camera " + i + " (blank frames)");
				}
			}
		}

		double now { get { return clock.Elapsed.TotalSeconds; } }

		internal void initializeRenderer(int width, int height, ESCREEN_ROTATION screenRotation, ERENDER_SYSTEM renderSystem, HWND__* window)
		{
			this.width = width;
			this.height = height;
			this.screenRotation = screenRotation;
			this.renderSystem = renderSystem;
			this.window = window;
		}

		internal void registerCallback(IMetaioSDKCallback callback)
		{
			this.callback = callback;
			events.Enqueue(() => this.callback.onSDKReady());
		}

		void error(int code, string description)
		{
			events.Enqueue(() =>
			{
				metaio.stlcompat.String s = metaio.stlcompat.String.From(description);
				callback.onError(code, &s);
				s.free();
			});
		}

		internal void startCamera(Camera* camera)
		{
			if (camera->index < 0 || camera->index >= cameras.Length)
			{
				error(1, "Camera " + camera->index + " is not available");
				return;
			}
			this.camera = *camera;
			this.camera.friendlyName = default(metaio.stlcompat.String);
			cameraRunning = true;
			frames = 0;
		}

		internal void stopCamera()
		{
			cameraRunning = false;
			setFrame(null);
		}

		/// <summary>Makes a copy of the image, pixels included, the current frame.</summary>
		internal void setFrame(ImageStruct* image)
		{
			if (frame != null)
			{
				Module1.delete(frame->buffer);
				Module1.delete(frame);
				frame = null;
			}
			if (image == null) return;
			frame = (ImageStruct*)Module1.@new(64);
			*frame = *image;
			uint size = Module1.ImageStruct_getBufferSize(image);
			frame->buffer = (byte*)Module1.@new(size);
			if (image->buffer != null) Buffer.MemoryCopy(image->buffer, frame->buffer, size, size);
			lastFrameTime = now;
			if (frames++ == 0) firstFrameTime = lastFrameTime;
		}

		internal float getCameraFrameRate()
		{
			return lastFrameTime > firstFrameTime ? (float)((frames - 1) / (lastFrameTime - firstFrameTime)) : 0;
		}

		int cameraWidth { get { return camera.resolution.x > 0 ? camera.resolution.x : 320; } }
		int cameraHeight { get { return camera.resolution.y > 0 ? camera.resolution.y : 240; } }
		int downsample { get { return Math.Max(camera.downsample, 1); } }

		internal string getCameraParameters()
		{
			if (!cameraRunning) return "";
			return "resolution " + cameraWidth + "x" + cameraHeight
				+ ", fps " + camera.fps.x + "-" + camera.fps.y + ", downsample " + camera.downsample;
		}

		internal void render()
		{
			while (callback != null && events.Count > 0) events.Dequeue()();
			if (paused) return;
			if (cameraRunning)
			{
				ImageStruct blank;
				setFrame(Module1.ImageStruct_ctor(&blank, null, cameraWidth / downsample, cameraHeight / downsample, metaio.common.ECOLOR_FORMAT.ECF_RGB8, true, now, 0, 0));
			}
			if (frame == null) return;
			if (frameRequested && callback != null)
			{
				frameRequested = false;
				callback.onNewCameraFrame(frame);
			}
			track();
		}

		internal void startTracking()
		{
			trackingStart = now;
			setTracked(new TrackingValues[0]);
		}

		void setTracked(TrackingValues[] values)
		{
			foreach (TrackingValues t in tracked) t.cosName.free();
			tracked = values;
		}

		void track()
		{
			Stopwatch time = Stopwatch.StartNew();
			TrackingValues[] values = new TrackingValues[configuration.Count];
			for (int i = 0; i < values.Length; i++)
			{
				fixed (TrackingValues* t = &values[i])
				{
					Module1.TrackingValues_ctor(t);
					t->state = ETRACKING_STATE.ETS_TRACKING;
					t->translation = configuration[i].translation;
					t->rotation = configuration[i].rotation;
					t->quality = 1;
					t->timestampInSeconds = frame->timestamp;
					t->timeElapsed = now - trackingStart;
					t->coordinateSystemID = i + 1;
					t->cosName = metaio.stlcompat.String.From(configuration[i].name);
				}
			}
			for (int i = 0; i < values.Length; i++) values[i].trackingTimeMs = time.Elapsed.TotalMilliseconds;
			setTracked(values);
		}

		static float value(XElement parent, string name, float absent)
		{
			return (float?)parent?.Element(name) ?? absent;
		}

		internal bool setTrackingConfiguration(string trackingConfig, bool readFromFile)
		{
			List<(string, Vector3d, Rotation)> cosList = new List<(string, Vector3d, Rotation)>();
			try
			{
				XElement root = (readFromFile ? XDocument.Load(trackingConfig) : XDocument.Parse(trackingConfig)).Root;
				if (root.Name != "TrackingData") throw new FormatException("The root element is not TrackingData");
				foreach (XElement cos in root.Descendants("COS"))
				{
					XElement t = cos.Element("TranslationOffset"), r = cos.Element("RotationOffset");
					Vector3d translation = new Vector3d { x = value(t, "X", 0), y = value(t, "Y", 0), z = value(t, "Z", 0) };
					Vector4d q = new Vector4d { x = value(r, "X", 0), y = value(r, "Y", 0), z = value(r, "Z", 0), w = value(r, "W", 1) };
					Rotation rotation;
					Module1.Rotation_ctor(&rotation, &q);
					cosList.Add(((string)cos.Element("Name") ?? "", translation, rotation));
				}
			}
			catch (Exception e)
			{
				error(2, "Failed to load tracking configuration " + trackingConfig + ": " + e.Message);
				return false;
			}
			configuration = cosList;
			startTracking();
			return true;
		}

		internal void startInstantTracking(string trackingType, Path* outFile, bool preview)
		{
			if (trackingType == "INSTANT_3D")
			{
				Rotation identity;
				Module1.Rotation_setNoRotation(&identity);
				configuration = new List<(string, Vector3d, Rotation)> { ("InstantTracking3D", default(Vector3d), identity) };
				startTracking();
			}
			else if (trackingType == "INSTANT_2D" && !preview)
			{
				string file = Module1.Path_empty(outFile) ? System.IO.Path.GetTempFileName() : Module1.text(outFile);
				new XDocument(new XElement("TrackingData", new XElement("COS", new XElement("Name", "InstantTracking2D")))).Save(file);
				events.Enqueue(() =>
				{
					Path path;
					Module1.Path_ctor(&path, file);
					callback.onInstantTrackingEvent(true, &path);
					Module1.Path_dtor(&path);
				});
			}
		}

		internal bool getModelviewMatrix(int coordinateSystemID, float* matrix)
		{
			for (int i = 0; i < tracked.Length; i++)
			{
				if (tracked[i].coordinateSystemID != coordinateSystemID) continue;
				fixed (TrackingValues* t = &tracked[i])
				{
					Module1.Rotation_getRotationMatrix4x4(&t->rotation, matrix);
					matrix[12] = t->translation.x;
					matrix[13] = t->translation.y;
					matrix[14] = t->translation.z;
				}
				return true;
			}
			return false;
		}

		/// <summary>Perspective projection for the renderer's aspect ratio (the frame's where the renderer has no size).</summary>
		internal bool getProjectionMatrix(float* matrix, bool rightHanded)
		{
			float aspect = width > 0 && height > 0 ? (float)width / height : frame != null ? (float)frame->width / frame->height : 4f / 3;
			float f = (float)(1 / Math.Tan(FieldOfView / 2));
			for (int i = 0; i < 16; i++) matrix[i] = 0;
			matrix[0] = f / aspect;
			matrix[5] = f;
			matrix[10] = (Far + Near) / (Near - Far);
			matrix[11] = -1;
			matrix[14] = 2 * Far * Near / (Near - Far);
			if (!rightHanded) for (int i = 8; i < 12; i++) matrix[i] = -matrix[i];
			return true;
		}

		internal void release()
		{
			setFrame(null);
			setTracked(new TrackingValues[0]);
			foreach (Camera c in cameras) c.friendlyName.free();
		}
	}
}
