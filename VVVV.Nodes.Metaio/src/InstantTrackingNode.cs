/*
 * Drives the tracking SDK object for one source and publishes its tracking results.
 * OnImportsSatisfied creates the SDK and its callback object, sets up the renderer and hooks the
 * callback events. Evaluate then reacts to source changes, and the Enabled input pauses or resumes
 * the SDK. While source and tracking are ready and not paused, each frame runs the same steps:
 * push a stream image if needed, request the camera image, render, and read tracking values. Pose
 * matrices are output only for entries still being tracked. The Prepare 2D and Start bangs begin
 * instant tracking. A successful 2D result arrives through onInstantTracking, which applies the
 * returned configuration and sets Success. Camera frames arrive through onNewCameraFrame and leave
 * on the Image output.
 */
#region usings
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;

using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;
using VVVV.Utils.VMath;

using SlimDX;

using NorroZo;
using System.Runtime.InteropServices;
#endregion usings

namespace VVVV.Nodes.Metaio
{
	#region PluginInfo
	[PluginInfo(Name = "InstantTracking", Category = "metaio", Author = "evbefen", Tags = "AR", AutoEvaluate = true)]
	#endregion PluginInfo
	public class InstantTrackingNode : IPluginEvaluate, IPartImportsSatisfiedNotification, IDisposable
	{
		#region fields & pins
		[Input("Source", IsSingle = true)]
		IDiffSpread<Source> FInSource;

		[Input("Window Size")]
		IDiffSpread<Vector2> FInWindowSize;

		[Input("Tracking Mode", IsSingle = true, DefaultEnumEntry = "INSTANT_3D")]
		ISpread<TrackingModeEnum> FInTrackingMode;

		[Input("Prepare 2D", IsBang = true, IsSingle = true)]
		ISpread<bool> FInPrepare2D;

		[Input("Start", IsBang = true, IsSingle = true)]
		ISpread<bool> FInStart;

		[Input("Enabled", IsToggle = true, IsSingle = true)]
		IDiffSpread<bool> FInEnabled;

		[Output("Image", IsSingle = true, Order = 0)]
		ISpread<ImageStruct> FOutImage;

		[Output("Success", Order = 1)]
		ISpread<bool> FOutSuccess;

		[Output("Tracking Values", Order = 2)]
		ISpread<TrackingValues> FOutTrackingValues;

		[Output("Projection Transform Out", Order = 3)]
		ISpread<Matrix4x4> FOutProjectionTransform;

		[Output("Transform Out", Order = 4)]
		ISpread<Matrix4x4> FOutTransform;

		[Output("FrameRate", IsSingle = true, Order = 5)]
		ISpread<float> FOutCameraFrameRate;

		[Output("SDK Version", IsSingle = true, Visibility = PinVisibility.OnlyInspector, Order = 6)]
		ISpread<string> FOutVersion;

		[Output("Camera Parameters", Visibility = PinVisibility.OnlyInspector, Order = 7)]
		ISpread<string> FOutCameraParameters;

		[Import()]
		public ILogger FLogger;

		private IMetaioSDKWin32 metaioSDK;
		private IMetaioSDKCallback metaioCallback;

		/// <summary>
		/// Latest frame from the SDK callback. It is owned here: disposed when replaced and in
		/// Dispose.
		/// </summary>
		private ImageStruct metaioImage;

		/// <summary>
		/// Set by createSource so that destroySource knows whether a camera has to be stopped.
		/// </summary>
		private SourceType currentSourceType;

		//index list for active trackings (used in transform calculation)
		private List<int> trackingIndexList;

		private bool isSourceReady = false;
		private bool isTrackingReady = false;
		private bool isPaused = false;

		private bool disposed = false;
		#endregion fields & pins

		[ImportingConstructor()]
		public InstantTrackingNode(IPluginHost2 host)
		{
		}
		
		public void OnImportsSatisfied()
		{
			metaioSDK = new IMetaioSDKWin32();
			metaioCallback = new IMetaioSDKCallback();

			// The renderer starts at zero size; the Window Size input later resizes it through
			// resizeRenderer.
			metaioSDK.initializeRenderer(0, 0, ESCREEN_ROTATION.ESCREEN_ROTATION_0, ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0, IntPtr.Zero);

			metaioSDK.registerCallback(metaioCallback);

			metaioCallback.SDKReady += onSDKReady;
			metaioCallback.Error += onError;
			metaioCallback.Warning += onWarning;

			metaioCallback.NewCameraFrame += onNewCameraFrame;
			metaioCallback.Tracking += onTracking;
			metaioCallback.InstantTracking += onInstantTracking;

			// Tracking outputs start empty, and the SDK version is written once here.
			FOutTrackingValues.SliceCount = 0;
			FOutTransform.SliceCount = 0;
			FOutVersion.SliceCount = 1;
			FOutVersion[0] = metaioSDK.getVersion();
			FOutSuccess[0] = false;

			trackingIndexList = new List<int>();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(!this.disposed)
				{
					this.disposed = true;
					
                    metaioSDK.Dispose();
                    metaioCallback.Dispose();

                    metaioSDK = null;
                    metaioCallback = null;
					
					if(metaioImage != null)
					{
						metaioImage.Dispose();
						metaioImage = null;
					}
				}
			}
		}

		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			//init or reset and dispose tracking on source change
			if(FInSource.IsChanged)
			{
				// A null source tears the current one down. A new source starts only while Enabled
				// is on; otherwise the Enabled branch below starts it later.
				if(FInSource[0] == null)
				{
					destroySource();
				}
				else
				{
					if(FInEnabled[0]) createSource(FInSource[0]);
				}
			}

			//start or stop rendering on source enable/disable
			if(FInEnabled.IsChanged)
			{
				if(FInEnabled[0])
				{
					// Turning Enabled on retries starting a source that was set while disabled.
					if(!isSourceReady)
					{
						if(FInSource[0] != null) createSource(FInSource[0]);
					}
					if(!isTrackingReady)
					{
						isTrackingReady = true;
					}
					
					if(isPaused)
					{
						metaioSDK.resume();
						isPaused = false;
					}
				}
				else
				{
					// Pauses only a running pipeline, so resume is called later only if pause was.
					if(isSourceReady && isTrackingReady)
					{
						metaioSDK.pause();
						isPaused = true;
					}
				}
			}

			//run tracking if it is enabled
			if(!isPaused && isSourceReady && isTrackingReady)
			{
				// Stream sources must hand over their latest frame each evaluation. Camera sources
				// feed the SDK through startCamera.
				if(currentSourceType == SourceType.Stream && FInSource[0].imageStruct != null)
					metaioSDK.setImage(FInSource[0].imageStruct, false);
				metaioSDK.requestCameraImage();

				metaioSDK.render();

				List<TrackingValues> trackingValues = metaioSDK.getTrackingValues(false);
				
				if(trackingValues.Count > 0)
				{
					FOutTrackingValues.SliceCount = trackingValues.Count;
					trackingIndexList.Clear();

					//fill stuff
					for (int i = 0; i < trackingValues.Count; i++)
					{
						FOutTrackingValues[i] = trackingValues[i];
						
						//tracking status (still tracked)
						if(trackingValues[i].state == ETRACKING_STATE.ETS_TRACKING || trackingValues[i].state == ETRACKING_STATE.ETS_EXTRAPOLATED)
						{
							trackingIndexList.Add(i);
						}
					}

					//get cam transform for active trackings
					FOutTransform.SliceCount = trackingIndexList.Count;
					if(trackingIndexList.Count > 0)
					{
						 for (int i = 0; i < trackingIndexList.Count; i++)
						{
							FOutTransform[i] = getTestTransform(trackingValues[trackingIndexList[i]].coordinateSystemID);
						}
					}

					//set success output
					if(!FOutSuccess[0])
					{
						if(FInTrackingMode[0] == TrackingModeEnum.INSTANT_3D) FOutSuccess[0] = true;
					}
				}
				else
				{
					// With no tracking values, both outputs are emptied, while Success keeps its
					// last value.
					FOutTrackingValues.SliceCount = 0;
					FOutTransform.SliceCount = 0;
				}

				getProjectionTransform();

				FOutCameraFrameRate[0] = metaioSDK.getCameraFrameRate();
				FOutCameraParameters[0] = metaioSDK.getCameraParameters(ECAMERA_TYPE.ECT_RENDERING_MONO);
			}

			//temp image update routine into image node
			FOutImage[0] = metaioImage;

			//output window resize
			if(FInWindowSize.IsChanged)
			{
				// The size is truncated to integers, so 640.7 becomes 640, and only the first
				// slice is used.
				if(metaioSDK != null) metaioSDK.resizeRenderer((int)FInWindowSize[0].X, (int)FInWindowSize[0].Y);
			}

			//tasks
			if(FInPrepare2D[0])
			{
				// Prepare 2D acts only in INSTANT_2D mode and differs from the 2D Start call only
				// in the final argument.
				if(FInTrackingMode[0] == TrackingModeEnum.INSTANT_2D)
				{
					metaioSDK.startInstantTracking("INSTANT_2D", new Path(), true);
				}
			}
			if(FInStart[0])
			{
				// Start clears Success so that it reflects only the tracking run begun here.
				FOutSuccess[0] = false;

				if(FInTrackingMode[0] == TrackingModeEnum.INSTANT_2D)
				{
					metaioSDK.startInstantTracking("INSTANT_2D", new Path(), false);
				}
				else if(FInTrackingMode[0] == TrackingModeEnum.INSTANT_3D)
				{
					metaioSDK.startInstantTracking("INSTANT_3D", new Path(), true);
				}
			}
		}

		private void createSource(Source source)
		{
			// Any previous source is torn down first, so a running camera is stopped before the
			// new source starts.
			if(isSourceReady) destroySource();
			if(source.type == SourceType.Camera)
			{
				metaioSDK.startCamera(source.camera);
				currentSourceType = SourceType.Camera;
			}
			else if(source.type == SourceType.Stream)
			{
				currentSourceType = SourceType.Stream;
			}
			isSourceReady = true;
		}

		private void destroySource()
		{
			// Uses the type recorded at creation; a stream source needs no teardown.
			if(currentSourceType == SourceType.Camera)
			{
				metaioSDK.stopCamera();
			}
			else if(currentSourceType == SourceType.Stream)
			{
				//nothing to destroy for stream sources
			}
			isSourceReady = false;
		}

		private void onSDKReady(object sender, System.EventArgs e)
		{
		}

		private void onError(object sender, ErrorEventArgs e)
		{
    		FLogger.Log(LogType.Error, e.errorDescription);
		}

		private void onWarning(object sender, WarningEventArgs e)
		{
    		FLogger.Log(LogType.Warning, e.warningDescription);
		}

		private void onNewCameraFrame(object sender, FrameEventArgs e)
		{
			// Disposes the previous frame before storing the new one, so only the newest frame
			// stays alive.
			if(metaioImage != null) metaioImage.Dispose();
			metaioImage = e.cameraFrame;
		}

		private void onTracking(object sender, TrackingEventArgs e)
		{
		}

		private void onInstantTracking(object sender, InstantTrackingEventArgs e)
		{
    		// Only successful results in INSTANT_2D mode are applied; the returned path becomes
    		// the tracking configuration.
    		if(e.success)
			{
				if(FInTrackingMode[0] == TrackingModeEnum.INSTANT_2D)
				{
					metaioSDK.setTrackingConfiguration(e.path);
					FOutSuccess[0] = e.success;
				}
			}
		}

		unsafe Matrix4x4 getTestTransform(int coordinateSystemID)
		{
			if(metaioSDK != null)
			{
				float[] m = new float[16];
				fixed(float* pMatrix = m)
				{
					metaioSDK.getTrackingValues(coordinateSystemID, pMatrix, true, false);
				}
				// The 16 floats written by the SDK are copied in index order into the matrix
				// constructor's arguments.
				Matrix4x4 outMatrix = new Matrix4x4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
				return outMatrix;
			}
			else return new Matrix4x4();
		}

		unsafe void getProjectionTransform()
		{
			if(metaioSDK != null)
			{
				float[] projectionMatrix = new float[16];
				fixed(float* pMatrix = projectionMatrix)
				{
					metaioSDK.getProjectionMatrix(pMatrix, false, ECAMERA_TYPE.ECT_RENDERING_MONO);
				}
				float[] rm = projectionMatrix;
				Matrix4x4 projectionTransform = new Matrix4x4(rm[0], rm[1], rm[2], rm[3], rm[4], rm[5], rm[6], rm[7], rm[8], rm[9], rm[10], rm[11], rm[12], rm[13], rm[14], rm[15]);
				
				// Only slot 0 is written, and the previous projection stays if the SDK has been
				// disposed.
				FOutProjectionTransform[0] = projectionTransform;
			}
		}
	}
}
