/*
 * Lists the SDK's cameras as a Driver enum and outputs a Source that describes the chosen camera
 * with the requested resolution, frame rate and downsampling; the tracking node then starts that
 * camera. OnImportsSatisfied creates an SDK instance to read the camera list and hooks the Source
 * pin's connect and disconnect events. Evaluate builds the Source when none exists or the driver
 * changes, and updates the same camera object when a format pin changes. On the Property Page bang
 * it finds the DirectShow capture device with the same friendly name and shows its configuration
 * dialog.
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

using DirectShowLib;

using FilterInfo = DirectShowLib.FilterInfo;
#endregion

namespace VVVV.Nodes.Metaio
{
	[PluginInfo(Name = "VideoIn",
					Category = "metaio", 
					Author = "jdoe",
					Tags = "AR")]
	public class VideoInNode : IPluginEvaluate, IPartImportsSatisfiedNotification, IDisposable
	{
		// INPUT ---------------
		
		[Input("Driver", EnumName = "DriverEnum")]
		IDiffSpread<EnumEntry> FInDriver;
		
		[Input("Property Page", IsSingle = true, IsBang = true)]
        ISpread<bool> FInProperty;
        
        [Input("Width", DefaultValue = 320, IsSingle = true)]
        IDiffSpread<int> FInWidth;
        
        [Input("Height", DefaultValue = 240, IsSingle = true)]
        IDiffSpread<int> FInHeight;
        
        [Input("fps", DefaultValue = 0, MinValue = 0, IsSingle = true)]
        IDiffSpread<int> FInFps;
        
        [Input("downsample", DefaultValue = 1, MinValue = 1, IsSingle = true)]
        IDiffSpread<int> FInDownsample;
		
		// OUTPUT ---------------
		
		[Output("Source", IsSingle = true)]
		Pin<Source> FOutSource;
		
		// private -------------
		
		[DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = false)]
        public static extern int OleCreatePropertyFrame(
            IntPtr hwndOwner,
            int x,
            int y,
            [MarshalAs(UnmanagedType.LPWStr)] string lpszCaption,
            int cObjects,
            [MarshalAs(UnmanagedType.Interface)] ref object ppUnk,
            int cPages,
            IntPtr lpPageClsID,
            int lcid,
            int dwReserved,
            IntPtr lpvReserved);
		
		[Import()]
		public ILogger FLogger;
		
		/// <summary>
		/// Supplies the active patch window handle that parents the property dialog.
		/// </summary>
		[Import()]
        public IHDEHost FHDEHost;
		
		/// <summary>
		/// Used here only to read the camera list.
		/// </summary>
		private IMetaioSDKWin32 metaioSDK;
		
		/// <summary>
		/// Indexed by the Driver enum, whose entries are built from this list in the same order.
		/// </summary>
		private List<Camera> cameras;
		
		/// <summary>
		/// Null until a Source is built, and set back to null when the output disconnects, so
		/// Evaluate or OnSourceConnected builds a fresh one.
		/// </summary>
		private Source source;
		
		private bool disposed = false;
        
        #region constructor/destructor
		public void OnImportsSatisfied()
		{
		    metaioSDK = new IMetaioSDKWin32();
		    
		    UpdateCameraList();
		    
		    FOutSource.Connected += OnSourceConnected;
		    FOutSource.Disconnected += OnSourceDisconnected;
		}
		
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
                    disposed = true;
                    
                    metaioSDK.Dispose();
                    metaioSDK = null;
                }
            }
        }
		#endregion
		
		public void Evaluate(int SpreadMax)
		{
		    // The Source is rebuilt when none exists or the driver changes, but only if there is a
		    // driver slice and at least one camera.
		    if((source == null || FInDriver.IsChanged) && FInDriver.SliceCount > 0 && cameras.Count > 0)
		    {
		        CreateSource();
		    }
		    
		    if(source != null)
            {
                // The dialog opens only for camera sources that actually carry a camera.
                if(FInProperty[0])
                {
                    if(source.type == SourceType.Camera)
                    {
                        if(source.camera != null)
                        {
                            ShowCameraProperty(source.camera.friendlyName);
                        }
                    }
                }
                
                // Format changes modify the existing camera and re-send the same Source object
                // instead of creating a new one.
                if(FInWidth.IsChanged || FInHeight.IsChanged || FInFps.IsChanged || FInDownsample.IsChanged)
                {
                    UpdateSource();
                }
            }
		}
		
		/// <summary>
		/// Replaces the list with the SDK's current cameras and rewrites DriverEnum from their
		/// friendly names, defaulting to the first. With no cameras, the enum is cleared and the
		/// Source pin drops to zero slices.
		/// </summary>
		private void UpdateCameraList()
        {
            if(cameras != null)
            {
                cameras.Clear();
                cameras = null;
            }
            
            cameras = metaioSDK.getCameraList();
            
            if(cameras.Count > 0)
            {
                string[] enumEntries = new string[cameras.Count];
                
                for(int i=0; i<cameras.Count; i++)
                {
                    enumEntries[i] = cameras[i].friendlyName;
                }
                
                EnumManager.UpdateEnum("DriverEnum", enumEntries[0], enumEntries);
                
                FOutSource.SliceCount = 1;
            }
            else
            {
                EnumManager.UpdateEnum("DriverEnum", null, null);
                FOutSource.SliceCount = 0;
            }   
        }
        
        void OnSourceConnected(object sender, PinConnectionEventArgs args)
        {  
            // Connecting builds a Source only if cameras and a driver slice exist and none has
            // been built yet.
            if(!(cameras != null && cameras.Count > 0 && FInDriver.SliceCount > 0)) return;
                       
            if(source == null)
                CreateSource();
        }
        
        void OnSourceDisconnected(object sender, PinConnectionEventArgs args)
        {
            source = null;
        }
        
        /// <summary>
        /// The enum index selects the camera. For example, index 1 with pins 640, 480, 30, 1 sets
        /// camera 1 to 640x480, fps (30, 0) and downsample 1. The Source holds that same list
        /// entry, so later changes made through UpdateSource affect it as well.
        /// </summary>
        private void CreateSource()
        {
            int i = FInDriver[0].Index;
            
            cameras[i].resolution = new Vector2di(FInWidth[0], FInHeight[0]);
            cameras[i].fps = new Vector2d(FInFps[0], 0);
            cameras[i].downsample = FInDownsample[0];
            
            source = new Source();
            source.type = SourceType.Camera;
            source.camera = cameras[i];
            
            FOutSource[0] = source;
        }
        
        private void UpdateSource()
        {
            source.camera.resolution = new Vector2di(FInWidth[0], FInHeight[0]);
            source.camera.fps = new Vector2d(FInFps[0], 0);
            source.camera.downsample = FInDownsample[0];
            
            FOutSource[0] = source;
        }
        
        /// <summary>
        /// Walks the devices of the category and binds the first one whose name compares equal to
        /// an IBaseFilter. Returns null when no device matches.
        /// </summary>
        private IBaseFilter CreateFilter(Guid category, string friendlyname)
        {
            object o = null;
            Guid baseFilterGuid = typeof(IBaseFilter).GUID;
            
            foreach(DsDevice d in DsDevice.GetDevicesOfCat(category))
            {
                if(d.Name.CompareTo(friendlyname) == 0)
                {
                    d.Mon.BindToObject(null, null, ref baseFilterGuid, out o);
                    break;
                }
            }
            
            return (IBaseFilter)o;
        }
        
        /// <summary>
        /// Prefers the filter's standard property pages. A filter without them falls back to the
        /// VfW configuration dialog, and a filter with neither shows nothing.
        /// </summary>
        private void ShowCameraProperty(string name)
        {
            IBaseFilter f = CreateFilter(FilterCategory.VideoInputDevice, name);
            
            if(f == null) return;
            
            ISpecifyPropertyPages specifyPropertyPages = f as ISpecifyPropertyPages;
            
            int result = 0;
            
            
            
            if(specifyPropertyPages == null)
            {
                IAMVfwCompressDialogs icd = f as IAMVfwCompressDialogs;
                
                if(icd != null)
                {
                    result = icd.ShowDialog(VfwCompressDialogs.Config, IntPtr.Zero);
                    DsError.ThrowExceptionForHR(result);
                }
            }
            else
            {
                FilterInfo filterInfo;
                // The filter name becomes the dialog caption; a failing HRESULT is thrown as an
                // exception.
                result = f.QueryFilterInfo(out filterInfo);
                DsError.ThrowExceptionForHR(result);
                
                DsCAUUID dsCaUUID;
                // GetPages returns the page CLSID array in task memory, which is freed only after
                // the dialog returns.
                result = specifyPropertyPages.GetPages(out dsCaUUID);
                DsError.ThrowExceptionForHR(result);
                
                object filteObj = f;
                
                // OleCreatePropertyFrame is modal, parented to the active patch window, and shows
                // pages for this one filter.
                result = OleCreatePropertyFrame(FHDEHost.ActivePatchWindow.Handle, 0, 0, filterInfo.achName, 1, ref filteObj, dsCaUUID.cElems, dsCaUUID.pElems,
                                                0, 0, IntPtr.Zero);
                DsError.ThrowExceptionForHR(result);
                
                Marshal.FreeCoTaskMem(dsCaUUID.pElems);
                Marshal.ReleaseComObject(specifyPropertyPages);

                // QueryFilterInfo returns the graph with a reference held, so that reference is
                // released when present.
                if(filterInfo.pGraph != null)
                {
                    Marshal.ReleaseComObject(filterInfo.pGraph);
                }     
            }
        }
	}
}
