/*
 * Wraps an AR tracking SDK as an auto-evaluating vvvv node. Each frame it feeds the SDK from a
 * camera or a pushed image stream, tracks against an XML tracking configuration, and outputs the
 * latest camera image, per-target tracking values, pose matrices and a projection matrix.
 * OnImportsSatisfied creates the SDK and callback objects and routes SDK events to handlers, so it
 * must run before Evaluate. Evaluate reacts to changed pins and runs the tracking step only while
 * three flags show the node is unpaused, has a source and has a loaded configuration. createSource
 * and destroySource keep those flags and the source type in step with the SDK's camera state.
 */
#region usings
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;
using VVVV.Utils.VColor; 
using VVVV.Utils.VMath;


using SlimDX;
using NorroZo;
#endregion

namespace VVVV.Nodes.Metaio
{
	[PluginInfo(Name = "Metaio",
					Category = "metaio", 
					Author = "jdoe",
					Tags = "AR",
					AutoEvaluate = true)]
	public class MetaioNode : IPluginEvaluate, IPartImportsSatisfiedNotification, IDisposable
	{		
		// INPUT ---------------
		
		[Input("Source", IsSingle = true)]
		IDiffSpread<Source> FInSource;
		
		[Input("Tracking File", IsSingle = true, StringType = StringType.Filename, FileMask = "XML Files (*.xml)|*.xml")]
		IDiffSpread<string> FInTrackingFile;
		
		[Input("Window Size")]
        IDiffSpread<Vector2> FInWindowSize;
        
        [Input("Background Processing", IsSingle = true, IsToggle = true)]
        IDiffSpread<bool> FInBackgroundProcessing;
        
        [Input("Reset", IsSingle = true, IsBang = true)]
        ISpread<bool> FInReset;
		
		[Input("Enabled", IsSingle = true, IsToggle = true)]
		IDiffSpread<bool> FInEnabled;
		
		// OUTPUT ---------------
		
		[Output("Image", IsSingle = true, Order = 0)]
		ISpread<ImageStruct> FOutImage;
		
		[Output("Tracking Values", Order = 1)]
		ISpread<TrackingValues> FOutTrackingValues;
		
		[Output("Projection Transform Out", Order = 2)]
		ISpread<Matrix4x4> FOutProjectionTransform;
		
		[Output("Transform Out", Order = 3)]
		ISpread<Matrix4x4> FOutTransform;
		
		[Output("ID", Order = 4)]
		ISpread<int> FOutID;
		
		[Output("FrameRate", IsSingle = true, Order = 5)]
		ISpread<float> FOutCameraFrameRate;
		
		[Output("SDK Version", IsSingle = true, Order = 6, Visibility = PinVisibility.OnlyInspector)]
		ISpread<string> FOutVersion;
		
		[Output("Camera Parameters", Order = 7, Visibility = PinVisibility.OnlyInspector)]
		ISpread<string> FOutCameraParameters;
		
		[Import()]
		public ILogger FLogger;
		
		// PRIVATE ---------------
		
		private IMetaioSDKWin32 metaioSDK;
		/// <summary>
		/// Callback object registered with the SDK; its events carry errors, warnings and new
		/// camera frames back into this node.
		/// </summary>
		private IMetaioSDKCallback metaioCallback;
		/// <summary>
		/// Latest camera frame from onNewCameraFrame. The node owns it: the previous frame is
		/// disposed whenever a new one arrives, and the last one is disposed in Dispose.
		/// </summary>
		private ImageStruct metaioImage;
		
		/// <summary>
		/// Type of the source last passed to createSource. destroySource uses it to decide whether
		/// to call stopCamera, and Evaluate uses it to decide whether to push an image each frame.
		/// </summary>
		private SourceType currentSourceType;
		
		/// <summary>
		/// True between createSource and destroySource; one of the three conditions for the
		/// tracking step.
		/// </summary>
		private bool isSourceReady = false;
		
		/// <summary>
		/// Set only after setTrackingConfiguration returns true; cleared when a changed tracking
		/// file fails to load.
		/// </summary>
		private bool isTrackingReady = false;
		
		/// <summary>
		/// Mirrors whether pause has been called without a later resume, so neither call is
		/// repeated.
		/// </summary>
		private bool isPaused = false;
		
		/// <summary>
		/// Reused every frame to hold the indices of SDK tracking entries whose state is tracking
		/// or extrapolated.
		/// </summary>
		private List<int> trackingIndexList;
		
		/// <summary>
		/// Guard so a second Dispose call releases nothing twice.
		/// </summary>
		private bool disposed = false;
		
        /// <summary>
        /// Construction does nothing; all setup waits for OnImportsSatisfied, when the pins and
        /// FLogger have been imported.
        /// </summary>
        [ImportingConstructor()]
		public MetaioNode(IPluginHost2 host)
		{
		}
		
		public void OnImportsSatisfied()
		{
		    
		    metaioSDK = new IMetaioSDKWin32();
		    metaioCallback = new IMetaioSDKCallback();
		    
		    // The renderer starts with zero size and no window handle; the real size arrives
		    // through the Window Size pin, which calls resizeRenderer.
		    metaioSDK.initializeRenderer(0, 0, ESCREEN_ROTATION.ESCREEN_ROTATION_0, ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0, IntPtr.Zero);
            
            metaioSDK.registerCallback(metaioCallback);
            
            // The handlers are attached after registration; onSDKReady and onTracking do nothing.
            metaioCallback.SDKReady += new EventHandler(onSDKReady);
            metaioCallback.Error += new EventHandler<ErrorEventArgs>(onError);
            metaioCallback.Warning += new EventHandler<WarningEventArgs>(onWarning);
            metaioCallback.NewCameraFrame += new EventHandler<FrameEventArgs>(onNewCameraFrame);
            metaioCallback.Tracking += new EventHandler<TrackingEventArgs>(onTracking);
            
            // Outputs start empty so downstream nodes see no targets until the first tracked
            // frame. The version pin is filled once here.
            FOutTrackingValues.SliceCount = 0;
            FOutTransform.SliceCount = 0;
            FOutID.SliceCount = 0;
            FOutVersion.SliceCount = 1;
            FOutVersion[0] = metaioSDK.getVersion();
            
            // Created here, so Evaluate's tracking step depends on OnImportsSatisfied having run.
            trackingIndexList = new List<int>();
		}
        
        #region dispose
        public void Dispose()
        {
            Dispose(true);
        }
 
        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(!disposed)
                {
                    // The flag is set before releasing, and metaioImage is null-checked because no
                    // frame may ever have arrived.
                    disposed = true;
                    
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
        #endregion
        
		public void Evaluate(int SpreadMax)
		{
		    
		    
		    // When the Source pin changes, a null slice tears down the current source. A non-null
		    // slice is started only while Enabled is on; otherwise it waits for the Enabled branch
		    // below.
		    if(FInSource.IsChanged)
		    {
		        if(FInSource[0] == null)
		        {
		            destroySource();
		        }
		        else
		        {
		            if(FInEnabled[0])
		            {
                        createSource(FInSource[0]);
                    }
		        }
		    }
		    
		    // Turning Enabled on starts any pending source, loads the tracking file if no
		    // configuration is loaded yet, and resumes the SDK. Turning it off only pauses the
		    // SDK, so the source and configuration stay in place.
		    if(FInEnabled.IsChanged)
		    {
		        if(FInEnabled[0])
		        {
		            if(!isSourceReady)
		            {
		                if(FInSource[0] != null)
                        {
                            createSource(FInSource[0]);
                        }
		            }
		            
		            if(!isTrackingReady)
		            {
		                if(FInTrackingFile[0] != null)
                        {
                            bool b = metaioSDK.setTrackingConfiguration(FInTrackingFile[0], true);
                    
                            if(!b)
                            {
                                FLogger.Log(LogType.Error, "Failed to load tracking configuration");
                            }
                            else
                            {
                                isTrackingReady = true;
                            }
                        }
                        else
                        {
                            FLogger.Log(LogType.Error, "Failed to load tracking configuration");
                        }
		            }
		            
		            if(isPaused)
		            {
		                metaioSDK.resume();
		                isPaused = false;
		            }
		        }
		        else
		        {
		            if(!isPaused)
		            {
		                metaioSDK.pause();
		                isPaused = true;
		            }
		        }
		    }
		    
		    // Tracking runs only when the node is unpaused and has both a source and a
		    // configuration. Otherwise the tracking outputs keep their slices from the last run.
		    if(!isPaused && isSourceReady && isTrackingReady)
		    {
		        // A stream source pushes the image carried by its Source to the SDK before every
		        // camera image request. A camera source was already started by createSource.
		        if(currentSourceType == SourceType.Stream)
		        {
		            if(FInSource[0].imageStruct != null)
		            {
                        metaioSDK.setImage(FInSource[0].imageStruct, false);
                    }
		        }
		        
			
                metaioSDK.requestCameraImage();
                metaioSDK.render();
                
                List<TrackingValues> metaioTrackingList = metaioSDK.getTrackingValues(false);
            
                // Every SDK entry goes to Tracking Values, but only tracked ones reach ID and
                // Transform. For example, states [tracking, lost, extrapolated] give three
                // Tracking Values slices and trackingIndexList [0, 2], so ID and Transform each
                // get two slices.
                if(metaioTrackingList.Count > 0)
                {
                    FOutTrackingValues.SliceCount = metaioTrackingList.Count;
                
                    trackingIndexList.Clear();
                
                    for(int i=0; i<metaioTrackingList.Count; i++)
                    {
                        FOutTrackingValues[i] = metaioTrackingList[i];
                        if(metaioTrackingList[i].state == ETRACKING_STATE.ETS_TRACKING || metaioTrackingList[i].state == ETRACKING_STATE.ETS_EXTRAPOLATED)
                        {
                            trackingIndexList.Add(i);
                        }
                    }
                
                    FOutTransform.SliceCount = trackingIndexList.Count;
                    FOutID.SliceCount = trackingIndexList.Count;
                
                    if(trackingIndexList.Count > 0)
                    {
                        for(int i=0; i<trackingIndexList.Count; i++)
                        {
                            FOutID[i] = metaioTrackingList[trackingIndexList[i]].coordinateSystemID;
                            // The pose is fetched by coordinate system ID, not by position in the
                            // SDK list.
                            FOutTransform[i] = getTestTransform(FOutID[i]);
                        }
                    }
                }
                else
                {
                    FOutTrackingValues.SliceCount = 0;
                    FOutTransform.SliceCount = 0;
                    FOutID.SliceCount = 0;
                }
                
                getProjectionTransform();
            
                FOutCameraFrameRate[0] = metaioSDK.getCameraFrameRate();
            
                FOutCameraParameters[0] = metaioSDK.getCameraParameters(ECAMERA_TYPE.ECT_RENDERING_STEREO_RIGHT);
		    }
		    
		    // Written every frame, even when tracking is skipped. It therefore shows the most
		    // recent frame from onNewCameraFrame, or null before any frame arrives.
		    FOutImage[0] = metaioImage;
		    
		    if(FInWindowSize.IsChanged)
		    {
		        if(metaioSDK != null)
		        {
		            // The float size is truncated by the casts, so 640.9 by 480.2 becomes 640 by
		            // 480.
		            metaioSDK.resizeRenderer((int)FInWindowSize[0].X, (int)FInWindowSize[0].Y);
		        }
		    }
		    
		    if(FInBackgroundProcessing.IsChanged)
		    {
		        if(metaioSDK != null)
		        {
		            if(FInBackgroundProcessing[0])
                    {
                        metaioSDK.enableBackgroundProcessing();
                    }
                    else
                    {
                        metaioSDK.disableBackgroundProcessing();
                    }
		        }
		    }

		    // Runs even while disabled. A failed load clears isTrackingReady, which stops the
		    // tracking step from the next frame until a valid file is set.
		    if(FInTrackingFile.IsChanged)
            {
                if(FInTrackingFile.SliceCount > 0 && FInTrackingFile[0] != null)
                {
                    bool b = metaioSDK.setTrackingConfiguration(FInTrackingFile[0], true);
                    
                    if(!b)
                    {
                        FLogger.Log(LogType.Error, "Failed to load tracking configuration");
                        isTrackingReady = false;
                    }
                    else
                    {
                        isTrackingReady = true;
                    }
                }
                else
                {
                    FLogger.Log(LogType.Error, "Failed to load tracking configuration");
                    isTrackingReady = false;
                }
            }
            
            // The Reset bang sends a "reset" sensor command to the SDK on the frame it fires.
            if(FInReset[0])
            {
                metaioSDK.sensorCommand("reset", "");
            }
		}
		
		/// <summary>
		/// Stops any running source first, so only one camera is started at a time. It then starts
		/// the camera for a camera source, or only records the type for a stream source, and marks
		/// the source ready.
		/// </summary>
		private void createSource(Source source)
		{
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
		
		/// <summary>
		/// Stream sources need no SDK call, so for them only the ready flag is cleared.
		/// </summary>
		private void destroySource()
		{
		    if(currentSourceType == SourceType.Camera)
		    {
		        metaioSDK.stopCamera();
		    }
		    else if(currentSourceType == SourceType.Stream)
		    {
		        
		    }
		    
		    isSourceReady = false;
		}
		
		#region metaio callback
		private void onSDKReady(object sender, EventArgs e)
		{
        }
        
        /// <summary>
        /// SDK errors and warnings are forwarded to the vvvv log with the SDK's own description.
        /// </summary>
        private void onError(object sender, ErrorEventArgs e)
        {            
            FLogger.Log(LogType.Error, e.errorDescription);
        }
        
        private void onWarning(object sender, WarningEventArgs e)
        {
            FLogger.Log(LogType.Warning, e.warningDescription);
        }
        
        /// <summary>
        /// Disposes the previous frame before keeping the new one, so at most one frame is held;
        /// Evaluate publishes whichever frame is current.
        /// </summary>
        private void onNewCameraFrame(object sender, FrameEventArgs e)
        {
            if(metaioImage != null)
                metaioImage.Dispose();
            
            metaioImage = e.cameraFrame;
        }
        
        private void onTracking(object sender, TrackingEventArgs e)
        {
            
        }
        #endregion
        
        /// <summary>
        /// Pins a 16-float buffer with fixed so the native call can write through the pointer. It
        /// then copies the values in order into a Matrix4x4, and returns a default matrix when
        /// there is no SDK.
        /// </summary>
        private unsafe Matrix4x4 getTestTransform(int coordinateSystemID)
        {
            if(metaioSDK != null)
            {
                float[] v = new float[16];
                
                fixed(float* p = v)
                    metaioSDK.getTrackingValues(coordinateSystemID, p, true, false);

                Matrix4x4 m = new Matrix4x4(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
                
                return m;
            }
            else
            {
                return new Matrix4x4();
            }
        }
        
        /// <summary>
        /// Fills a 16-float buffer the same way, from the right-eye rendering camera, and writes
        /// the matrix to projection slice 0. It does nothing when there is no SDK.
        /// </summary>
        private unsafe void getProjectionTransform()
        {
            if(metaioSDK != null)
            {
                float[] v = new float[16];
                
                fixed(float* p = v)
                    metaioSDK.getProjectionMatrix(p, false, ECAMERA_TYPE.ECT_RENDERING_STEREO_RIGHT);

                Matrix4x4 m = new Matrix4x4(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
                
                FOutProjectionTransform[0] = m;
            }
        }
	}
}
