/*
 * Turns a raw byte stream into an image source for the tracking node. The Source object exists
 * only while its output pin is connected: connecting creates it and publishes it on the output,
 * and disconnecting disposes its image and drops it. Width and Height set the expected frame size.
 * Each Evaluate copies the stream into a buffer and rotates the bytes of each pixel. The result is
 * wrapped in a new ImageStruct that replaces the previous one.
 */
#region usings
using System;
using System.ComponentModel.Composition;
using System.IO;

using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;
using VVVV.Utils.VMath;
using VVVV.Utils.SlimDX;
using VVVV.Utils.VColor;

using SlimDX.Direct3D9;

using NorroZo;
#endregion usings

namespace VVVV.Nodes.Metaio
{
	#region PluginInfo
	[PluginInfo(Name = "AsSource", Category = "metaio", Author = "evbefen", Tags = "AR")]
	#endregion PluginInfo
	public unsafe class AsSourceNode : IPluginEvaluate, IPartImportsSatisfiedNotification, IDisposable
	{
		#region fields & pins
		[Input("Input", IsSingle = true)]
		ISpread<Stream> FInStream;

		[Input("Width", DefaultValue = 320, IsSingle = true)]
		IDiffSpread<int> FInWidth;

		[Input("Height", DefaultValue = 240, IsSingle = true)]
		IDiffSpread<int> FInHeight;

		[Output("Source", IsSingle = true)]
		Pin<Source> FOutSource;

		[Import()]
		public ILogger FLogger;

		[Import()]
		public IHDEHost FHDEHost;

		/// <summary>
		/// Replaced in place by UpdateSource, so whatever holds the published Source sees each new
		/// imageStruct.
		/// </summary>
		Source source = null;
		int length;
		Byte[] srcBuffer;
		Byte[] dstBuffer;

		bool disposed = false;
		#endregion fields & pins
		
		public void OnImportsSatisfied()
		{
			FOutSource.Connected += OnSourceConnected;
			FOutSource.Disconnected += OnSourceDisconnected;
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
					FOutSource.Connected -= OnSourceConnected;
					FOutSource.Disconnected -= OnSourceDisconnected;
					if(source != null && source.imageStruct != null) source.imageStruct.Dispose();
				}
			}
		}

		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			if(FInWidth.IsChanged || FInHeight.IsChanged)
			{
				if(FInWidth[0] > 0 && FInHeight[0] > 0)
				{
					// Four bytes per pixel. For example, 320 x 240 gives 307200 bytes, and the
					// input stream must have exactly this length for a frame to be used.
					length = FInWidth[0] * FInHeight[0] * 4;
					srcBuffer = new Byte[length];
					dstBuffer = new Byte[length];
				}
				else
				{
					// A non-positive size sets length to 0, and Evaluate then skips UpdateSource
					// until a valid size arrives.
					length = 0;
					srcBuffer = null;
					dstBuffer = null;
				}
			}

			if(source != null && length > 0) UpdateSource();
		}

		void OnSourceConnected(object sender, PinConnectionEventArgs args)
		{
			// Creates the Source only when something connects downstream, and keeps the existing
			// one if called again.
			if(source == null) CreateSource();
		}

		void OnSourceDisconnected(object sender, PinConnectionEventArgs args)
		{
			if(source != null)
			{
				if(source.imageStruct != null) source.imageStruct.Dispose();
				source = null;
			}
		}

		void CreateSource()
		{
			source = new Source();
			source.type = SourceType.Stream;

			FOutSource[0] = source;
		}

		void UpdateSource()
		{
			if(source == null || FInStream.SliceCount == 0 || FInStream[0].Length == 0) return;

			// The old image is disposed before the length check, so a stream of the wrong length
			// leaves the Source with no image rather than a stale one.
			if(source.imageStruct != null)
			{
				source.imageStruct.Dispose();
				source.imageStruct = null;
			}

			if(FInStream[0].Length == this.length)
			{
				FInStream[0].Position = 0;
				FInStream[0].Read(srcBuffer, 0, this.length);
				
				// Moves each pixel's first byte to the end: bytes 10,20,30,40 become 20,30,40,10,
				// which the result then labels as RGBA8.
				for(int i = 0; i < this.length - 3; i = i + 4)
				{
					dstBuffer[i + 3] = srcBuffer[i + 0];
					dstBuffer[i + 0] = srcBuffer[i + 1];
					dstBuffer[i + 1] = srcBuffer[i + 2];
					dstBuffer[i + 2] = srcBuffer[i + 3];
				}
				fixed(Byte* pBuffer = dstBuffer)
				{
					// The host's real time is the image timestamp, which the Image node compares
					// against to spot new frames.
					source.imageStruct = new ImageStruct(
						pBuffer,
						FInWidth[0],
						FInHeight[0],
						ECOLOR_FORMAT.ECF_RGBA8,
						true,
						FHDEHost.RealTime,
						0u);
				}
			}
		}
	}
}
