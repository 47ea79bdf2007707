/*
 * Defines two vvvv plugin nodes. FileSourceNode declares a filename input and a Source output, but
 * its Evaluate does nothing. MetaioGLNode is a Windows Forms control that hosts a Metaio SDK
 * renderer. The first Evaluate creates the SDK and callback objects. An Init bang then binds the
 * renderer to the control's window, hooks the callback events to the logger, starts a camera and
 * loads the tracking configuration, and every later Evaluate renders a frame. Resize events pass
 * the control's size to the renderer once the SDK exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;

using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;

using VVVV.Core.Logging;

using NorroZo;

namespace VVVV.Nodes.Metaio
{
	public class FileSourceNode : IPluginEvaluate
	{
		#region fields & pins
		[Input("Filename", IsSingle = true, StringType=StringType.Filename, FileMask="XML File (*.xml)|*.xml")]
		ISpread<string> FInFilename;
		
		[Output("Source", IsSingle=true)]
		Pin<Source> FOutSource;
		
		[Import()]
		public ILogger FLogger;
		#endregion
		
		public void Evaluate(int SpreadMax) 
		{
		}
	}
	
	public class MetaioGLNode : Control, IPluginEvaluate, IDisposable
	{
		#region fields & pins
		
		//pin declaration
		[Input("Tracking File", IsSingle = true, StringType=StringType.Filename, FileMask="XML File (*.xml)|*.xml")]
		ISpread<string> FInTrackingFile;
		
		[Input("Geometry File", IsSingle = true, StringType=StringType.Filename, FileMask="MD2 File (*.md2)|*.md2")]
		ISpread<string> FInGeometryFile;
		
		[Input("Init", IsSingle = true, IsBang = true)]
		IDiffSpread<bool> FInInit;
		
		[Input("Init2", IsSingle = true, IsBang = true)]
		ISpread<bool> FInInit2;
		
		[Input("Bang", IsSingle = true, IsBang =true)]
		ISpread<bool> FInBang;
		
		[Import()]
		public ILogger FLogger;
		#endregion

		/// <summary>
		/// Both objects are null until the first Evaluate creates them together, so Resize and
		/// Dispose test metaioSDK before using either.
		/// </summary>
		private IMetaioSDKWin32 metaioSDK;
		private IMetaioSDKCallback metaioCallback;
		
		/// <summary>
		/// init records that the SDK objects exist; ready is set after Init's setup and gates
		/// rendering.
		/// </summary>
		private bool init = false;
		private bool ready = false;
		private bool disposed = false;
		
		[ImportingConstructor]
		public MetaioGLNode(IPluginHost2 host)
		{
			Controls.Clear();
			// This 400x300 size is what initializeRenderer receives if the control has not been
			// resized before Init.
			Width = 400;
			Height = 300;
			Resize += new EventHandler(MetaioNode_Resize);
		}
		
		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (!disposed)
				{
					// Setting the flag first makes any further Dispose call a no-op.
					disposed = true;
                    if (metaioSDK != null)
                    {
                        metaioSDK.Dispose();
                        metaioCallback.Dispose();
                    }
				}
			}
		}

		public void Evaluate(int SpreadMax)
		{
			if (!init)
			{
			   init = true;
               metaioSDK = new IMetaioSDKWin32();
               metaioCallback = new IMetaioSDKCallback();
			}
			
			if (FInBang[0])
			{
				// Traced with v1=(1,2) and v2=(3,4): v1-v2 gives (-2,-2), += v1 gives (-1,0), -=
				// v1 gives (-2,-2), v1*4 gives (4,8), *=4 gives (16,32) and /=4 gives (4,8). v2
				// and v3 have equal components for the equality checks.
				var v1 = new Vector2d(1,2);
				var v2 = new Vector2d(3,4);
				var v3 = new Vector2d(3,4);
				
				FLogger.Log(LogType.Debug, v1.x+","+ v1.y);
				FLogger.Log(LogType.Debug, v2.x+","+ v2.y);
				
				var v4 = v1 + v2;
				v4 = v1 - v2;
				v4 += v1;
				FLogger.Log(LogType.Debug, v4.x+","+ v4.y);
				
				v4 -= v1;
				FLogger.Log(LogType.Debug, v4.x+","+ v4.y);
				
				v4 = v1 * 4;
				FLogger.Log(LogType.Debug, v4.x+","+ v4.y);
				v4 *= 4;
				FLogger.Log(LogType.Debug, v4.x+","+ v4.y);
				v4 /= 4;
				FLogger.Log(LogType.Debug, v4.x+","+ v4.y);
				FLogger.Log(LogType.Debug, (v2==v3).ToString());
				FLogger.Log(LogType.Debug, (v2!=v3).ToString());
				FLogger.Log(LogType.Debug, Vector2d.op_LessThan(v1, v2).ToString());
			}

            // IsChanged is also true when the bang falls back to false, so the [0] test limits
            // setup to the rising edge. A repeated Init skips renderer setup because ready is
            // already true, but it starts a camera and loads the tracking file again.
            if (FInInit.IsChanged)
            {
                if (FInInit[0])
                {
                    if (!ready)
                    {
                        // The renderer draws into this control's own window handle at its current
                        // size.
                        metaioSDK.initializeRenderer(Width, Height, ESCREEN_ROTATION.ESCREEN_ROTATION_0, ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0, this.Handle);

                        metaioSDK.registerCallback(metaioCallback);

                        metaioCallback.SDKReady +=new EventHandler(onSDKReady);
                        metaioCallback.Error += new EventHandler<ErrorEventArgs>(onError);
                        metaioCallback.Warning += new EventHandler<WarningEventArgs>(onWarning);
                    }

                    // Only the first camera is started. With none, an error is logged, but setup
                    // still goes on and ready becomes true.
                    List<Camera> cameras = metaioSDK.getCameraList();
                    if (cameras.Count > 0)
                    {
                        metaioSDK.startCamera(cameras[0]);
                    }
                    else
                    {
                    	FLogger.Log(LogType.Error, "Unable to find a camera attached to the system");
                    }
                    
                    bool found = metaioSDK.setTrackingConfiguration(FInTrackingFile[0], true);
                    if (!found) FLogger.Log(LogType.Error, "Failed to load tracking configuration");
 
                    ready = true;
                }
            }
			
            if (ready)
            {
            	metaioSDK.render();

                List<TrackingValues> trackingValues = metaioSDK.getTrackingValues(false);
            }
   		}
    
        void onSDKReady(object sender, EventArgs e)
        {
        	FLogger.Log(LogType.Debug, "onSDKReady() " + metaioSDK.getVersion());
        }

        void onError(object sender, ErrorEventArgs e)
        {
        	FLogger.Log(LogType.Error, e.errorDescription);
        }

        void onWarning(object sender, WarningEventArgs e)
        {
        	FLogger.Log(LogType.Warning, e.warningDescription);
        }
		
        private void MetaioNode_Resize(object sender, EventArgs e)
        {
        	Control c = (Control)sender;
        	// Resizes before the first Evaluate are ignored, and the renderer then takes the size
        	// the control has when Init runs.
        	if (metaioSDK != null)
        	{
            	metaioSDK.resizeRenderer(c.Size.Width, c.Size.Height);
        	}
        }
	}
}
