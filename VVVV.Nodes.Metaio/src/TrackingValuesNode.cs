/*
 * Splits a spread of SDK tracking values into separate vvvv outputs: state name, translation,
 * rotation quaternion, quality, timings, coordinate system ID and name, and a tracked flag.
 * Evaluate empties every output when the input has no slices or its first slice is null. Otherwise
 * it sizes every output to SpreadMax and fills them slice by slice from the matching input slice.
 */
#region usings
using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;
using VVVV.Utils.VColor; 
using VVVV.Utils.VMath;


using SlimDX;
using NorroZo;
#endregion

namespace VVVV.Nodes.Metaio
{
	[PluginInfo(Name = "TrackingValues",
					Category = "metaio", 
					Author = "jdoe",
					Tags = "AR")]
	public class TrackingValuesNode : IPluginEvaluate
	{
		[Input("Tracking Values")]
        ISpread<TrackingValues> FInTrackingValues;
        
        [Output("State")]
        ISpread<string> FOutState;
        
        [Output("Translate ")]
        ISpread<Vector3D> FOutTranslate;
        
        [Output("Quaternion ")]
        ISpread<Vector4D> FOutQuaternion;
        
        [Output("Quality")]
        ISpread<float> FOutQuality;
        
        [Output("TimeElapsed")]
        ISpread<double> FOutTimeElapsed;
        
        [Output("TrackingTime")]
        ISpread<double> FOutTrackingTime;
        
        [Output("Timestamp")]
        ISpread<double> FOutTimestamp;
        
        [Output("ID")]
        ISpread<int> FOutID;
        
        [Output("Name")]
        ISpread<string> FOutName;
        
        [Output("Tracking")]
        ISpread<bool> FOutTracking;
		
		[Import()]
		public ILogger FLogger;
        
        public void Evaluate(int SpreadMax)
        {
            
  
            // An unconnected or null first input clears every output rather than leaving stale
            // slices downstream.
            if(FInTrackingValues.SliceCount == 0 || FInTrackingValues[0] == null)
            {     
                FOutState.SliceCount = 0;
                FOutTranslate.SliceCount = 0;
                FOutQuaternion.SliceCount = 0;
                FOutQuality.SliceCount = 0;
                FOutTimeElapsed.SliceCount = 0;
                FOutTrackingTime.SliceCount = 0;
                FOutTimestamp.SliceCount = 0;
                FOutID.SliceCount = 0;
                FOutName.SliceCount = 0;
                FOutTracking.SliceCount = 0;
            }
            else
            {
                
                // SpreadMax comes from the only input pin, so each output gets one slice per
                // tracking value.
                FOutState.SliceCount = SpreadMax;
                FOutTranslate.SliceCount = SpreadMax;
                FOutQuaternion.SliceCount = SpreadMax;
                FOutQuality.SliceCount = SpreadMax;
                FOutTimeElapsed.SliceCount = SpreadMax;
                FOutTrackingTime.SliceCount = SpreadMax;
                FOutTimestamp.SliceCount = SpreadMax;
                FOutID.SliceCount = SpreadMax;
                FOutName.SliceCount = SpreadMax;
                FOutTracking.SliceCount = SpreadMax;
                
                for(int i=0; i<SpreadMax; i++)
                {
                    // Enum.GetName turns the state into its member name, for example ETS_TRACKING.
                    FOutState[i] = Enum.GetName(typeof(ETRACKING_STATE), FInTrackingValues[i].state);
                    FOutTranslate[i] = new Vector3D(FInTrackingValues[i].translation.x, FInTrackingValues[i].translation.y, FInTrackingValues[i].translation.z);
                    
                    // The SDK rotation is converted to a quaternion, and its x, y, z and w
                    // components are copied into a vvvv vector.
                    Vector4d v = FInTrackingValues[i].rotation.getQuaternion();
                    FOutQuaternion[i] = new Vector4D(v.x, v.y, v.z, v.w);
   
                    FOutQuality[i] = FInTrackingValues[i].quality;
                    FOutTimeElapsed[i] = FInTrackingValues[i].timeElapsed;
                    FOutTrackingTime[i] = FInTrackingValues[i].trackingTimeMs;
                    FOutTimestamp[i] = FInTrackingValues[i].timestampInSeconds;
                    FOutID[i] = FInTrackingValues[i].coordinateSystemID;
                    FOutName[i] = FInTrackingValues[i].cosName;
                    
                    // Counts as tracked for the same two states that the tracking node uses when
                    // choosing which transforms to output.
                    if(FInTrackingValues[i].state == ETRACKING_STATE.ETS_TRACKING || FInTrackingValues[i].state == ETRACKING_STATE.ETS_EXTRAPOLATED)
                    {
                        FOutTracking[i] = true;
                    }
                    else
                    {
                        FOutTracking[i] = false;
                    }
                }
            }
        }
	}
}
